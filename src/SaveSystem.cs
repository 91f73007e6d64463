/*
 * Keeps int and string settings in two dictionaries, which the first call of any method fills from
 * save.dat under the persistent data path, if that file exists. Changes stay in memory until
 * SaveToDisk rewrites the whole file.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SaveSystem {
	static Dictionary<string, int> ints;
	static Dictionary<string, string> strings;
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "save.dat"); } }

	// The save is read from disk on first use, so what an earlier run wrote comes back.
	static void Load()
	{
		// ints doubles as the loaded flag. Once it is null again, the next call rereads the file
		// and any unsaved changes are lost.
		if (ints != null)
			return;
		ints = new Dictionary<string, int>();
		strings = new Dictionary<string, string>();
		if (!File.Exists(FilePath))
			return;
		using (var reader = new BinaryReader(File.OpenRead(FilePath)))
		{
			// The layout is an int count and that many key/value pairs for ints, then the same for
			// strings, just as SaveToDisk writes it.
			for (int i = reader.ReadInt32(); i > 0; i--)
				ints[reader.ReadString()] = reader.ReadInt32();
			for (int i = reader.ReadInt32(); i > 0; i--)
				strings[reader.ReadString()] = reader.ReadString();
		}
	}
	public static void SaveToDisk()
	{
		Load();
		using (var writer = new BinaryWriter(File.Create(FilePath)))
		{
			writer.Write(ints.Count);
			foreach (var pair in ints)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
			writer.Write(strings.Count);
			foreach (var pair in strings)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}
	}
	public static int GetInt(string key, int defaultValue = 0)
	{
		Load();
		int value;
		return ints.TryGetValue(key, out value) ? value : defaultValue;
	}
	public static void SetInt(string key, int value)
	{
		Load();
		ints[key] = value;
	}
	public static string GetString(string key)
	{
		Load();
		string value;
		return strings.TryGetValue(key, out value) ? value : "";
	}
	public static void SetString(string key, string value)
	{
		Load();
		strings[key] = value;
	}
	public static bool HasKey(string key)
	{
		Load();
		return ints.ContainsKey(key) || strings.ContainsKey(key);
	}
}
