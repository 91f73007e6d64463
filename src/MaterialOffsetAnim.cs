using UnityEngine;

public class MaterialOffsetAnim : MonoBehaviour {
	private Material material;
	public float AddOffsetX=0.1f;
	public float repeat=100;
	Vector2 offset =new Vector2(0,0);

	// Use this for initialization
	void Start () {
	
		// .material makes a per-object copy, so scrolling does not affect other users of the
		// shared material.
		material=GetComponent<Renderer>().material;
	}
	// Update is called once per frame
	void Update () {
		// Modulo keeps the offset in [0, repeat) so float precision does not drift over long
		// sessions.
		offset.x=(AddOffsetX*Time.deltaTime+offset.x)%repeat;
		material.SetTextureOffset("_MainTex", offset);
	}
}
