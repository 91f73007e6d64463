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
	// Money is kept under "momo", the key that the old save carries over. x is passed as 0.
	public static void AddMoney(int amount, int x)
	{
		SaveSystem.SetInt("momo", SaveSystem.GetInt("momo") + amount);
		if (instance)
			instance.Refresh();
	}
	public static void AddXp(int amount, int x)
	{
		SaveSystem.SetInt("xp", SaveSystem.GetInt("xp") + amount);
		if (instance)
			instance.Refresh();
	}
}
