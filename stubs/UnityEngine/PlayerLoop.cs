// Stand-in for Unity's engine API: the player loop that runs the scripts (lifecycle messages, coroutines, invokes,
// SendMessage, destroy, level loading, Instantiate's cloning) and the host's API to drive it. Not Unity: plain code
// written from the game's callers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: scenes, the frame loop, and a reset between tests.</summary>
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static int s_TemplateDepth;
		static int s_BuildDepth;
		static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Animation> s_Animations = new List<Animation>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_TriggerPairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static Action s_Input;
		static string s_PendingLevel;
		static AsyncOperation s_PendingOp;
		static int s_PendingFrame;
		static float s_FixedTime;
		internal static string s_LoadedLevel = "";
		internal static int s_LoadedLevelIndex = -1;

		/// <summary>Exceptions thrown by scripts; they are logged and the frame goes on, as in Unity.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();
		/// <summary>When true, a script's exception is thrown on out of Step instead of only logged.</summary>
		public static bool rethrowExceptions;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public float due;
			public float repeat;
			public bool cancelled;
		}

		// ---------------------------------------------------------------- host API

		/// <summary>Registers a scene: build creates its GameObjects (Awake/OnEnable run once the build is done).</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>Loads a registered scene now: destroys every root object not kept by DontDestroyOnLoad, then builds it.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (name == null || !s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in RootObjects().ToArray())
				if (!root.m_DontDestroy) DestroyNow(root);
			s_LoadedLevel = name;
			s_LoadedLevelIndex = s_SceneOrder.IndexOf(name);
			Build(build);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				object r;
				if (mb.m_Live && !mb.m_Destroyed) TryCall(mb, "OnLevelWasLoaded", s_LoadedLevelIndex, true, out r);
			}
		}

		/// <summary>Runs build with Awake/OnEnable of the objects it creates deferred until it returns (as a scene load does).</summary>
		public static void Build(Action build)
		{
			s_BuildDepth++;
			try { build(); }
			finally { EndBuild(); }
		}

		/// <summary>Builds a prefab template: objects created inside are kept out of the scene (never updated, not found by Find).</summary>
		public static GameObject BuildTemplate(Func<GameObject> build)
		{
			s_TemplateDepth++;
			GameObject go;
			try { go = build(); }
			finally { s_TemplateDepth--; }
			if (go != null) foreach (Transform t in go.transform.Subtree()) t.m_GameObject.m_Template = true;
			return go;
		}

		/// <summary>The scene's root objects (active or not, kept by DontDestroyOnLoad or not); templates excluded.</summary>
		public static GameObject[] GetRootObjects() { return RootObjects().ToArray(); }

		/// <summary>Queues an action (from any thread) to run on the main thread at the start of the next frame.</summary>
		public static void Post(Action action) { if (action != null) s_Posted.Enqueue(action); }

		/// <summary>
		/// Runs one frame with the player's input delivered after the Updates, as UICamera's Update delivers touches: what
		/// the input destroys goes at this frame's end, before the next frame's coroutines. What it throws is thrown on
		/// after the frame.
		/// </summary>
		public static void Step(Action input, float deltaTime = 1f / 30f)
		{
			s_Input = input;
			Step(deltaTime);
		}

		/// <summary>Runs one frame.</summary>
		public static void Step(float deltaTime = 1f / 30f)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			Action posted;
			int n = s_Posted.Count;
			while (n-- > 0 && s_Posted.TryDequeue(out posted))
			{
				try { posted(); } catch (Exception e) { Report(e); }
			}

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Live || mb.m_Started || mb.m_Destroyed) continue;
				mb.m_Started = true;
				object r = CallMessage(mb, "Start");
				if (r is IEnumerator && !mb.m_Destroyed) StartCoroutine(mb, (IEnumerator)r, null);
			}

			s_FixedTime += Time.deltaTime;
			int fixedSteps = 0;
			// At most ten fixed steps run in one frame, and any time left over stays in
			// s_FixedTime for later frames. Unity instead bounds a frame's fixed steps through
			// Time.maximumDeltaTime.
			while (s_FixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps++ < 10)
			{
				s_FixedTime -= Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
					if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) CallMessage(mb, "FixedUpdate", true);
				RunTriggers();
			}

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
				if (!mb.m_UpdateLooked) LookUpdate(mb);
				if (mb.m_Update != null) Guard(mb.m_Update);
			}

			ExceptionDispatchInfo thrown = null;
			Action input = s_Input;
			s_Input = null;
			if (input != null)
			{
				try { input(); } catch (Exception e) { thrown = ExceptionDispatchInfo.Capture(e); }
			}

			RunInvokes();
			RunCoroutines(false);

			foreach (Animation a in s_Animations.ToArray())
				if (!a.m_Destroyed && a.m_Enabled && a.m_GameObject.Live) a.Tick(Time.deltaTime);

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Live || !mb.m_Started || mb.m_Destroyed) continue;
				if (!mb.m_UpdateLooked) LookUpdate(mb);
				if (mb.m_LateUpdate != null) Guard(mb.m_LateUpdate);
			}

			RunCoroutines(true);
			RunDestroys();
			RunLevelLoad();
			Sweep();
			if (thrown != null) thrown.Throw();
		}

		/// <summary>Steps frames until the given clock time (unscaled) has passed.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			float end = Time.realtimeSinceStartup + seconds - deltaTime * 0.001f;
			while (Time.realtimeSinceStartup < end) Step(deltaTime);
		}

		/// <summary>Steps frames until cond() is true (checked before and after each frame) or maxSeconds of clock passed.</summary>
		public static bool RunUntil(Func<bool> cond, float maxSeconds, float deltaTime = 1f / 30f)
		{
			if (cond()) return true;
			float end = Time.realtimeSinceStartup + maxSeconds - deltaTime * 0.001f;
			while (Time.realtimeSinceStartup < end)
			{
				Step(deltaTime);
				if (cond()) return true;
			}
			return false;
		}

		/// <summary>Destroys every object (OnDestroy runs), forgets scenes, prefabs and queued work, and resets the clock.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Animations.Clear();
			s_Pending.Clear();
			s_Scenes.Clear();
			s_SceneOrder.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_TriggerPairs.Clear();
			Action dropped;
			while (s_Posted.TryDequeue(out dropped)) { }
			s_PendingLevel = null;
			s_PendingOp = null;
			s_FixedTime = 0f;
			s_BuildDepth = 0;
			s_TemplateDepth = 0;
			s_LoadedLevel = "";
			s_LoadedLevelIndex = -1;
			exceptions.Clear();
			Time.ResetClock();
			Input.ResetState();
			Application.ResetState();
			Resources.ResetState();
			PlayerPrefs.ResetCache();
			Random.seed = 12345;
		}

		// ---------------------------------------------------------------- objects

		internal static IEnumerable<GameObject> RootObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++)
			{
				GameObject go = s_Objects[i];
				if (!go.m_Destroyed && !go.m_Template && go.m_Transform.m_Parent == null) yield return go;
			}
		}

		// active scene objects, each root followed by its active descendants
		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> l = new List<GameObject>();
			for (int i = 0; i < s_Objects.Count; i++)
			{
				GameObject go = s_Objects[i];
				if (!go.m_Destroyed && !go.m_Template && go.m_ActiveSelf && go.m_Transform.m_Parent == null) AddLive(go, l);
			}
			return l;
		}

		static void AddLive(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.m_Transform.m_Children)
				if (c.m_GameObject.m_ActiveSelf && !c.m_GameObject.m_Destroyed) AddLive(c.m_GameObject, into);
		}

		static List<T> ToList<T>(IEnumerable<T> e) { return new List<T>(e); }
		internal static T[] ToArray<T>(this IEnumerable<T> e) { return ToList(e).ToArray(); }

		static readonly Dictionary<string, Type> s_TypeByName = new Dictionary<string, Type>();
		internal static Type FindComponentType(string name)
		{
			Type found;
			if (s_TypeByName.TryGetValue(name, out found)) return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
					{
						found = t;
						break;
					}
				}
				if (found != null) break;
			}
			if (found != null) s_TypeByName[name] = found;
			return found;
		}

		internal static void Added(Component c)
		{
			if (c is Animation) s_Animations.Add((Animation)c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			s_Behaviours.Add(mb);
			Refresh(mb);
		}

		static void EndBuild()
		{
			s_BuildDepth--;
			if (s_BuildDepth > 0) return;
			while (s_Pending.Count > 0)
			{
				MonoBehaviour[] list = s_Pending.ToArray();
				s_Pending.Clear();
				foreach (MonoBehaviour mb in list) Refresh(mb);
			}
		}

		/// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's active state.</summary>
		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject == null) return;
			GameObject go = mb.m_GameObject;
			bool live = go.Live;
			if (live && !mb.m_Awoken)
			{
				if (s_BuildDepth > 0)
				{
					if (!s_Pending.Contains(mb)) s_Pending.Add(mb);
					return;
				}
				mb.m_Awoken = true;
				CallMessage(mb, "Awake");
				if (mb.m_Destroyed) return;
				live = go.Live;
			}
			bool want = live && mb.m_Enabled && mb.m_Awoken;
			if (want && !mb.m_Live)
			{
				mb.m_Live = true;
				CallMessage(mb, "OnEnable");
			}
			else if (!want && mb.m_Live)
			{
				mb.m_Live = false;
				CallMessage(mb, "OnDisable");
			}
			if (!go.Live) StopCoroutines(mb, c => true);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (Transform t in go.m_Transform.Subtree())
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
					if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] ms;
			if (byName.TryGetValue(name, out ms)) return ms;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
			return byName[name] = l.ToArray();
		}

		static MethodInfo Pick(Type type, string name, object value, bool hasValue)
		{
			MethodInfo none = null, one = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (none == null) none = m; }
				else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType || !hasValue : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
			}
			if (hasValue && value != null) return one ?? none;
			return none ?? one;
		}

		/// <summary>Calls a method by name (public or not, parameterless or taking value); false when there is none.</summary>
		internal static bool TryCall(MonoBehaviour mb, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo m = Pick(mb.GetType(), name, value, hasValue);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { result = m.Invoke(mb, args); }
			catch (Exception e) { Report(e); }
			return true;
		}

		static object CallMessage(MonoBehaviour mb, string name, bool quiet = false)
		{
			object r;
			TryCall(mb, name, null, false, out r);
			return r;
		}

		static void LookUpdate(MonoBehaviour mb)
		{
			mb.m_UpdateLooked = true;
			mb.m_Update = MakeAction(mb, "Update");
			mb.m_LateUpdate = MakeAction(mb, "LateUpdate");
		}

		static Action MakeAction(MonoBehaviour mb, string name)
		{
			MethodInfo m = Pick(mb.GetType(), name, null, false);
			if (m == null || m.GetParameters().Length != 0) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			return () => m.Invoke(mb, null);
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Debug.LogException(e);
			if (rethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
		}

		/// <summary>SendMessage to one object: every script on it (active objects only); true when one had the method.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.Live) return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				object r;
				any |= TryCall(mb, name, value, value != null, out r);
			}
			return any;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.m_GameObject == null || !mb.m_GameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = mb;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)mb && !c.m_Done && which(c)) c.m_Done = true;
		}

		static bool OwnerOk(Coroutine c)
		{
			return c.m_Owner != null && !c.m_Owner.m_Destroyed && c.m_Owner.m_GameObject != null && c.m_Owner.m_GameObject.Live;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (!OwnerOk(c)) { c.m_Done = true; break; }
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { c.m_Done = true; Report(e); break; }
				if (c.m_Done) break;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) c.m_Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
				c.m_Wait = y;
				c.m_YieldFrame = Time.frameCount;
				if (y is WaitForSeconds) c.m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
				break;
			}
		}

		static bool Ready(Coroutine c)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return true;
			if (Time.frameCount <= c.m_YieldFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!OwnerOk(c)) { c.m_Done = true; continue; }
				if (endOfFrame != (c.m_Wait is WaitForEndOfFrame)) continue;
				if (Ready(c)) Advance(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---------------------------------------------------------------- invokes

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = mb;
			e.name = name;
			e.due = Time.time + time;
			e.repeat = repeat;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			foreach (InvokeEntry e in s_Invokes) if (e.owner == (object)mb && (name == null || e.name == name)) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			foreach (InvokeEntry e in s_Invokes) if (!e.cancelled && e.owner == (object)mb && (name == null || e.name == name)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (Time.time < e.due) continue;
				if (e.repeat >= 0f) e.due += e.repeat > 0f ? e.repeat : 0f;
				else e.cancelled = true;
				object r;
				if (!TryCall(e.owner, e.name, null, false, out r))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		// ---------------------------------------------------------------- triggers

		static void RunTriggers()
		{
			List<Collider> all = new List<Collider>();
			HashSet<GameObject> withBody = new HashSet<GameObject>();
			foreach (GameObject go in LiveObjects())
				foreach (Component c in go.m_Components)
				{
					if (c is Collider && ((Collider)c).m_Enabled && !c.m_Destroyed) all.Add((Collider)c);
					else if (c is Rigidbody && !c.m_Destroyed) withBody.Add(go);
				}
			if (withBody.Count == 0 && s_TriggerPairs.Count == 0) return;
			// a pair gets messages only when one of the two has a Rigidbody (on it or a parent), as in Unity
			List<int> bodies = new List<int>();
			bool[] body = new bool[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				for (Transform t = all[i].m_GameObject.m_Transform; t != null && !body[i]; t = t.m_Parent) body[i] = withBody.Contains(t.m_GameObject);
				if (body[i]) bodies.Add(i);
			}
			Bounds[] box = new Bounds[all.Count];   // each shape's box once per step: pairs whose boxes miss are skipped
			for (int i = 0; i < all.Count; i++) box[i] = all[i].bounds;
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
			{
				Collider a = all[i];
				if (!a.isTrigger) continue;
				int count = body[i] ? all.Count : bodies.Count;
				for (int k = 0; k < count; k++)
				{
					int j = body[i] ? k : bodies[k];
					Collider b = all[j];
					if (i == j || a.m_GameObject == b.m_GameObject || (b.isTrigger && j < i)) continue;
					// Pairs are tested whatever their layers are. Unity also skips pairs whose
					// layers are set to ignore each other in the physics layer collision matrix.
					if (!box[i].Intersects(box[j]) || !a.Overlaps(b)) continue;
					long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
					now.Add(key);
					string msg = s_TriggerPairs.ContainsKey(key) ? "OnTriggerStay" : "OnTriggerEnter";
					s_TriggerPairs[key] = new KeyValuePair<Collider, Collider>(a, b);
					Send(a.m_GameObject, msg, b);
					Send(b.m_GameObject, msg, a);
				}
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> kv in new List<KeyValuePair<long, KeyValuePair<Collider, Collider>>>(s_TriggerPairs))
			{
				if (now.Contains(kv.Key)) continue;
				s_TriggerPairs.Remove(kv.Key);
				Collider a = kv.Value.Key, b = kv.Value.Value;
				if (a != null && b != null)
				{
					Send(a.m_GameObject, "OnTriggerExit", b);
					Send(b.m_GameObject, "OnTriggerExit", a);
				}
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void QueueDestroy(Object obj, float t)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroys()
		{
			if (s_Destroys.Count == 0) return;
			List<Object> due = new List<Object>();
			s_Destroys.RemoveAll(kv =>
			{
				if (kv.Value > Time.time) return false;
				due.Add(kv.Key);
				return true;
			});
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject) DestroyGameObject((GameObject)obj);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component) DestroyComponent((Component)obj);
			else obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> tree = go.m_Transform.Subtree();
			foreach (Transform t in tree)
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Live && !mb.m_Destroyed) { mb.m_Live = false; CallMessage(mb, "OnDisable"); }
				}
			foreach (Transform t in tree)
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
				}
			go.m_Transform.DetachRaw();
			foreach (Transform t in tree)
			{
				foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
				t.m_GameObject.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Live) { mb.m_Live = false; CallMessage(mb, "OnDisable"); }
				if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
			}
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		static void Sweep()
		{
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(o => o.m_Destroyed);
			s_Animations.RemoveAll(o => o.m_Destroyed);
		}

		// ---------------------------------------------------------------- level loading

		internal static void RequestLoad(string name, AsyncOperation op)
		{
			if (name == null || !s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_PendingLevel = name;
			s_PendingOp = op;
			s_PendingFrame = Time.frameCount;
		}

		internal static string SceneName(int index) { return index >= 0 && index < s_SceneOrder.Count ? s_SceneOrder[index] : null; }
		internal static bool IsLoading { get { return s_PendingLevel != null; } }

		static void RunLevelLoad()
		{
			if (s_PendingLevel == null) return;
			AsyncOperation op = s_PendingOp;
			if (op != null)
			{
				if (Time.frameCount <= s_PendingFrame) return;
				op.m_Progress = 0.9f;
				if (!op.allowSceneActivation) return;
			}
			string name = s_PendingLevel;
			s_PendingLevel = null;
			s_PendingOp = null;
			LoadScene(name);
			if (op != null)
			{
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
		}

		// ---------------------------------------------------------------- Instantiate

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component) src = ((Component)original).m_GameObject;
			if (src == null)
			{
				Object copy = original is Material ? new Material((Material)original) : original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root;
			s_BuildDepth++;
			try
			{
				root = CopyTree(src, null, map, pairs);
				root.name = src.name + "(Clone)";
				Transform rt = root.m_Transform;
				rt.localPosition = place ? position : src.m_Transform.position;
				rt.localRotation = place ? rotation : src.m_Transform.rotation;
				rt.localScale = src.m_Transform.localScale;
				foreach (KeyValuePair<Component, Component> p in pairs)
				{
					CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
					if (p.Key is Behaviour) ((Behaviour)p.Value).m_Enabled = ((Behaviour)p.Key).m_Enabled;
					p.Value.CopyFrom(p.Key, map);
				}
				foreach (KeyValuePair<Component, Component> p in pairs) Added(p.Value);
			}
			finally { EndBuild(); }
			return original is Component ? map[original] : root;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			map[src.m_Transform] = g.m_Transform;
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			g.isStatic = src.isStatic;
			g.hideFlags = src.hideFlags;
			g.m_Transform.CopyLocal(src.m_Transform);
			if (parent != null)
			{
				g.m_Transform.m_Parent = parent;
				parent.m_Children.Add(g.m_Transform);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = g.AddComponentRaw(c.GetType());
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in src.m_Transform.m_Children) CopyTree(child.m_GameObject, g.m_Transform, map, pairs);
			return g;
		}

		static bool Stop(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		// copies the fields Unity serializes (public or [SerializeField], not [NonSerialized]); Object references into
		// the cloned hierarchy point at the clone's counterparts
		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; !Stop(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					object v;
					if (CloneValue(f.GetValue(src), map, depth, out v)) f.SetValue(dst, v);
				}
			}
		}

		static bool CloneValue(object value, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			if (value == null) return true;
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsValueType || value is string) return true;
			if (value is Delegate || value is IDictionary) return false;
			if (vt.IsArray)
			{
				Array a = (Array)value;
				// Here the clone's field refers to the same multidimensional array object as the
				// original's. Unity does not serialize multidimensional arrays, so in Unity the
				// clone does not receive the original's array.
				if (a.Rank != 1) return true;
				Array na = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (CloneValue(a.GetValue(i), map, depth + 1, out e)) na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)value;
				IList nl = (IList)Activator.CreateInstance(vt);
				foreach (object item in l)
				{
					object e;
					nl.Add(CloneValue(item, map, depth + 1, out e) ? e : null);
				}
				result = nl;
				return true;
			}
			if (depth < 7 && vt.IsDefined(typeof(SerializableAttribute), false) && !(vt.Namespace ?? "").StartsWith("System", StringComparison.Ordinal))
			{
				object copy;
				try { copy = Activator.CreateInstance(vt, true); }
				catch (Exception) { copy = RuntimeHelpers.GetUninitializedObject(vt); }
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
						object v;
						if (CloneValue(f.GetValue(value), map, depth + 1, out v)) f.SetValue(copy, v);
					}
				result = copy;
			}
			return true;
		}
	}
}
