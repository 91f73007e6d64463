using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	// A new install in a folder of its own; before runs as an earlier run of the game would, then
	// the host loads the menu scene.
	protected static MenuScript Load(Action before = null)
	{
		PlayerPrefs.DeleteAll();
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Directory.SetCurrentDirectory(Application.persistentDataPath);
		Screen.SetResolution(1920, 1080, true);
		FieldOf(typeof(MenuScript), "firstStart").SetValue(null, true);
		MenuScript.ScreenW = 0;
		ForgetSave();
		before?.Invoke();
		Host.Load();
		return MenuScript.instatiate;
	}

	// As the next run of the game: the save is read back from disk.
	protected static void ForgetSave() => FieldOf(typeof(SaveSystem), "ints").SetValue(null, null);

	protected static T Get<T>(string name) => Host.Find(name).GetComponent<T>();

	protected static FieldInfo FieldOf(Type type, string name) =>
		type.GetField(name, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
}
