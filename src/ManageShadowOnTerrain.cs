/*
 * Keeps a terrain's tree instances and baked lightmap in step with changes made at runtime,
 * through one static instance set in Awake. On Awake it moves each tree instance whose index
 * matches a TreeScript's id to that object's position, then disables itself. DeleteTree and
 * RemoveShadow only queue work and start at most one coroutine each. After a short delay that
 * coroutine applies the whole batch, clears the queue and nulls its handle, so the next call
 * starts a fresh one. CreateImpostor builds a mesh and material for one tree instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManageShadowOnTerrain : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake. CreateImpostor and DeleteTree dereference it without a check, so Awake
	/// must have run before they are called.
	/// </summary>
	private static ManageShadowOnTerrain instance;

	private Terrain terrain;
	[SerializeField]
	private TreeInstance[] treeInstances;
	[SerializeField]
	private TreeScript[] repairTrees;
	[SerializeField]
	private Color fillcolor;

	public bool Edit;
	[SerializeField]
	private Mesh[] TreeMeshes;
	[SerializeField]
	private Material[] TreeMaterials;
	/// <summary>
	/// Writable copy of the terrain's lightmap, made on the first shadow removal and reused
	/// afterwards so edits accumulate. Awake resets it to null.
	/// </summary>
	private static Texture2D texture;
	/// <summary>
	/// The id indexes terrainData.treeInstances, and that instance's prototypeIndex picks both mesh
	/// and material, so TreeMeshes and TreeMaterials must line up with the terrain's tree
	/// prototypes.
	/// </summary>
	public static void CreateImpostor(GameObject obj,int id){
		MeshFilter mf = obj.AddComponent<MeshFilter>();
		MeshRenderer mr = obj.AddComponent<MeshRenderer>();
		TerrainData tdata = instance.terrain.terrainData;
		TreeInstance ti = tdata.treeInstances[id];
		mf.sharedMesh = instance.TreeMeshes[ti.prototypeIndex];
		mr.material = instance.TreeMaterials[ti.prototypeIndex];
		Color color = ti.color;
		color.r*=0.9f;
		color.g*=0.9f;
		color.b*=0.9f;
		// The tree tint is darkened to 90% per channel, e.g. (1, 0.5, 0.2) becomes (0.9, 0.45,
		// 0.18), with alpha unchanged. Reading mr.material gives this renderer its own material
		// copy, so only this object is tinted.
		mr.material.color=color;
	}
	void Awake(){
		texture = null;
		instance = this;
		terrain = GetComponent<Terrain>();
		Repair();
		enabled=false;
	}

	/// <summary>
	/// Even-odd ray cast in the XZ plane; y is ignored. For each edge that straddles z it flips the
	/// result when the crossing lies right of x. Example: square (0,0),(2,0),(2,2),(0,2) and point
	/// (1,1) only cross the right edge, so it returns true. The straddle test also keeps the
	/// division from having equal z values.
	/// </summary>
	static bool Pnpoly(ref Vector3[] poly,float x,float z)
	{
		int nvert = poly.Length;
		int i, j;
		bool c = false;
		for (i = 0, j = nvert-1; i < nvert; j = i++) {
			if ( ((poly[i].z > z) != (poly[j].z > z)) &&
				( x < (poly[j].x - poly[i].x) * (z - poly[i].z) / (poly[j].z - poly[i].z) + poly[i].x) )
				c = !c;
		}
		return c;
	}
	/// <summary>
	/// Polygons queued by RemoveShadow until RemoveShadows consumes and clears them.
	/// </summary>
	List<Vector3[]> PolyChecks=new List<Vector3[]>();
	/// <summary>
	/// Tree indices queued by DeleteTree; a duplicate index lowers that tree once per entry.
	/// </summary>
	List<int> HideTree=new List<int>();
	/// <summary>
	/// Snapshots the terrain's tree array into the serialized field; Repair reads terrainData
	/// directly, not this copy.
	/// </summary>
	public void CopyTreeInstances(){
		terrain = GetComponent<Terrain>();
		treeInstances = terrain.terrainData.treeInstances;
	}
	/// <summary>
	/// Trees are moved out of sight rather than removed, so other trees' indices, and the
	/// TreeScript ids matched in Repair, stay valid. Calls within the 0.05 s wait share one terrain
	/// write.
	/// </summary>
	public static void DeleteTree(int id){
		if (instance.terrain != null)
		{
			instance.HideTree.Add(id);
			if (instance.hideTreesRoutine == null)
				instance.hideTreesRoutine = instance.StartCoroutine(instance.HideTrees());
		}
	}
	Coroutine hideTreesRoutine;
	Coroutine removeShadowsRoutine;
	IEnumerator HideTrees()
	{
		yield return new WaitForSeconds(0.05f);
		TerrainData data = instance.terrain.terrainData;
		TreeInstance[] trees = data.treeInstances;
		for (int i=0;i < HideTree.Count;i++)
		{
			// Positions are normalized to terrain size (see Repair), so this offset is 200 terrain
			// heights down.
			trees[HideTree[i]].position += Vector3.down * 200;
		}
		// The getter returns a copy, so the edited array must be assigned back for the move to
		// take effect.
		data.treeInstances = trees;
		instance.terrain.terrainData = data;
		HideTree.Clear();
		hideTreesRoutine = null;
	}
	IEnumerator RemoveShadows()
	{
		yield return new WaitForSeconds(0.5f);
		LightmapData[] lightmaps;
		lightmaps = LightmapSettings.lightmaps;

		if (!texture)
		{
			Texture2D lmtex = lightmaps[instance.terrain.lightmapIndex].lightmapColor;
			texture = new Texture2D(lmtex.width, lmtex.height,lmtex.format, true);
			texture.SetPixels(lmtex.GetPixels());
		}
		// Lightmap pixels per world unit, e.g. a 1024-pixel lightmap over a 500-unit terrain gives
		// 2.048.
		float ws = texture.width / terrain.terrainData.size.x;
		float hs = texture.height / terrain.terrainData.size.z;
		Vector3 tpos = terrain.GetPosition();
		for (int r=0;r<PolyChecks.Count;r++)
		{
			var poly = PolyChecks[r];
			float minX = poly[0].x;
			float minZ = poly[0].z;
			float maxX = minX;
			float maxZ = minZ;
			// The fill colour is sampled once at the first vertex, before the bounding box is
			// found, and painted over every pixel inside the polygon.
			Color color = texture.GetPixel(Mathf.RoundToInt((minX - tpos.x) * ws), Mathf.RoundToInt((minZ - tpos.z) * hs));
			for (int v = 1;v < poly.Length;v++)
			{
				var coord = poly[v].x;
				if (minX > coord)
					minX = coord;
				if (maxX < coord)
					maxX = coord;
				coord = poly[v].z;
				if (minZ > coord)
					minZ = coord;
				if (maxZ < coord)
					maxZ = coord;
			}
			// The upper bounds become pixel coordinates; the loops below stop before them, so the
			// ranges are exclusive at the top.
			maxX = Mathf.RoundToInt((maxX - tpos.x) * ws);
			maxZ = Mathf.RoundToInt((maxZ - tpos.z) * hs);
			for (int py = Mathf.RoundToInt((minZ - tpos.z) * hs);py < maxZ;py++)
			{
				for (int px = Mathf.RoundToInt((minX - tpos.x) * ws);px < maxX;px++)
				{
					// Each pixel is mapped back to world XZ by inverting the scale and offset,
					// then tested against the polygon.
					if (Pnpoly(ref poly,px / ws + tpos.x,py / hs + tpos.z))
					{
						texture.SetPixel(px, py, color);
					}
				}
			}
		}
		PolyChecks.Clear();
		texture.Apply();
		// The edited copy replaces the terrain's lightmap entry, and the array is reassigned so
		// the new lightmap is used.
		lightmaps[terrain.lightmapIndex].lightmapColor=texture;
		LightmapSettings.lightmaps = lightmaps;
		removeShadowsRoutine = null;
	}

	/// <summary>
	/// Polygons with fewer than three vertices are ignored. Calls within the 0.5 s wait are batched
	/// into one texture update.
	/// </summary>
	public static void RemoveShadow(Vector3[] poly)
	{
		if (!instance || poly.Length < 3)
			return;
		instance.PolyChecks.Add(poly);
		if (instance.removeShadowsRoutine == null)
			instance.removeShadowsRoutine = instance.StartCoroutine(instance.RemoveShadows());
	}
	public void FillTrees(){
		// Collects every TreeScript in the scene for Repair to match by id.
		repairTrees=FindObjectsOfType<TreeScript>();
	}
	/// <summary>
	/// For each tree index, the first TreeScript with that id wins. Its world position is made
	/// relative to the terrain and divided by the terrain size: a tree at x=300 on a terrain at
	/// x=100 with width 400 gets x=0.5. Trees with no matching TreeScript keep their position.
	/// </summary>
	public void Repair(){
		if (!terrain) 
			terrain =GetComponent<Terrain>();
		TerrainData tdata=terrain.terrainData;
		TreeInstance[] treeInstances=tdata.treeInstances;
		Vector3 terrainsize = terrain.terrainData.size;
		for (int i = 0; i < tdata.treeInstanceCount; i++) {
			for (int j=0;j<repairTrees.Length;j++)
			{
				if (repairTrees[j].id==i)
				{
					Vector3 pos=repairTrees[j].transform.position;
					pos-=terrain.GetPosition();
					pos.x/= terrainsize.x;
					pos.y/= terrainsize.y;
					pos.z/= terrainsize.z;
					treeInstances[i].position =pos;
					break;
				}
			}
		}
		tdata.treeInstances=treeInstances;
		terrain.terrainData=tdata;
	}
}
