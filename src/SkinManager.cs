using UnityEngine;

public class SkinManager : MonoBehaviour {
	public GameObject[] Hats;
	public Renderer Body;
	public Material[] Skins;

	// Only hat id is worn, so the one worn before comes off.
	public void ShowHat(int id)
	{
		for (int i = 0; i < Hats.Length; i++)
			Hats[i].SetActive(i == id);
	}
	public void ShowSkin(int id)
	{
		Body.material = Skins[id];
	}
}
