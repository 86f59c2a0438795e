// Stand-in for Unity's platform services (UnityEngine): Time, Application, Screen, Input, Cursor,
// QualitySettings, PlayerPrefs (kept in a file under Application.persistentDataPath, written by Save and at
// quit) and Resources
// (assets the host registers, and text files under the output's Resources/ folder).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Static settings and services whose state the host sets directly: Time moves only when
	/// Advance is called, and Input changes only through Press, Release and EndFrame. PlayerPrefs
	/// reads its file the first time it is used, and again after Reload. Resources looks a path up
	/// among registered assets, then in the text files, then through Fallback.
	/// </summary>
	public static class Time
	{
		static Stopwatch Clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get { return (float)Clock.Elapsed.TotalSeconds; } }
		internal static void Advance(float dt) { deltaTime = dt; time += deltaTime; }
		internal static void Reset() { time = 0; deltaTime = 0; }
	}

	public static class Application
	{
		/// <summary>
		/// Points at the program's base directory, unlike Unity, where it is the game's data
		/// folder.
		/// </summary>
		public static string dataPath = AppDomain.CurrentDomain.BaseDirectory;
		public static string persistentDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData");
		public static bool isEditor = false;
		public static bool isMobilePlatform = false;
		public static int targetFrameRate = -1;
		public static void Quit() { Engine.Quit(); }
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
		public static bool fullScreen = false;
		/// <summary>
		/// A fixed list, unlike Unity, which reports the display's supported modes.
		/// </summary>
		public static Resolution[] resolutions = new Resolution[] {
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1600, height = 1200 },
			new Resolution { width = 1920, height = 1080 } };
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Cursor { public static bool visible = true; }

	public static class QualitySettings
	{
		public static int level;
		/// <summary>
		/// The second argument is ignored here, unlike Unity, where it decides whether costly
		/// changes such as anti-aliasing are applied.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftAlt = 308,
		Mouse0 = 323, JoystickButton1 = 331, JoystickButton7 = 337
	}

	/// <summary>
	/// Unity also has the Stationary and Canceled phases, and its Ended has a different value from
	/// the one here.
	/// </summary>
	public enum TouchPhase { Began, Moved, Ended }
	public struct Touch { public Vector2 position; public TouchPhase phase; }

	// Input whose state the host sets: Press/Release keys, mouse and touches before a frame.
	public static class Input
	{
		static HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static List<Touch> touches = new List<Touch>();
		public static string inputString = string.Empty;

		public static void Press(KeyCode k) { if (Held.Add(k)) Down.Add(k); }
		public static void Release(KeyCode k) { if (Held.Remove(k)) Up.Add(k); }
		internal static void EndFrame() { Down.Clear(); Up.Clear(); inputString = string.Empty; }
		public static void Reset() { Held.Clear(); EndFrame(); touches.Clear(); }

		public static bool GetKey(KeyCode k) { return Held.Contains(k); }
		public static bool GetKeyDown(KeyCode k) { return Down.Contains(k); }
		public static bool GetMouseButtonUp(int b) { return Up.Contains(KeyCode.Mouse0 + b); }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Data
		{
			get
			{
				if (Values != null) return Values;
				Values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split(new[] { '\t' }, 3);
						if (p.Length < 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						Values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? (object)int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
					}
				return Values;
			}
		}

		// Forgets the loaded values, so that the next call reads the file again (as a new start does).
		public static void Reload() { Values = null; }

		static void Set(string key, object value) { Data[key] = value; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Data.Select(p => Uri.EscapeDataString(p.Key) + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
				Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))).ToArray());
		}
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		static SortedDictionary<string, Object> Assets = new SortedDictionary<string, Object>(StringComparer.Ordinal);
		static string Folder { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

		// Host-facing: an asset (prefab, material, texture...) loadable under that path.
		public static void Register(string path, Object asset)
		{
			if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
			Assets[path] = asset;
		}
		public static void Clear() { Assets.Clear(); Fallback = null; }
		// Host-facing: answers paths that no registered asset or file holds (placeholders for missing art).
		public static Func<string, Object> Fallback;

		static Object FromFile(string path)
		{
			string file = Path.Combine(Folder, path + ".txt");
			if (!File.Exists(file)) return null;
			TextAsset t = new TextAsset(File.ReadAllText(file));
			t.name = Path.GetFileName(path);
			Assets[path] = t;
			return t;
		}

		public static Object Load(string path)
		{
			Object o;
			if (Assets.TryGetValue(path, out o)) return o;
			o = FromFile(path);
			if (o == null && Fallback != null && (o = Fallback(path)) != null) Register(path, o);
			return o;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static Object[] LoadAll(string path)
		{
			string prefix = path == string.Empty ? string.Empty : path.TrimEnd('/') + "/";
			string dir = Path.Combine(Folder, path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*.txt", SearchOption.AllDirectories))
				{
					string rel = f.Substring(Folder.Length + 1).Replace('\\', '/');
					rel = rel.Substring(0, rel.Length - 4);
					if (!Assets.ContainsKey(rel)) FromFile(rel);
				}
			return Assets.Where(p => p.Key.StartsWith(prefix, StringComparison.Ordinal)).Select(p => p.Value).ToArray();
		}
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which unloads assets that nothing references
		/// and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
