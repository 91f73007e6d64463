// The host: it plays the engine's part for the menu scene. It builds the scene as the scene file
// holds it and loads it, then takes typed input and runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Roots waiting to be activated, in creation order, at the end of Load, so that every
	/// reference is set before any Awake runs.
	/// </summary>
	static readonly List<GameObject> loading = new List<GameObject>();

	// A root waits inactive until the whole scene is built; a child is placed at once.
	static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// A root always starts inactive and is queued only if active is true. A child follows
		// active, and nothing in it wakes yet because its root is still asleep.
		go.SetActive(active && parent);
		if (parent)
			go.transform.parent = parent.transform;
		else if (active)
			loading.Add(go);
		return go;
	}

	static T Make<T>(string name, GameObject parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

	// As Unity's loader sets a private [SerializeField] field.
	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

	// Loads the menu scene in place of the one loaded: Awake and OnEnable run as it activates.
	public static void Load()
	{
		// Each root of the loaded scene is destroyed first, so a repeated Load starts from an
		// empty scene.
		foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
			UnityEngine.Object.Destroy(root);
		// After its final activation loop, the list still holds the previous scene's roots.
		loading.Clear();
		// Never queued, so the models and characters under it stay asleep, as prefab assets do.
		var prefabs = Make("Prefabs", null, false);
		var grey = new Color(0.5f, 0.5f, 0.5f, 1);

		var menu = Make("Menu");
		var script = menu.AddComponent<MenuScript>();
		menu.AddComponent<AudioSource>();
		foreach (var name in new[] { "Main", "Inventory", "Shop", "DailyReward", "GetMore" })
			Make(name, menu);
		script.MenuName = Make<Text>("Title", null);
		script.InstagramAlert = Make("InstagramAlert", null, false);
		script.RewardAlert = Make("RewardAlert", null, false);
		for (int i = 0; i < 6; i++)
		{
			// GetChild(1) is Inventory, the second child made above.
			var slot = Make("Slot" + i, menu.transform.GetChild(1).gameObject);
			var item = slot.AddComponent<MenuItemG>();
			item.index = i;
			item.ItemImage = slot.AddComponent<Image>();
			item.notExistColor = grey;
			item.itembg = Make<Image>("Background", slot);
			item.itemsprite = Make<Image>("Icon", slot);
			item.ButtonText = Make<Text>("Name", slot);
			item.ButtonText2 = Make<Text>("Quality", slot);
			item.ButtonText3 = Make<Text>("Damage", slot);
		}
		// Queued active so that its Awake runs at activation; WeaponDetails.Awake then hides it.
		var details = Make<WeaponDetails>("WeaponDetails", null);
		details.NameText = Make<Text>("Name", details.gameObject);
		details.DamageText = Make<Text>("Damage", details.gameObject);
		details.WeaponImage = Make<Image>("Icon", details.gameObject);
		details.notExistColor = grey;
		var money = Make<MoneyPanelScript>("MoneyPanel", null);
		money.MoneyText = Make<Text>("Money", money.gameObject);
		money.XpText = Make<Text>("Xp", money.gameObject);

		var showPos = Make("ItemShowPos", null, false);
		Make("ChainSawPos", showPos);
		Make("ParachutePos", showPos);
		Set(script, "ItemShowPos", showPos.transform);
		Set(script, "clothItems", new ClothItems
		{
			ChainSawModels = new[] { Make("ChainSaw0", prefabs), Make("ChainSaw1", prefabs) },
			ParachuteModels = new[] { Make("Parachute0", prefabs), Make("Parachute1", prefabs) },
		});
		script.CharacterPrefabs = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			var character = Make("Character" + i, prefabs);
			var skins = character.AddComponent<SkinManager>();
			skins.Body = character.AddComponent<MeshRenderer>();
			// Both hats start inactive. The body wears Skins[0], and assigning material does not
			// copy it.
			skins.Hats = new[] { Make("Hat0", character, false), Make("Hat1", character, false) };
			skins.Skins = new[] { new Material { name = "Skin0" }, new Material { name = "Skin1" } };
			skins.Body.material = skins.Skins[0];
			script.CharacterPrefabs[i] = character;
		}
		Set(script, "NotEnoughRamPanel", Make("NotEnoughRamPanel", prefabs));
		Set(script, "DisconnectedPanel", Make("DisconnectedPanel", prefabs));

		// A 100 x 100 terrain at (-50, 0, -50) with four trees of two kinds and a 16 x 16 lightmap.
		var land = Make("Terrain");
		land.transform.position = new Vector3(-50, 0, -50);
		var data = new TerrainData { size = new Vector3(100, 50, 100) };
		var trees = new TreeInstance[4];
		var treeScripts = new TreeScript[4];
		for (int i = 0; i < 4; i++)
		{
			// Prototypes alternate 0, 1, 0, 1 and red rises by 0.2 per tree, so tree 3 has color
			// (0.6, 0.8, 0.4, 1).
			trees[i] = new TreeInstance { prototypeIndex = i % 2, color = new Color(0.2f * i, 0.8f, 0.4f, 1) };
			treeScripts[i] = Make<TreeScript>("Tree" + i, land);
			// Script i carries id i, its instance's index. The scripts stand at x = -30, -10, 10
			// and 30.
			treeScripts[i].id = i;
			treeScripts[i].transform.position = new Vector3(i * 20 - 30, 0, 10);
		}
		data.treeInstances = trees;
		land.AddComponent<Terrain>().terrainData = data;
		var lightmap = new Texture2D(16, 16, TextureFormat.RGBA32, false);
		// Pixel (x, y) gets red x/16 and green y/16, so pixel (8, 4) is (0.5, 0.25, 0, 1).
		for (int x = 0; x < 16; x++)
			for (int y = 0; y < 16; y++)
				lightmap.SetPixel(x, y, new Color(x / 16f, y / 16f, 0, 1));
		LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = lightmap } };
		var shadows = land.AddComponent<ManageShadowOnTerrain>();
		Set(shadows, "repairTrees", treeScripts);
		Set(shadows, "TreeMeshes", new[] { new Mesh { name = "Pine" }, new Mesh { name = "Oak" } });
		Set(shadows, "TreeMaterials", new[] { new Material { name = "Pine" }, new Material { name = "Oak" } });

		var water = Make("Water");
		water.AddComponent<MeshRenderer>().material = new Material { name = "Water" };
		water.AddComponent<MaterialOffsetAnim>();

		// The order is Menu, Title, WeaponDetails, MoneyPanel, Terrain, Water. Each root's Awake
		// and OnEnable run before the next root wakes.
		foreach (var root in loading)
			root.SetActive(true);
	}

	public static void Run(float seconds)
	{
		// Frames run at 60 a second, and a fraction rounds up: Run(0.04) compares i with 2.4 and
		// runs 3 frames.
		for (int i = 0; i < seconds * 60; i++)
			Engine.Frame();
	}

	static IEnumerable<GameObject> All(IEnumerable<GameObject> objects) =>
		objects.SelectMany(go => All(go.transform.Cast<Transform>().Select(t => t.gameObject)).Prepend(go));

	/// <summary>
	/// The first match in depth-first order wins, so Icon finds Slot0's rather than WeaponDetails'
	/// own. Inactive objects count, and an unknown name gives null.
	/// </summary>
	public static GameObject Find(string name) => All(SceneManager.GetActiveScene().GetRootGameObjects()).FirstOrDefault(go => go.name == name);

	// The screen: the active objects, indented by depth, with a Text's text.
	static void Print(IEnumerable<GameObject> objects, string indent)
	{
		foreach (var go in objects.Where(go => go.activeSelf))
		{
			var text = go.GetComponent<Text>();
			Console.WriteLine(indent + go.name + (text ? ": " + text.text : ""));
			Print(go.transform.Cast<Transform>().Select(t => t.gameObject), indent + "  ");
		}
	}

	// "Object Member [value]" calls a public method or sets a public field on a component of the
	// named object, as a button or the inspector would.
	static void Apply(string[] words)
	{
		var value = words.Length > 2 ? words[2] : null;
		// Components are tried in order, Transform first, and the first one with a matching member
		// takes the call. An unknown object name throws here.
		foreach (var component in Find(words[0]).GetComponents<Component>())
		{
			// The method must take one parameter when a value is given and none otherwise. A
			// method wins over a field of the same name.
			var method = component.GetType().GetMethods().FirstOrDefault(m => m.Name == words[1] && m.GetParameters().Length == (value == null ? 0 : 1));
			var field = component.GetType().GetField(words[1]);
			if (method != null)
				method.Invoke(component, value == null ? null : new[] { Parse(value, method.GetParameters()[0].ParameterType) });
			else if (field != null)
				field.SetValue(component, Parse(value, field.FieldType));
			else
				continue;
			return;
		}
		throw new ArgumentException("no member " + words[1]);
	}

	/// <summary>
	/// Invariant culture, so 0.5 reads the same on any locale. An enum is read by name or number.
	/// </summary>
	static object Parse(string value, Type type) => type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

	public static void Main()
	{
		Load();
		for (var line = ""; line != null; line = Console.ReadLine())
		{
			var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				// A lone word that names a KeyCode is a key press. Any other lone word fails in
				// Apply, which finds no member name, and its message is printed.
				if (words.Length == 1 && Enum.TryParse(words[0], out KeyCode key))
					Engine.Press(key);
				else if (words.Length > 0)
					Apply(words);
			}
			catch (Exception e)
			{
				// Invoke wraps a thrown exception in its own, so the inner one carries the
				// method's own message.
				Console.WriteLine((e.InnerException ?? e).Message);
			}
			// Every line, even an empty or failed one, runs 60 frames, and a press reads as down
			// in the first of them only.
			Run(1);
			Print(SceneManager.GetActiveScene().GetRootGameObjects(), "");
			Console.WriteLine();
		}
	}
}
