// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), which
// can't be had here: objects, components and their messages, a player loop with coroutines,
// settings, assets read from JSON, a terrain and its lightmap, with no renderer behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

		// Copies the object with its components and children; references inside the copy point
		// at the copy, as Unity's Instantiate leaves them.
		public static GameObject Instantiate(GameObject original, Transform parent = null)
		{
			var map = new Dictionary<Object, Object>();
			var copy = Copy(original, map);
			copy.name = original.name + "(Clone)";
			foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var value = field.GetValue(component);
						if (value is Object obj && map.TryGetValue(obj, out var mapped))
							field.SetValue(component, mapped);
						else if (value is Object[] array)
						{
							var items = (Object[])array.Clone();
							for (int i = 0; i < items.Length; i++)
								if (items[i] != null && map.TryGetValue(items[i], out mapped))
									items[i] = mapped;
							field.SetValue(component, items);
						}
					}
			copy.transform.parent = parent;
			if (copy.activeInHierarchy)
				Engine.Wake(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
			copy.transform.position = original.transform.position;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var component in original.components.Skip(1))
			{
				var clone = component.Clone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in original.transform)
				Copy(child.gameObject, map).transform.parent = copy.transform;
			return copy;
		}

		/// <summary>
		/// Here the object is marked destroyed and leaves the scene at once, with no OnDisable or
		/// OnDestroy; Unity waits for the end of the frame and sends both. Only a GameObject is
		/// accepted: a component passed here fails the cast, whereas Unity removes just that
		/// component.
		/// </summary>
		public static void Destroy(Object obj)
		{
			var go = (GameObject)obj;
			go.destroyed = true;
			go.transform.parent = null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			Engine.roots.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			// Unity's serializer leaves a serialized array field empty, never null.
			foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.FieldType.IsArray && field.GetValue(component) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
					field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			components.Add(component);
			if (activeInHierarchy)
				Engine.Wake(this);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public void SetActive(bool value)
		{
			if (activeSelf == value)
				return;
			activeSelf = value;
			// Deactivating only clears the OnEnable marks so that a later activation sends
			// OnEnable again. No OnDisable is sent, unlike Unity.
			if (!value)
				Engine.Sleep(this);
			else if (activeInHierarchy)
				Engine.Wake(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		internal bool awoken, enableSent, started;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component Clone()
		{
			var clone = (Component)MemberwiseClone();
			clone.awoken = clone.enableSent = clone.started = false;
			return clone;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		/// <summary>
		/// Only a world position, with no rotation or scale, and a child's position does not follow
		/// its parent's as it does in Unity.
		/// </summary>
		public Vector3 position;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				else
					Engine.roots.Remove(gameObject);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				else if (!gameObject.destroyed)
					Engine.roots.Add(gameObject);
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field: changing it sends neither OnEnable nor OnDisable, both of which Unity
		/// sends.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			Engine.Step(coroutine);
			return coroutine;
		}

		public static void print(object message) => Debug.Log(message);
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int resumeFrame;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	// The player loop, which the host drives: it runs frames and presses keys.
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static KeyCode? pressed;
		internal static KeyCode? down;
		internal static int frame;

		public static void Press(KeyCode key) => pressed = key;

		public static void Frame()
		{
			frame++;
			down = pressed;
			pressed = null;
			// Only Start and Update are sent here; Unity also sends FixedUpdate, LateUpdate and
			// other messages.
			var live = All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
			foreach (var behaviour in live.Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			foreach (var behaviour in live.Where(b => b.enabled && b.gameObject.activeInHierarchy))
				Send(behaviour, "Update");
			foreach (var coroutine in coroutines.ToList())
			{
				if (!coroutine.owner.gameObject.activeInHierarchy)
					coroutines.Remove(coroutine);
				else if (frame >= coroutine.resumeFrame)
				{
					coroutines.Remove(coroutine);
					Step(coroutine);
				}
			}
		}

		internal static void Step(Coroutine coroutine)
		{
			// Any yielded value other than WaitForSeconds, a nested coroutine included, resumes
			// one frame later, whereas Unity waits for a nested coroutine to finish.
			if (!coroutine.routine.MoveNext())
				return;
			// Waits are counted in whole frames; decimal keeps a float's seven digits, so 0.05 s is 3.
			var seconds = coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0;
			coroutine.resumeFrame = frame + (int)Math.Ceiling((decimal)seconds * 60);
			coroutines.Add(coroutine);
		}

		internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);
		static IEnumerable<GameObject> Tree(GameObject go) => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

		// Awake once, then OnEnable, for each component of an object that became active, then
		// for its active children.
		internal static void Wake(GameObject go)
		{
			foreach (var component in go.components.ToList())
			{
				if (!go.activeInHierarchy)
					return;
				if (!component.awoken)
				{
					component.awoken = true;
					Send(component, "Awake");
				}
				if (!component.enableSent && go.activeInHierarchy && (!(component is Behaviour b) || b.enabled))
				{
					component.enableSent = true;
					Send(component, "OnEnable");
				}
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf && go.activeInHierarchy)
					Wake(child.gameObject);
		}

		internal static void Sleep(GameObject go)
		{
			foreach (var component in go.components)
				component.enableSent = false;
			foreach (Transform child in go.transform)
				Sleep(child.gameObject);
		}

		static void Send(Component component, string message) =>
			component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 1/60 s, while Unity measures each frame's real duration.
		/// </summary>
		public static float deltaTime => 1f / 60;
	}

	public enum KeyCode { T }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.down == key;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}

	public static class Random
	{
		public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Kept in memory only, so values are lost when the process ends, while Unity keeps them
		/// between runs.
		/// </summary>
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static string GetString(string key) => prefs.TryGetValue(key, out var v) && v is string s ? s : "";
		public static void SetString(string key, string value) => prefs[key] = value;
		public static bool HasKey(string key) => prefs.ContainsKey(key);
		public static void DeleteKey(string key) => prefs.Remove(key);
		public static void DeleteAll() => prefs.Clear();
	}

	public static class Application
	{
		static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
		/// <summary>
		/// Can be set here, and its folder is created on each read; Unity's property is read-only.
		/// </summary>
		public static string persistentDataPath { get => Directory.CreateDirectory(path).FullName; set => path = value; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
		public static int width = 1920, height = 1080, sleepTimeout;
		public static bool fullScreen = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Math.Clamp(index, 0, 5);
	}

	public static class SystemInfo
	{
		public static int systemMemorySize = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
	}

	public enum CursorLockMode { None }

	public static class ScreenCapture
	{
		// No renderer: the screenshot is a blank 1x1 PNG.
		public static void CaptureScreenshot(string filename) =>
			File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
	}

	public class ScriptableObject : Object { }
	public class Sprite : Object { }
	public class Mesh : Object { }

	public class Material : Object
	{
		public Color color;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public void SetTextureOffset(string propertyName, Vector2 value) => offsets[propertyName] = value;
		public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out var v) ? v : default;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		Material shared;
		bool own;

		// The first read gives this renderer its own copy of the material it was given.
		public Material material
		{
			get
			{
				if (!own && shared != null)
				{
					shared = new Material(shared);
					own = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				own = false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class AudioSource : Behaviour
	{
		// No sound device: playing is only marked.
		public bool isPlaying;
		public void Play() => isPlaying = true;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Reads Resources/<path>.json beside the build: "m_Script" names the class, the other
		// keys its fields.
		public static Object Load(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (loaded.TryGetValue(path, out var asset) || !File.Exists(file))
				return asset;
			var json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
			var script = json.GetProperty("m_Script").GetString();
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).First(t => t != null);
			asset = (Object)Read(json, type);
			asset.name = path;
			return loaded[path] = asset;
		}

		static object Read(JsonElement json, Type type)
		{
			if (type.IsArray)
			{
				var items = json.EnumerateArray().Select(e => Read(e, type.GetElementType())).ToArray();
				var array = Array.CreateInstance(type.GetElementType(), items.Length);
				items.CopyTo(array, 0);
				return array;
			}
			if (typeof(Object).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.String)
			{
				// An asset referenced by name, such as a sprite, is a blank placeholder.
				var placeholder = (Object)Activator.CreateInstance(type);
				placeholder.name = json.GetString();
				return placeholder;
			}
			if (json.ValueKind != JsonValueKind.Object)
				return json.Deserialize(type);
			var obj = Activator.CreateInstance(type);
			foreach (var property in json.EnumerateObject())
			{
				var field = type.GetField(property.Name);
				field?.SetValue(obj, Read(property.Value, field.FieldType));
			}
			return obj;
		}
	}

	public class Terrain : Behaviour
	{
		public TerrainData terrainData;
		public int lightmapIndex;

		public Vector3 GetPosition() => transform.position;
	}

	public class TerrainData : Object
	{
		TreeInstance[] trees = new TreeInstance[0];
		public Vector3 size;

		public TreeInstance[] treeInstances { get => (TreeInstance[])trees.Clone(); set => trees = value; }
		public int treeInstanceCount => trees.Length;
	}

	public struct TreeInstance
	{
		public Vector3 position;
		public Color color;
		public int prototypeIndex;
	}

	public enum TextureFormat { RGBA32 }

	public class Texture2D : Object
	{
		readonly Color[] pixels;
		public readonly int width, height;
		public readonly TextureFormat format;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			pixels = new Color[width * height];
		}

		int Index(int x, int y) => Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);
		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, pixels.Length);
		// No GPU to upload to: the pixels are already in place.
		public void Apply() { }
	}

	public class LightmapData
	{
		public Texture2D lightmapColor;
	}

	public static class LightmapSettings
	{
		static LightmapData[] maps = new LightmapData[0];
		public static LightmapData[] lightmaps
		{
			get => maps.Select(m => new LightmapData { lightmapColor = m.lightmapColor }).ToArray();
			set => maps = value;
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color;
	}

	public class Text : Behaviour
	{
		public string text;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public GameObject[] GetRootGameObjects() => Engine.roots.ToArray();
	}

	// No scene files are written: loading one records and logs its name.
	public static class SceneManager
	{
		static string active = "Menu";
		public static Scene GetActiveScene() => new Scene { name = active };

		public static void LoadScene(string sceneName)
		{
			// Only the recorded name changes and every object stays; Unity replaces the scene's
			// objects with those of the loaded scene in the next frame.
			active = sceneName;
			Debug.Log("LoadScene " + sceneName);
		}
	}
}
