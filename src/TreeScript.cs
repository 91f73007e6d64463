using UnityEngine;

public class TreeScript : MonoBehaviour {
	// The index of this tree's instance in the terrain's treeInstances.
	public int id;
}
