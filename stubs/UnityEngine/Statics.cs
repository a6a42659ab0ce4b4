// Stand-in for Unity's engine API (Application, Time, Input, Screen, Debug, Physics, Resources, PlayerPrefs).
// Not Unity: plain code written from the game's callers; the clock is the one PlayerLoop.Step advances.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_PersistentDataPath;

		/// <summary>The platform the scripts see (settable by the host; tests set Android).</summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static bool isPlaying { get { return true; } }

		/// <summary>Where PlayerPrefs and the game's files go (settable; default a folder under the temp dir).</summary>
		public static string persistentDataPath
		{
			get
			{
				// When no path was set, the folder is a fixed one under the system temp directory,
				// shared by every run, unlike Unity, which picks a per-company, per-product folder
				// for the platform.
				if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		/// <summary>The last URL OpenURL was given.</summary>
		public static string lastOpenedURL { get; private set; }
		/// <summary>Set once Quit was called.</summary>
		public static bool quitRequested { get; private set; }
		/// <summary>
		/// Only records the URL, unlike Unity, which opens it with the system's handler (a browser
		/// for web links).
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; }
		/// <summary>
		/// Only sets quitRequested, unlike Unity, which closes the running player; the caller keeps
		/// running.
		/// </summary>
		public static void Quit() { quitRequested = true; }

		public static string loadedLevelName { get { return PlayerLoop.s_LoadedLevel; } }
		public static bool isLoadingLevel { get { return PlayerLoop.IsLoading; } }
		/// <summary>Loads the scene at the end of the frame (through the scene table the host registered).</summary>
		public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, null); }
		public static void LoadLevel(int index) { PlayerLoop.RequestLoad(PlayerLoop.SceneName(index), null); }
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			PlayerLoop.RequestLoad(levelName, op);
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(PlayerLoop.SceneName(index)); }

		public static event LogCallback logMessageReceived;

		internal static void CallLog(string condition, string stackTrace, LogType type)
		{
			LogCallback a = logMessageReceived;
			if (a != null) a(condition, stackTrace, type);
		}

		internal static void ResetState()
		{
			lastOpenedURL = null;
			quitRequested = false;
		}
	}

	public static class Time
	{

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = 0.02f;

		/// <summary>
		/// Every clock here moves by the host's step dt: unlike Unity, deltaTime and time ignore
		/// any time scale, and realtimeSinceStartup counts steps rather than wall-clock time.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = dt;
			time += deltaTime;
		}

		internal static void ResetClock()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, settable fields, unlike Unity, where width and height are read-only and report
		/// the real window size.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
	}

	/// <summary>Input the host sets: the mouse position and buttons (edges computed frame by frame) and any key.</summary>
	public static class Input
	{
		static readonly bool[] s_Wanted = new bool[3], s_Now = new bool[3], s_Before = new bool[3];
		static bool s_AnyKeyWanted, s_AnyKeyNow, s_AnyKeyBefore;

		public static Vector3 mousePosition { get; set; }

		/// <summary>Host: holds or releases a mouse button from the next frame on.</summary>
		public static void SetMouseButton(int button, bool down) { s_Wanted[button] = down; }
		/// <summary>Host: holds or releases "any key" from the next frame on.</summary>
		public static void SetAnyKey(bool down) { s_AnyKeyWanted = down; }

		public static bool GetMouseButtonUp(int button) { return !s_Now[button] && s_Before[button]; }
		public static bool anyKey { get { return s_AnyKeyNow || s_Now[0] || s_Now[1] || s_Now[2]; } }

		internal static void NextFrame()
		{
			for (int i = 0; i < 3; i++) { s_Before[i] = s_Now[i]; s_Now[i] = s_Wanted[i]; }
			s_AnyKeyBefore = s_AnyKeyNow;
			s_AnyKeyNow = s_AnyKeyWanted;
		}

		internal static void ResetState()
		{
			for (int i = 0; i < 3; i++) s_Wanted[i] = s_Now[i] = s_Before[i] = false;
			s_AnyKeyWanted = s_AnyKeyNow = s_AnyKeyBefore = false;
			mousePosition = Vector3.zero;
		}
	}

	public static class Debug
	{
		/// <summary>When true, Log and LogWarning print nothing (LogError and exceptions still print).</summary>
		public static bool quiet;

		public static void Log(object message) { Write(message, LogType.Log); }
		/// <summary>
		/// The context is ignored here; Unity uses it to point at that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogError(object message, Object context) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
		public static void LogException(Exception exception, Object context) { Write(exception, LogType.Exception); }

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Error || type == LogType.Exception) Console.Error.WriteLine((type == LogType.Error ? "Error: " : "Exception: ") + text);
			else if (!quiet) Console.WriteLine(type == LogType.Warning ? "Warning: " + text : text);
			// Listeners get an empty stack trace for everything but exceptions, unlike Unity,
			// which by default passes the call's stack trace for logs, warnings and errors too.
			Application.CallLog(text, message is Exception ? ((Exception)message).StackTrace ?? "" : "", type);
		}
	}

	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
	}

	/// <summary>Queries over the enabled colliders of active objects (boxes as world-axis boxes, spheres), by layer mask.</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		static List<Collider> Colliders(int layerMask)
		{
			List<Collider> l = new List<Collider>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (((1 << go.layer) & layerMask) == 0) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && col.m_Enabled && !col.m_Destroyed) l.Add(col);
				}
			}
			return l;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, distance)) hits.Add(h);
			}
			// Hits come back nearest first, unlike Unity, whose RaycastAll gives them in no set
			// order; the Raycast overloads below take element 0 as the nearest hit.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray, distance, layerMask).Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), distance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Linecast(start, end, out h, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			return Raycast(new Ray(start, d), out hitInfo, d.magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> l = new List<Collider>();
			foreach (Collider c in Colliders(layerMask)) if (c.OverlapsSphere(position, radius)) l.Add(c);
			return l.ToArray();
		}
	}

	/// <summary>Resources.Load: a prefab from the host's table, else a TextAsset from a file under rootPath (.json .txt .bytes).</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Only these three endings load as TextAsset; Unity also accepts other text formats such
		/// as .xml, .csv, .html and .yaml.
		/// </summary>
		static readonly string[] s_Endings = { ".json", ".txt", ".bytes" };

		/// <summary>The folder Resources.Load reads files from (Unity's Assets/Resources).</summary>
		public static string rootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Host: a prefab at path, built once (as a template kept out of the scene) on its first load.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_Prefabs[Norm(path)] = build; s_Templates.Remove(Norm(path)); }
		/// <summary>Host: any other asset (AudioClip, Texture, Material...) at path.</summary>
		public static void RegisterAsset(string path, Object asset) { s_Assets[Norm(path)] = asset; }

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Norm(path);
			Object asset;
			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject go = Prefab(key);
				if (go != null)
				{
					if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
					return go;
				}
			}
			if (s_Assets.TryGetValue(key, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(key);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(key) };
			}
			return null;
		}

		static GameObject Prefab(string key)
		{
			GameObject go;
			if (s_Templates.TryGetValue(key, out go) && go != null) return go;
			Func<GameObject> build;
			if (!s_Prefabs.TryGetValue(key, out build)) return null;
			go = PlayerLoop.BuildTemplate(build);
			if (go != null && string.IsNullOrEmpty(go.name)) go.name = Path.GetFileName(key);
			s_Templates[key] = go;
			return go;
		}

		static string FindFile(string key)
		{
			foreach (string ending in s_Endings)
			{
				string f = Path.Combine(rootPath, key + ending);
				if (File.Exists(f)) return f;
			}
			// Unity's paths are not case sensitive
			string dir = rootPath;
			string[] parts = key.Split('/');
			for (int i = 0; i < parts.Length && dir != null; i++)
			{
				if (!Directory.Exists(dir)) return null;
				string found = null;
				if (i < parts.Length - 1)
				{
					foreach (string d in Directory.GetDirectories(dir)) if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { found = d; break; }
				}
				else
				{
					foreach (string ending in s_Endings)
						foreach (string f in Directory.GetFiles(dir))
							if (string.Equals(Path.GetFileName(f), parts[i] + ending, StringComparison.OrdinalIgnoreCase)) return f;
				}
				dir = found;
			}
			return null;
		}

		/// <summary>
		/// Does nothing, unlike Unity, which frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Hands back an operation already done at full progress without freeing anything, unlike
		/// Unity, which unloads unreferenced assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.m_IsDone = true; op.m_Progress = 1f; return op; }

		internal static void ResetState()
		{
			s_Prefabs.Clear();
			s_Templates.Clear();
			s_Assets.Clear();
		}
	}

	/// <summary>PlayerPrefs kept in a file (PlayerPrefs.json) under Application.persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> s_Values;
		static string s_LoadedFrom;
		static readonly object s_Lock = new object();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Values
		{
			get
			{
				string file = FilePath;
				if (s_Values == null || s_LoadedFrom != file)
				{
					s_LoadedFrom = file;
					s_Values = null;
					if (File.Exists(file))
					{
						try { s_Values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)); }
						catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
					}
					if (s_Values == null) s_Values = new Dictionary<string, string[]>();
				}
				return s_Values;
			}
		}

		static void Set(string key, string type, string value)
		{
			lock (s_Lock)
			{
				Values[key] = new[] { type, value };
				Save();
			}
		}
		static string[] Get(string key)
		{
			lock (s_Lock)
			{
				string[] v;
				return Values.TryGetValue(key, out v) ? v : null;
			}
		}

		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string[] v = Get(key); return v != null && v[0] == "s" ? v[1] : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string[] v = Get(key);
			int r;
			return v != null && v[0] == "i" && int.TryParse(v[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string[] v = Get(key);
			float r;
			return v != null && v[0] == "f" && float.TryParse(v[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}
		public static void DeleteKey(string key) { lock (s_Lock) { if (Values.Remove(key)) Save(); } }
		public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Save(); } }
		public static void Save()
		{
			lock (s_Lock)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
			}
		}

		internal static void ResetCache() { lock (s_Lock) { s_Values = null; s_LoadedFrom = null; } }
	}
}
