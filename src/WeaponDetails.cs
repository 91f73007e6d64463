using UnityEngine;
using UnityEngine.UI;

public class WeaponDetails : MonoBehaviour {
	static WeaponDetails instance;
	public Text NameText, DamageText;
	public Image WeaponImage;
	public Color notExistColor;

	// The panel starts shown so that Show can reach it, then hides until it is opened.
	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}
	public static void Show(int id, bool exist)
	{
		WeaponItems weaponItems = Resources.Load("WeaponItems") as WeaponItems;
		Item item = weaponItems.Items[id];
		instance.gameObject.SetActive(true);
		instance.NameText.text = item.replacedName;
		instance.DamageText.text = "Damage: " + item.damage;
		instance.WeaponImage.sprite = weaponItems.GetItemSprite(id);
		// A weapon not owned is tinted as its inventory button is.
		instance.WeaponImage.color = exist ? new Color(1, 1, 1, 1) : instance.notExistColor;
	}
}
