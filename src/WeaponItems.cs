using UnityEngine;

public class WeaponItems : ScriptableObject {
	static readonly string[] Rarities = { "Common", "Uncommon", "Rare", "Epic", "Legendary" };
	// One background a rarity, in the order of Rarities.
	public Sprite[] ItemBgs;
	public Item[] Items;

	public Sprite GetItemBG(int id)
	{
		// An unknown rarity gets the first background.
		int index = System.Array.IndexOf(Rarities, Items[id].rarity);
		return ItemBgs[index < 0 ? 0 : index];
	}
	public Sprite GetItemSprite(int id)
	{
		return Items[id].sprite;
	}
}
