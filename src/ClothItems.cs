/*
 * Holds the chain saw models and the parachute models, one array each.
 */
using UnityEngine;

public class ClothItems : ScriptableObject {
	public GameObject[] ChainSawModels;
	public GameObject[] ParachuteModels;
}
