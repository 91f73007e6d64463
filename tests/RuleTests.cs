/*
 * Checks the edge cases the menu, inventory and terrain scripts must handle: quality picked from
 * memory on a first start, one quality step and no disconnect panel for a returning player, the
 * daily reward limits, moving old PlayerPrefs into the save only once, rarity words, empty slots,
 * unknown menu names and degenerate polygons. Each test gives Load a setup action that fixes saved
 * and device values, then asserts on settings, the save and scene objects. Host.Load loads again
 * over the same stored values, so later loads see what earlier loads wrote.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules and branches that the scripts' work rests on.
public class RuleTests : GameTest
{
	/// <summary>
	/// Each row pairs a memory size with the expected quality level and screen width. For example,
	/// 1350 gives level 1 and width 1344.
	/// </summary>
	[Theory]
	[InlineData(3000, 5, 1920)]
	[InlineData(2700, 4, 1920)]
	[InlineData(2300, 3, 1920)]
	[InlineData(2000, 2, 1920)]
	[InlineData(1350, 1, 1344)]
	[InlineData(1000, 0, 1152)]
	public void FirstStartQualityFollowsMemory(int memory, int level, int width)
	{
		Load(() => SystemInfo.systemMemorySize = memory);
		Assert.Equal(level, QualitySettings.GetQualityLevel());
		Assert.Equal(width, Screen.width);
		// Only the level 0 row (1000) may bring up the not-enough-RAM panel.
		Assert.Equal(level == 0, Host.Find("NotEnoughRamPanel(Clone)") != null);
	}

	[Fact]
	public void OldPlayerGetsOneQualityLevelAndTheDisconnectPanelOnce()
	{
		// StartTime and FirstStart are both set, so this load is not a first start.
		Load(() =>
		{
			SaveSystem.SetString("StartTime", DateTime.Today.ToString("O"));
			SaveSystem.SetInt("FirstStart", 1);
			QualitySettings.SetQualityLevel(2, true);
			MenuScript.Disconnected = true;
		});
		// After two loads, level 2 must have risen to 3 and not 4, so the step happens once. The
		// Disconnected flag must still produce no panel.
		Host.Load();
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Null(Host.Find("DisconnectedPanel(Clone)"));
	}

	[Theory]
	[InlineData(0, 0, 0)]
	[InlineData(1, 11, 12)]
	public void NoDailyRewardAlertUnderADayOrFromTwelve(int daysAgo, int daily, int expected)
	{
		// With StartTime today, Daily stays 0. With one day passed and Daily at 11, the count
		// reaches 12, but in both cases the alert stays off.
		Load(() =>
		{
			SaveSystem.SetString("StartTime", DateTime.Today.AddDays(-daysAgo).ToString("O"));
			SaveSystem.SetInt("Daily", daily);
			PlayerPrefs.SetInt("DailyRewardOpened", 0);
		});
		Assert.Equal(expected, SaveSystem.GetInt("Daily"));
		Assert.False(Host.Find("RewardAlert").activeSelf);
	}

	[Fact]
	public void OldSaveIsCarriedOnceAndLaterLoadsWriteTheSave()
	{
		Load();
		// A load with nothing stored writes no file in the working folder.
		Assert.Empty(Directory.GetFiles("."));
		PlayerPrefs.SetString("StartTime", DateTime.Today.ToString("O"));
		PlayerPrefs.SetInt("momo", 70);
		// This load carries momo 70 into the save. The later PlayerPrefs value of 5 must not
		// replace it on the next load, while Name, set through SaveSystem, must survive that load.
		Host.Load();
		PlayerPrefs.SetInt("momo", 5);
		SaveSystem.SetString("Name", "Ann");
		Host.Load();
		// After ForgetSave the values must still read back, so they have to come from what the
		// loads stored.
		ForgetSave();
		Assert.Equal(70, SaveSystem.GetInt("momo"));
		Assert.Equal("Ann", SaveSystem.GetString("Name"));
	}

	[Fact]
	public void RarityWordsAndAnUnknownRarity()
	{
		Load().ShowMenu("Inventory");
		var slot = Get<MenuItemG>("Slot0");
		var items = (WeaponItems)Resources.Load("WeaponItems");
		slot.SelectItem = true;
		// Item 5 gets a rarity with no word of its own. It shows its own text and falls back to
		// CommonBg, and it is reset at the end.
		items.Items[5].rarity = "Mythic";
		// The query is lazy and runs inside string.Join, so each text is read right after its own
		// Set(i).
		var words = Enumerable.Range(0, 6).Select(i => { slot.Set(i); return slot.ButtonText2.text + " " + slot.itembg.sprite.name; });
		Assert.Equal("Low CommonBg,Medium UncommonBg,High RareBg,Ultra EpicBg,Gold LegendaryBg,Mythic CommonBg", string.Join(",", words));
		items.Items[5].rarity = "Common";
	}

	[Fact]
	public void SlotsWithNoWeaponShowEmpty()
	{
		// Both slots are expected to show Empty on CommonBg, with the weapon image hidden.
		Load(() => PlayerPrefs.SetInt("inventory0", -1)).ShowMenu("Inventory");
		foreach (var slot in new[] { Get<MenuItemG>("Slot0"), Get<MenuItemG>("Slot1") })
		{
			Assert.Equal("Empty CommonBg", slot.ButtonText.text + " " + slot.itembg.sprite.name);
			Assert.False(slot.itemsprite.gameObject.activeSelf);
		}
	}

	[Fact]
	public void UnknownMenuHidesEveryMenu()
	{
		var menu = Load();
		menu.ShowMenu("Nowhere");
		// A name that matches no child must leave every direct child of the menu inactive.
		Assert.DoesNotContain(menu.transform.Cast<Transform>(), t => t.gameObject.activeSelf);
	}

	[Fact]
	public void PolygonOfTwoVerticesIsIgnored()
	{
		Load();
		var lightmap = LightmapSettings.lightmaps[0].lightmapColor;
		// Two vertices enclose no area. After half a second the lightmap must still be the very
		// same texture object.
		ManageShadowOnTerrain.RemoveShadow(new[] { new Vector3(-25, 0, -25), new Vector3(25, 0, 25) });
		Host.Run(0.5f);
		Assert.Same(lightmap, LightmapSettings.lightmaps[0].lightmapColor);
	}
}
