// The player's side of the game: starts the first scene, runs the frame loop and delivers commands as taps would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public class Settings
	{
		public string Host = "127.0.0.1";
		public int HttpPort = 8080;
		public int TcpPort = 10080;
		public string FirstScene = Scenes.Names[0];
		/// <summary>Real milliseconds slept after each frame, so that server replies come in within a few frames.</summary>
		public int FrameSleep = 1;
		/// <summary>The platform the scripts see from the first scene on (the game is an Android game).</summary>
		public RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;

		// --http N --tcp N --host A --scene Name --sleep ms --platform Android (the console start paces frames at 5 ms)
		public static Settings FromArgs(string[] args)
		{
			var s = new Settings { FrameSleep = 5 };
			for (int i = 0; i + 1 < args.Length; i += 2)
				switch (args[i])
				{
					case "--http": s.HttpPort = int.Parse(args[i + 1]); break;
					case "--tcp": s.TcpPort = int.Parse(args[i + 1]); break;
					case "--host": s.Host = args[i + 1]; break;
					case "--scene": s.FirstScene = args[i + 1]; break;
					case "--sleep": s.FrameSleep = int.Parse(args[i + 1]); break;
					case "--platform": s.Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]); break;
				}
			return s;
		}
	}

	public class Game
	{
		public Builder Builder;
		int frameSleep;

		public void Start(Settings settings)
		{
			PlayerLoop.Reset();
			frameSleep = settings.FrameSleep;
			Builder = new Builder(settings);
			Builder.RegisterPrefabs();
			foreach (var name in Scenes.Names)
			{
				var table = (string[])typeof(Scenes).GetField(name).GetValue(null);
				PlayerLoop.RegisterScene(name, () => Builder.BuildScene(table));
			}
			Application.platform = settings.Platform;
			PlayerLoop.LoadScene(settings.FirstScene);
			Step();
		}

		public string Scene { get { return Application.loadedLevelName; } }

		// Frames of 1/30 s on the engine clock, a little real time apart (Settings.FrameSleep), so that the server's
		// replies (which arrive on other threads) come in within a few frames, as on a device.
		public void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) { PlayerLoop.Step(); System.Threading.Thread.Sleep(frameSleep); }
		}

		// One frame with the player's input inside it, where a device's touch is handled (before the frame's destroys).
		void Frame(Action input)
		{
			PlayerLoop.Step(input);
			System.Threading.Thread.Sleep(frameSleep);
		}

		public void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end) Step();
		}

		// Runs until done() or seconds of engine clock have passed; as what it waits for may be a server reply, it gives up
		// no sooner than a quarter of that in real time (the first requests of a process are slow).
		public bool RunUntil(Func<bool> done, float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			var real = System.Diagnostics.Stopwatch.StartNew();
			while (!done())
			{
				if (Time.realtimeSinceStartup >= end && real.Elapsed.TotalSeconds >= seconds / 4) return false;
				Step();
			}
			return true;
		}

		// As the player's process ending: everything is destroyed (OnDestroy closes the socket), the socket thread stops.
		public void Stop()
		{
			var mm = Builder.FindType("MessageManger");
			var live = mm == null ? new Object[0] : Object.FindObjectsOfType(mm);
			PlayerLoop.Reset();
			foreach (var m in live) mm.GetField("threadRun").SetValue(m, false);
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			var stack = new Stack<Transform>(PlayerLoop.GetRootObjects().Select(g => g.transform));
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				yield return t.gameObject;
				foreach (Transform c in t) stack.Push(c);
			}
		}

		// One command line, as in Program: returns what it prints.
		public string Command(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return "";
			int sp = line.IndexOf(' ');
			string verb = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			try
			{
				switch (verb)
				{
					case "call": return Call(rest);
					case "tap": return Tap(rest);
					case "input": return Input(rest);
					case "drag": return Drag(rest);
					case "pinch": return Pinch(float.Parse(rest, CultureInfo.InvariantCulture));
					case "wait": Run(float.Parse(rest, CultureInfo.InvariantCulture)); return "";
					case "show": return Show();
					case "quit": return "";
					default: return "unknown command: " + verb + " (call, tap, input, drag, pinch, wait, show, quit)";
				}
			}
			catch (TargetInvocationException e) { return "error: " + e.InnerException; }
			catch (Exception e) { return "error: " + e.Message; }
		}

		// call <GameObjectPath or ComponentType>.<Method> [args]: a public method of a live component, as a button's onClick,
		// or a public static method of a class (what a plug-in's own screen calls).
		string Call(string rest)
		{
			var parts = Head(rest);
			var target = parts[0];
			var args = parts[1].Length > 0 ? parts[1].Split(' ') : new string[0];
			int dot = target.LastIndexOf('.');
			string what = target.Substring(0, dot), method = target.Substring(dot + 1);
			var type = Builder.FindType(what);
			foreach (var c in Components(what).Cast<object>().Concat(type != null ? new object[] { null } : new object[0]))
			{
				var m = (c == null ? type : c.GetType()).GetMethods(BindingFlags.Public | BindingFlags.Static | (c == null ? 0 : BindingFlags.Instance))
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= args.Length);
				if (m == null) continue;
				var ps = m.GetParameters();
				var values = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
				Frame(() => m.Invoke(m.IsStatic ? null : c, values));
				return "";
			}
			return "no live component or class " + what + " with a public method " + method;
		}

		// The first word of a command's arguments and the rest; a path with spaces is quoted: "UI Root (2D)/Game".InitBar
		static string[] Head(string rest)
		{
			string tail = rest, head = "";
			if (rest.StartsWith("\""))
			{
				int q = rest.IndexOf('"', 1);
				head = rest.Substring(1, q - 1);
				tail = rest.Substring(q + 1);
			}
			int sp = tail.IndexOf(' ');
			return sp < 0 ? new[] { head + tail, "" } : new[] { head + tail.Substring(0, sp), tail.Substring(sp + 1) };
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string) || t == typeof(object)) return s;
			if (t == typeof(GameObject)) return GameObject.Find(s);
			if (t.IsEnum) return Enum.Parse(t, s);
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		// Live components named by a GameObject path (all its components) or a component type (every live instance).
		static IEnumerable<Component> Components(string what)
		{
			var t = Builder.FindType(what);
			if (t != null && typeof(Component).IsAssignableFrom(t))
				return AllObjects().Where(g => g != null).SelectMany(g => g.GetComponents(t)).OrderByDescending(c => c.gameObject.activeInHierarchy);
			var go = Find(what);
			return go == null ? Enumerable.Empty<Component>() : go.GetComponents<Component>();
		}

		// An object by its path or the path's ending; "Name[n]" is the n-th (from 0) of the same-named siblings. Active objects
		// come first.
		static GameObject Find(string path)
		{
			return AllObjects().Where(g => g != null && Matches(g.transform, path)).OrderByDescending(g => g.activeInHierarchy).FirstOrDefault();
		}

		// Whether the path ends with t's name (or "name[n]", t being the n-th of its same-named siblings), after its parent's.
		static bool Matches(Transform t, string path)
		{
			if (t == null) return false;
			var names = new List<string> { t.name };
			if (path.EndsWith("]") && t.parent != null && path.Contains(t.name + "["))
				names.Add(t.name + "[" + t.parent.Cast<Transform>().Where(c => c.name == t.name).ToList().IndexOf(t) + "]");
			return names.Any(own => path == own || own.EndsWith("/" + path) || path.EndsWith("/" + own) && Matches(t.parent, path.Substring(0, path.Length - own.Length - 1)));
		}

		// tap <path>: what a touch on the object's collider does: NGUI's press and release, then OnClick.
		string Tap(string path)
		{
			var go = Find(path.Trim('"'));
			if (go == null) return "no object " + path;
			Frame(() => UICamera.Tap(go));
			return "";
		}

		const int FingerSteps = 5;

		// drag <from> <to> [dx dy]: a finger pressed on one object, moved (by dx dy pixels, else from the one to the other on the
		// screen) in steps over the other and lifted there, as NGUI delivers it (press, drag, release; Input's mouse follows the
		// finger) and as FingerGestures' drag recognizers see it.
		string Drag(string rest)
		{
			var parts = Head(rest);
			var tail = Head(parts[1]);
			GameObject from = Find(parts[0]), to = Find(tail[0]);
			if (from == null || to == null) return "no object " + (from == null ? parts[0] : tail[0]);
			var by = tail[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			Vector2 start = ScreenPoint(from), step = (by.Length == 2 ? new Vector2(by[0], by[1]) : ScreenPoint(to) - start) / FingerSteps;
			var drags = Object.FindObjectsOfType<DragRecognizer>();
			Frame(() =>
			{
				UnityEngine.Input.mousePosition = start;
				UnityEngine.Input.SetMouseButton(0, true);
				var touch = UICamera.Press(from);
				touch.pos = touch.lastPos = start;
			});
			for (int i = 1; i <= FingerSteps; i++)
				Frame(() =>
				{
					UnityEngine.Input.mousePosition = start + step * i;
					UICamera.Move(step, i == FingerSteps ? to : null);
					foreach (var d in drags)
					{
						if (i == 1) d.Fire(ContinuousGesturePhase.Started, start + step * i, Vector2.zero, from);
						d.Fire(ContinuousGesturePhase.Updated, start + step * i, step, from);
					}
				});
			Frame(() =>
			{
				UnityEngine.Input.SetMouseButton(0, false);
				foreach (var d in drags) d.Fire(ContinuousGesturePhase.Ended, start + step * FingerSteps, Vector2.zero, from);
				UICamera.ReleaseOver(to);
			});
			return "";
		}

		// pinch <pixels>: two fingers at the middle of the screen move apart by that much (together when negative), in steps.
		string Pinch(float pixels)
		{
			var centre = new Vector2(Screen.width / 2, Screen.height / 2);
			var pinches = Object.FindObjectsOfType<PinchRecognizer>();
			Frame(() => { foreach (var p in pinches) p.Fire(ContinuousGesturePhase.Started, centre, 0f); });
			for (int i = 0; i < FingerSteps; i++)
				Frame(() => { foreach (var p in pinches) p.Fire(ContinuousGesturePhase.Updated, centre, pixels / FingerSteps); });
			Frame(() => { foreach (var p in pinches) p.Fire(ContinuousGesturePhase.Ended, centre, 0f); });
			return "";
		}

		// Where the object shows on the screen: through the camera of its own root (the 2D UI's or the map's).
		static Vector2 ScreenPoint(GameObject go)
		{
			var cam = go.transform.root.GetComponentInChildren<Camera>() ?? Camera.main;
			return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(go.transform.position);
		}

		// input <path or Component.field> <text>: types into a UIInput.
		string Input(string rest)
		{
			var parts = Head(rest);
			string where = parts[0], text = parts[1];
			var inputType = Builder.FindType("UIInput");
			object input = null;
			var go = Find(where);
			if (go != null) input = go.GetComponentInChildren(inputType);
			int dot = where.LastIndexOf('.');
			if (input == null && dot > 0)
				foreach (var c in Components(where.Substring(0, dot)))
				{
					var f = c.GetType().GetField(where.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					if (f != null) { input = f.GetValue(c); break; }
				}
			if (input is Component && !inputType.IsInstanceOfType(input))   // a label typed into through its UIInput
				input = ((Component)input).GetComponent(inputType);
			if (input == null) return "no input " + where;
			Frame(() => inputType.GetProperty("value").SetValue(input, text));
			return "";
		}

		// What the screen shows: the scene, open dialogs, toasts and every active label with text.
		public string Show()
		{
			var sb = new StringBuilder();
			sb.AppendLine("scene: " + Scene);
			var dialogType = Builder.FindType("MDialog");
			var labelType = Builder.FindType("UILabel");
			var live = AllObjects().Where(g => g != null && g.activeInHierarchy).ToList();
			if (dialogType != null)
				foreach (var d in live.SelectMany(g => g.GetComponents(dialogType)))
					sb.AppendLine("dialog " + PathOf(d.gameObject) + ": " + Text(dialogType.GetField("titleLabel").GetValue(d)) + " | " + Text(dialogType.GetField("desLabel").GetValue(d)));
			var hud = Builder.FindType("HUDText");
			if (hud != null)
				foreach (var h in live.SelectMany(g => g.GetComponents(hud)))
					foreach (var e in (System.Collections.IEnumerable)hud.GetField("entries").GetValue(h))
						sb.AppendLine("toast: " + e.GetType().GetField("text").GetValue(e));
			if (labelType != null)
				foreach (var l in live.SelectMany(g => g.GetComponents(labelType)))
				{
					var s = Text(l);
					if (!string.IsNullOrEmpty(s) && ((Behaviour)l).enabled) sb.AppendLine(PathOf(l.gameObject) + ": " + s);
				}
			return sb.ToString();
		}

		static string Text(object label)
		{
			if (label == null || (label is Object && (Object)label == null)) return "";
			return label.GetType().GetProperty("text").GetValue(label) as string ?? "";
		}

		public static string PathOf(GameObject go)
		{
			var s = go.name;
			for (var t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
			return s;
		}

		// The text DialogController shows for a dialog id: its Json/info contents, or the id itself, localized.
		public string DialogText(int id)
		{
			var data = Builder.FindType("LocalData").GetField("mIns").GetValue(null);
			object key = id.ToString();
			foreach (var m in (System.Collections.IEnumerable)data.GetType().GetField("dialogMessage").GetValue(data))
				if (System.Convert.ToInt32(m.GetType().GetField("id").GetValue(m)) == id) key = m.GetType().GetField("contents").GetValue(m);
			var loc = Builder.FindType("MLocalization");
			return (string)loc.GetMethod("Get").Invoke(loc.GetProperty("instance").GetValue(null), new[] { key });
		}
	}
}
