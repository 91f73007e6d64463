/*
 * One weapon's data: replacedName, rarity name, damage and sprite.
 */
using UnityEngine;

[System.Serializable]
public class Item {
	public string replacedName;
	public string rarity;
	public int damage;
	public Sprite sprite;
}
