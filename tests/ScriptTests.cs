/*
 * Exercises each thing the menu, inventory, terrain and material scripts do, through the loaded
 * scene: save migration, the daily reward, first-start setup, pending payouts, menu switching,
 * character and shop previews, scene changes, screenshots, inventory slots, weapon details, trees,
 * impostors, shadow removal and texture scrolling. Load takes a setup action that fixes saved,
 * device and network values, and it returns the menu script. Host.Run and Engine.Frame advance
 * time or single frames, so delayed work can be observed. Private fields of ManageShadowOnTerrain
 * are read and set through FieldOf.
 */
using System;
using System.IO;
using System.Linq;
using ControlFreak2;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// One test for each thing the scripts do, through the scene that the host loads.
public class ScriptTests : GameTest
{
	[Fact]
	public void OldSaveIsCarriedOverAndWritten()
	{
		// StartTime sits in PlayerPrefs rather than in the save. The listed key momo must move
		// across, the unlisted key must not, and StartTime must leave PlayerPrefs.
		Load(() =>
		{
			PlayerPrefs.SetString("StartTime", DateTime.Today.ToString("O"));
			PlayerPrefs.SetInt("momo", 70);
			PlayerPrefs.SetInt("unlisted", 1);
		});
		ForgetSave();
		Assert.Equal(70, SaveSystem.GetInt("momo"));
		Assert.False(SaveSystem.HasKey("unlisted"));
		Assert.False(PlayerPrefs.HasKey("StartTime"));
	}

	[Fact]
	public void DailyRewardAfterADay()
	{
		Load(() =>
		{
			// A StartTime one day back raises Daily from 0 to 1 and moves StartTime to today.
			// Because DailyRewardOpened is 0, the reward alert turns on.
			SaveSystem.SetString("StartTime", DateTime.Today.AddDays(-1).ToString("O"));
			PlayerPrefs.SetInt("DailyRewardOpened", 0);
		});
		Assert.Equal(1, SaveSystem.GetInt("Daily"));
		Assert.Equal(DateTime.Today.ToString("O"), SaveSystem.GetString("StartTime"));
		Assert.True(Host.Find("RewardAlert").activeSelf);
	}

	[Fact]
	public void FirstStartSetsUpTheGame()
	{
		Load(() =>
		{
			// A memory of 3000 gives quality 5, as in the memory rows, but the stored ResW of 800
			// replaces the 1920 width. Setting both connected and Disconnected checks that the
			// panel appears and the connection drops.
			SystemInfo.systemMemorySize = 3000;
			PlayerPrefs.SetInt("ResW", 800);
			PhotonNetwork.connected = MenuScript.Disconnected = true;
		});
		// A first start writes these six values into inventory0 to inventory5.
		Assert.Equal(new[] { 4, 11, 2, 51, 40, 21 }, Enumerable.Range(0, 6).Select(i => PlayerPrefs.GetInt("inventory" + i)));
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(800, Screen.width);
		Assert.NotNull(Host.Find("DisconnectedPanel(Clone)"));
		Assert.True(Host.Find("InstagramAlert").activeSelf);
		Assert.False(PhotonNetwork.connected);
		Assert.True(CFCursor.visible);
		// -1 is Unity's SleepTimeout.NeverSleep.
		Assert.Equal(-1, Screen.sleepTimeout);
	}

	[Fact]
	public void PendingRewardsArePaidAfterTheLoad()
	{
		// With showAds 1, wam 100 and wax 30, the first second shows one ad and sets Money to 100
		// while Xp stays 0. The second second brings Xp to 30, and all three keys end at 0.
		Load(() =>
		{
			PlayerPrefs.SetInt("showAds", 1);
			SaveSystem.SetInt("wam", 100);
			SaveSystem.SetInt("wax", 30);
		});
		int ads = UnityAds.shown;
		Host.Run(1);
		Assert.Equal(ads + 1, UnityAds.shown);
		Assert.Equal("100", Get<Text>("Money").text);
		Assert.Equal("0", Get<Text>("Xp").text);
		Host.Run(1);
		Assert.Equal("30", Get<Text>("Xp").text);
		Assert.Equal(0, SaveSystem.GetInt("wam") + SaveSystem.GetInt("wax") + PlayerPrefs.GetInt("showAds"));
	}

	[Fact]
	public void ShowMenuShowsOnlyThatMenu()
	{
		var menu = Load();
		menu.ShowMenu("DailyReward");
		Assert.Equal("| Daily Reward |", menu.MenuName.text);
		Assert.Equal(new[] { "DailyReward" }, menu.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		menu.ShowMenu("GetMore");
		// After GetMore has been opened, a fresh load must show neither the reward alert nor the
		// Instagram alert.
		Host.Load();
		Assert.False(Host.Find("RewardAlert").activeSelf || Host.Find("InstagramAlert").activeSelf);
	}

	[Fact]
	public void ChangeCharacterSavesAndShowsIt()
	{
		var menu = Load();
		// Only ChangeCharacter saves. ShowCharacter(0) previews character 0, and ShowCharacter(-1)
		// must bring back the saved character 1 and remove the Character0 preview.
		menu.ChangeCharacter(1);
		menu.ShowCharacter(0);
		menu.ShowCharacter(-1);
		Assert.Equal(1, SaveSystem.GetInt("Character"));
		Assert.Equal("Character1(Clone)", menu.CurrentCharacter.name);
		Assert.Null(Host.Find("Character0(Clone)"));
	}

	[Fact]
	public void ShopPreviewShowsTheItem()
	{
		var menu = Load();
		// The parachute preview replaces the chainsaw one, so ChainSawPos ends empty, and the
		// character is hidden while an item shows.
		menu.CurrentShopType = MenuScript.ShopType.ChainSaw;
		menu.ShowShopItem(1);
		menu.CurrentShopType = MenuScript.ShopType.Parachute;
		menu.ShowShopItem(0);
		Assert.False(menu.CurrentCharacter.activeSelf);
		Assert.Equal(0, Host.Find("ChainSawPos").transform.childCount);
		Assert.Equal("Parachute0(Clone)", Host.Find("ParachutePos").transform.GetChild(0).name);
		menu.HideShopItem();
		Assert.True(menu.CurrentCharacter.activeSelf);
		Assert.False(Host.Find("ItemShowPos").activeSelf);
		// With Hat0 stored as 1, index -1 must turn on the character's second child. Skin 1 must
		// set the character's material.
		SaveSystem.SetInt("Hat0", 1);
		menu.CurrentShopType = MenuScript.ShopType.Hat;
		menu.ShowShopItem(-1);
		Assert.True(menu.CurrentCharacter.transform.GetChild(1).gameObject.activeSelf);
		menu.CurrentShopType = MenuScript.ShopType.Skins;
		menu.ShowShopItem(1);
		Assert.Equal("Skin1", menu.CurrentCharacter.GetComponent<MeshRenderer>().material.name);
	}

	[Fact]
	public void ShopPickIsSavedPerType()
	{
		var menu = Load();
		// The skin pick is saved per character: with character 1, skin 1 is stored under Skin1 and
		// the prefix becomes Skinav1_. The chainsaw pick goes under ChainS and is instantiated at
		// ChainSawPos.
		menu.ChangeCharacter(1);
		menu.CurrentShopType = MenuScript.ShopType.Skins;
		menu.SetShopItem(1);
		Assert.Equal(1, SaveSystem.GetInt("Skin1"));
		Assert.Equal("Skinav1_", menu.AvailablePrefName);
		menu.CurrentShopType = MenuScript.ShopType.ChainSaw;
		menu.SetShopItem(1);
		Assert.Equal(1, SaveSystem.GetInt("ChainS"));
		Assert.Equal("ChainSaw1(Clone)", Host.Find("ChainSawPos").transform.GetChild(0).name);
	}

	[Theory]
	[InlineData(5, "Lobby", false)]
	[InlineData(1, "Loading", true)]
	public void PlayGoesOnlineOnlyInMode5(int mode, string scene, bool offline)
	{
		// Mode 5 loads Lobby and keeps the connection. Mode 1 loads Loading in offline mode and
		// drops the connection.
		var menu = Load(() => PlayerPrefs.SetInt("Mode", mode));
		PhotonNetwork.connected = true;
		menu.Play();
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		Assert.Equal(offline, PhotonNetwork.offlineMode);
		Assert.Equal(!offline, PhotonNetwork.connected);
	}

	[Fact]
	public void HudLayoutToolLoadsItsScene()
	{
		Load().GoToHudLayoutTool();
		Assert.Equal("hudlayoutTool", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ClickPlaysAndChangeItemSetsTheIndex()
	{
		var menu = Load();
		// Click must leave the AudioSource playing, and ChangeItem must store its argument in the
		// static ChangeItemIndex.
		menu.Click();
		menu.ChangeItem(3);
		Assert.True(menu.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(3, MenuScript.ChangeItemIndex);
	}

	[Fact]
	public void TKeySavesAScreenshot()
	{
		Load();
		// One press of T and one frame must leave exactly one file, named Pic plus digits plus
		// .png.
		Engine.Press(KeyCode.T);
		Engine.Frame();
		Assert.Matches(@"Pic\d+\.png$", Assert.Single(Directory.GetFiles(".")));
	}

	[Fact]
	public void InventorySlotShowsItsWeapon()
	{
		var menu = Load();
		var slot = Get<MenuItemG>("Slot1");
		// Slot1 is marked absent before the menu opens, so its image takes notExistColor while it
		// still shows its weapon's name, background and sprite.
		slot.Exist = false;
		menu.ShowMenu("Inventory");
		Assert.Equal("Pump Shotgun", slot.ButtonText.text);
		Assert.Equal("UncommonBg", slot.itembg.sprite.name);
		Assert.Equal("PumpShotgun", slot.itemsprite.sprite.name);
		Assert.Equal(slot.notExistColor, slot.ItemImage.color);
	}

	[Fact]
	public void SelectItemShowsQualityAndDamage()
	{
		Load().ShowMenu("Inventory");
		var item = Get<MenuItemG>("Slot0");
		item.SelectItem = true;
		// With SelectItem on, Set(4) writes the quality word into ButtonText2 and the damage line
		// into ButtonText3.
		item.Set(4);
		Assert.Equal("Gold", item.ButtonText2.text);
		Assert.Equal("Damage: 62", item.ButtonText3.text);
	}

	[Fact]
	public void SelectOpensWeaponDetails()
	{
		Load().ShowMenu("Inventory");
		// Exist is false, so the details image must take notExistColor.
		Get<MenuItemG>("Slot0").Exist = false;
		Get<MenuItemG>("Slot0").Select();
		var details = Get<WeaponDetails>("WeaponDetails");
		Assert.True(details.gameObject.activeSelf);
		Assert.Equal("Pistol Damage: 62 Pistol", details.NameText.text + " " + details.DamageText.text + " " + details.WeaponImage.sprite.name);
		Assert.Equal(details.notExistColor, details.WeaponImage.color);
	}

	[Fact]
	public void LevelLoadPutsTreesBack()
	{
		Load();
		var shadows = Get<ManageShadowOnTerrain>("Terrain");
		// The load puts the second tree back at (0.4, 0, 0.6) and leaves the shadow component
		// disabled.
		Assert.Equal(new Vector3(0.4f, 0, 0.6f), Get<Terrain>("Terrain").terrainData.treeInstances[1].position);
		Assert.False(shadows.enabled);
		var repairTrees = FieldOf(typeof(ManageShadowOnTerrain), "repairTrees");
		// With repairTrees cleared, FillTrees and CopyTreeInstances must rebuild both arrays at
		// four entries.
		repairTrees.SetValue(shadows, null);
		shadows.FillTrees();
		shadows.CopyTreeInstances();
		Assert.Equal(4, ((TreeScript[])repairTrees.GetValue(shadows)).Length);
		Assert.Equal(4, ((TreeInstance[])FieldOf(typeof(ManageShadowOnTerrain), "treeInstances").GetValue(shadows)).Length);
	}

	[Fact]
	public void ImpostorGetsTheTreeMeshAndItsOwnTintedMaterial()
	{
		Load();
		var obj = new GameObject("Impostor");
		// The impostor gets the Oak mesh and its own material, tinted to red 0.18 and green 0.72.
		// The TreeMaterials entry keeps its default colour, so the tint was applied to a copy.
		ManageShadowOnTerrain.CreateImpostor(obj, 1);
		var material = obj.GetComponent<MeshRenderer>().material;
		Assert.Equal("Oak", obj.GetComponent<MeshFilter>().sharedMesh.name);
		Assert.Equal(0.18f, material.color.r, 3);
		Assert.Equal(0.72f, material.color.g, 3);
		var shared = (Material[])FieldOf(typeof(ManageShadowOnTerrain), "TreeMaterials").GetValue(Get<ManageShadowOnTerrain>("Terrain"));
		Assert.Equal(default(Color), shared[1].color);
	}

	[Fact]
	public void DeleteTreeSinksTheIdsOfOneBatch()
	{
		Load();
		var data = Get<Terrain>("Terrain").terrainData;
		float y = data.treeInstances[0].position.y;
		// DeleteTree does not act at once: tree 0 keeps its height after two calls and a frame
		// each. Only after 0.05 seconds do trees 0 and 2 sit 200 below y, while trees 1 and 3 keep
		// y.
		ManageShadowOnTerrain.DeleteTree(0);
		Engine.Frame();
		ManageShadowOnTerrain.DeleteTree(2);
		Engine.Frame();
		Assert.Equal(y, data.treeInstances[0].position.y);
		Host.Run(0.05f);
		Assert.Equal(new[] { y - 200, y, y - 200, y }, data.treeInstances.Select(t => t.position.y));
	}

	[Fact]
	public void RemoveShadowFillsThePolygonWithTheColourUnderItsFirstVertex()
	{
		Load();
		var original = LightmapSettings.lightmaps[0].lightmapColor;
		// The triangle runs through (-25,-25), (25,-25) and (25,25). Pixel (10,5) lies inside it
		// and takes the original colour at (4,4), the texel under the first vertex, while (5,10)
		// lies outside and keeps its colour.
		ManageShadowOnTerrain.RemoveShadow(new[] { new Vector3(-25, 0, -25), new Vector3(25, 0, -25), new Vector3(25, 0, 25) });
		Host.Run(0.5f);
		var lightmap = LightmapSettings.lightmaps[0].lightmapColor;
		Assert.Equal(original.GetPixel(4, 4), lightmap.GetPixel(10, 5));
		Assert.Equal(original.GetPixel(5, 10), lightmap.GetPixel(5, 10));
		// The original (10,5) held 10/16, 5/16, which differs from the fill, so a change there is
		// visible.
		Assert.Equal(new Color(10 / 16f, 5 / 16f, 0, 1), original.GetPixel(10, 5));
	}

	[Fact]
	public void MaterialScrollsItsOwnOffset()
	{
		Load();
		var renderer = Get<MeshRenderer>("Water");
		// Reading renderer.material gives the renderer's own instance, so the assigned material
		// must keep offset 0 while the instance scrolls to 0.1 in one second.
		var shared = renderer.material = new Material();
		Host.Run(1);
		Assert.Equal(0.1f, renderer.material.GetTextureOffset("_MainTex").x, 3);
		Assert.Equal(0f, shared.GetTextureOffset("_MainTex").x);
		// With repeat set to 0.15, the next second would take the offset to 0.2, which wraps to
		// 0.05.
		Get<MaterialOffsetAnim>("Water").repeat = 0.15f;
		Host.Run(1);
		Assert.Equal(0.05f, renderer.material.GetTextureOffset("_MainTex").x, 3);
	}
}
