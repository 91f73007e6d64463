/*
 * Shows one inventory weapon slot and, when pressed, opens its details through WeaponDetails.
 * OnEnable loads the shared WeaponItems asset once. When SelectItem is false, it fills the slot
 * from the PlayerPrefs key "inventory" plus index, where -1 means empty. When SelectItem is true,
 * the slot waits for Set to be called, and Set then also shows a rarity label and the damage.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuItemG : MonoBehaviour {
	public int index;
	public bool SelectItem = false;
	private int itemId;
	static WeaponItems weaponItems;
	public Image ItemImage;
	public Color notExistColor;
	public Image itembg;
	public Image itemsprite;
	public Text ButtonText;
	public Text ButtonText2, ButtonText3;
	public bool Exist = true;
	public void Set(int id)
	{
		itemId = id;
		if (id == -1)
		{
			itembg.sprite = weaponItems.ItemBgs[0];
			itemsprite.gameObject.SetActive(false);
			ButtonText.text = "Empty";
		}
		else
		{
			if (!Exist)
				ItemImage.color = notExistColor;
			Item item = weaponItems.Items[id];
			itembg.sprite=weaponItems.GetItemBG(id);
			itemsprite.gameObject.SetActive(true);
			itemsprite.sprite = weaponItems.GetItemSprite(id);
			ButtonText.text = item.replacedName;
			if (SelectItem)
			{
				string str=item.rarity;
				// Known rarity names map to display tiers; any other value is shown unchanged.
				switch (str)
				{
					case "Common":
						str = "Low";
						break;
					case "Uncommon":
						str = "Medium";
						break;
					case "Rare":
						str = "High";
						break;
					case "Epic":
						str = "Ultra";
						break;
					case "Legendary":
						str = "Gold";
						break;
				}
				ButtonText2.text = str;
				ButtonText3.text = "Damage: " + item.damage;
			}
		}
	}
	void OnEnable()
	{
		if (!weaponItems)
			weaponItems =Resources.Load("WeaponItems") as WeaponItems;
		
		if (!SelectItem)
		{
			Set(PlayerPrefs.GetInt("inventory" + index, -1));
		}
	}
	public void Select()
	{
		WeaponDetails.Show(itemId, Exist);
	}
}
