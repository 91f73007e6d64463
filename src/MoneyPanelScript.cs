using UnityEngine;
using UnityEngine.UI;

public class MoneyPanelScript : MonoBehaviour {
	static MoneyPanelScript instance;
	public Text MoneyText, XpText;

	void Awake()
	{
		instance = this;
	}
	void OnEnable()
	{
		Refresh();
	}
	void Refresh()
	{
		MoneyText.text = SaveSystem.GetInt("momo").ToString();
		XpText.text = SaveSystem.GetInt("xp").ToString();
	}
	static void Add(string key, int amount)
	{
		SaveSystem.SetInt(key, SaveSystem.GetInt(key) + amount);
		if (instance)
			instance.Refresh();
	}
	// Money is kept under "momo", the key that the old save carries over. x is passed as 0.
	public static void AddMoney(int amount, int x)
	{
		Add("momo", amount);
	}
	public static void AddXp(int amount, int x)
	{
		Add("xp", amount);
	}
}
