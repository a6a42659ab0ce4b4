// Builds the scenes and prefabs of Scenes.cs on the engine stand-in, filling null Inspector references with blanks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Turns the Scenes tables into live objects. Prefab lines are registered with Resources as
	/// factories, and scene tables become hierarchies. Every serialized reference field left null
	/// is then filled with a blank object, so the scripts find something to use. Missing collects
	/// each type, field or key that could not be resolved.
	/// </summary>
	public class Builder
	{
		readonly Settings settings;
		/// <summary>
		/// Each unresolved component name, Comp.field key or type name, recorded once and kept
		/// sorted for printing.
		/// </summary>
		public readonly SortedSet<string> Missing = new SortedSet<string>();
		/// <summary>
		/// For component types that have a static mIns field, this holds the first instance seen.
		/// Inside scenes, Blank hands that instance out instead of making a new one.
		/// </summary>
		readonly Dictionary<Type, Component> singletons = new Dictionary<Type, Component>();
		readonly Dictionary<string, string[]> extras;
		readonly HashSet<string> startInactive, prefabFields;
		readonly Dictionary<string, string> trees;
		readonly Dictionary<string, string> fieldBlanks, childNames;
		/// <summary>
		/// Bounds how deep blanks are filled. Fill(c, 0) makes blanks at depth 0, 1 and 2. A
		/// game-assembly component blank requested at depth 3 is left null. So in a chain A→B→C→D,
		/// D's field stays empty.
		/// </summary>
		const int MaxDepth = 3;

		public Builder(Settings settings)
		{
			this.settings = settings;
			// A line "Type : A, B" becomes Type → [A, B], the components Make adds to every blank
			// of Type. FieldBlanks and ChildNames split at the first '=' only, so "Comp.field=x=y"
			// keeps "x=y" as the value.
			extras = Scenes.PlaceholderExtras.Select(Split).ToDictionary(p => p[0], p => List(p[1]));
			startInactive = new HashSet<string>(Scenes.StartInactive);
			prefabFields = new HashSet<string>(Scenes.PrefabFields);
			trees = Scenes.Trees.Select(Split).ToDictionary(p => p[0], p => p[1]);
			fieldBlanks = Scenes.FieldBlanks.ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
			childNames = Scenes.ChildNames.ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
		}

		/// <summary>
		/// Split cuts only on " : " with spaces around it and trims each part. List cuts on ',' or
		/// ';' and drops empty entries, so "A, B;;C" gives [A, B, C].
		/// </summary>
		static string[] Split(string line) { return line.Split(new[] { " : " }, StringSplitOptions.None).Select(s => s.Trim()).ToArray(); }
		static string[] List(string s) { return s.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray(); }

		// Types by simple name, from the game's assembly (scripts and plug-in stand-ins) and the engine stand-in.
		static Dictionary<string, Type> types;
		/// <summary>
		/// The cache is static, built once on first use and shared by every Builder. The engine
		/// assembly is scanned first, and the first type with a given simple name wins, so an
		/// engine type shadows a game type of the same name. Nested types are skipped, and an
		/// unknown name gives null.
		/// </summary>
		public static Type FindType(string name)
		{
			if (types == null)
			{
				types = new Dictionary<string, Type>();
				foreach (var asm in new[] { typeof(GameObject).Assembly, Assembly.Load("Game") })
					foreach (var t in asm.GetTypes())
						if (!t.IsNested && !types.ContainsKey(t.Name)) types[t.Name] = t;
			}
			Type r;
			return types.TryGetValue(name, out r) ? r : null;
		}

		string Subst(string v)
		{
			return v.Replace("{host}", settings.Host).Replace("{http}", settings.HttpPort.ToString()).Replace("{tcp}", settings.TcpPort.ToString());
		}

		// ---- prefabs: templates the engine stand-in builds on first use ----
		public void RegisterPrefabs()
		{
			// Particals and Pool entries are plain lines that get a folder prefix. The Monster and
			// skill lines below are built from values found in the Json tables.
			foreach (var line in Scenes.Prefabs) Prefab(line);
			foreach (var n in Scenes.Particals) Prefab("Particals/" + n);
			foreach (var line in Scenes.Pool) Prefab("Pool/" + line);
			// Each distinct RoleRes of the role table becomes a Monster prefab with Animation and
			// Monster components, and with clips taken from the ModelClips table.
			foreach (var res in TableValues("Json/role", "RoleRes")) Prefab("Monster/" + res + " : Animation, Monster : clips=ModelClips");
			foreach (var e in TableValues("Json/skill", "CastEffect1", "CastEffect2", "CastEffect3", "CastEffect5", "HitEffect1",
				"HitEffect2", "HitEffect3", "HitEffect4", "HitEffect5", "ThrowingEffect", "BuffEffect").Concat(TableValues("Json/buff", "BuffEffect")))
				Prefab("Skill Particals/" + e);
		}

		/// <summary>
		/// A line reads "path : components : settings", and the last two parts are optional. The
		/// lambda runs only when the prefab is first built. Components come first, then the
		/// behavior tree, then settings (so Comp.field keys find both), then blanks.
		/// </summary>
		void Prefab(string line)
		{
			var p = Split(line);
			string path = p[0];
			Resources.RegisterPrefab(path, () =>
			{
				// The object takes the last path segment as its name, so "Pool/Arrow" becomes
				// "Arrow".
				var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				var added = AddComponents(go, p.Length > 1 ? List(p[1]) : new string[0]);
				string tree;
				if (trees.TryGetValue(path, out tree)) Tree(go, tree);
				// Passing null roots makes any blanks that values create into objects outside the
				// scene, with no singleton reuse.
				Apply(go, p.Length > 2 ? p[2] : "", added, null);
				foreach (var c in added) Fill(c, 0, false);
				return go;
			});
		}

		// An Animation's clips with their events (a table of Scenes, e.g. ModelClips), one second long.
		static void Clips(GameObject go, string table)
		{
			var anim = go.GetComponent<Animation>();
			// The table is a static string[] field of Scenes, found by name. A line "clip : fnA
			// 0.25, fnB 1" yields a clip with events at 0.25 s and 1 s. Invariant parsing keeps
			// "0.25" independent of the machine's culture.
			foreach (var p in ((string[])typeof(Scenes).GetField(table).GetValue(null)).Select(Split))
			{
				var clip = new AnimationClip { name = p[0], length = 1f };
				foreach (var e in List(p[1]).Select(x => x.Split(' ')))
					clip.AddEvent(new AnimationEvent { functionName = e[0], time = float.Parse(e[1], System.Globalization.CultureInfo.InvariantCulture) });
				anim.AddClip(clip, p[0]);
			}
		}

		// A Behavior's branches from Scenes.Trees; the game's code starts it (or the prefab line's startWhenEnabled=true).
		static void Tree(GameObject go, string tree)
		{
			// An existing Behavior is reused. Setting startWhenEnabled to false stops it from
			// starting on enable. Branches are split by '|' and tasks by ',' or ';', and each task
			// is created through its type's parameterless constructor.
			var b = go.GetComponent<BehaviorDesigner.Runtime.Behavior>() ?? go.AddComponent<BehaviorDesigner.Runtime.Behavior>();
			b.startWhenEnabled = false;
			foreach (var branch in tree.Split('|'))
				b.AddBranch(List(branch).Select(n => (BehaviorDesigner.Runtime.Tasks.Task)Activator.CreateInstance(FindType(n))).ToArray());
		}

		static GameObject PrefabNamed(string name) { return Resources.Load(name, typeof(GameObject)) as GameObject; }

		// Values of the named fields in a Resources/Json table (a list of objects), for the per-row prefabs.
		static IEnumerable<string> TableValues(string path, params string[] fields)
		{
			// Evaluation is lazy, and a missing asset or unparsable JSON yields nothing. The root
			// may be the array itself or an object whose first property holds it. Values "" and
			// "0" are skipped. A value repeated across rows or fields is returned once, and a
			// number comes back as its text, for example 12 gives "12".
			var asset = Resources.Load(path) as TextAsset;
			if (asset == null) yield break;
			System.Text.Json.JsonDocument doc;
			try { doc = System.Text.Json.JsonDocument.Parse(asset.text); } catch { yield break; }
			var seen = new HashSet<string>();
			var rows = doc.RootElement;
			if (rows.ValueKind == System.Text.Json.JsonValueKind.Object)
				foreach (var prop in rows.EnumerateObject()) { rows = prop.Value; break; }
			if (rows.ValueKind != System.Text.Json.JsonValueKind.Array) yield break;
			foreach (var row in rows.EnumerateArray())
				foreach (var f in fields)
				{
					System.Text.Json.JsonElement v;
					if (row.ValueKind == System.Text.Json.JsonValueKind.Object && row.TryGetProperty(f, out v))
					{
						var s = v.ToString();
						if (!string.IsNullOrEmpty(s) && s != "0" && seen.Add(s)) yield return s;
					}
				}
		}

		// ---- scenes: built inside the stand-in's scene load, which runs Awake/OnEnable (in table order) once all exist ----
		public void BuildScene(string[] table)
		{
			// This works in two passes. Every line first creates its objects and components, with
			// settings deferred, so a setting can name an object declared on a later line. Then
			// settings are applied, and last Fill runs; Fill only touches null fields, so given
			// settings take precedence.
			var roots = new List<GameObject>();
			var built = new List<Component>();
			// Singletons still alive from earlier scenes (the dontDestroy object) stay referable.
			foreach (var k in singletons.Keys.ToList()) if (singletons[k] == null) singletons.Remove(k);
			var pending = new List<KeyValuePair<GameObject, string>>();
			foreach (var line in table)
			{
				// "#tiles path" lays out TileColumns × TileRows children, rightward and downward.
				// For c=2, r=1 the tile is named "2|1" at (2·TileWidth, −TileHeight, 0). Without a
				// Map type, every tile stays bare and "Map" is recorded once.
				if (line.StartsWith("#tiles "))
				{
					var parent = Path(line.Substring(7), roots);
					var mapType = FindType("Map");
					for (int c = 0; c < Scenes.TileColumns; c++)
						for (int r = 0; r < Scenes.TileRows; r++)
						{
							var tile = new GameObject(c + "|" + r);
							tile.transform.parent = parent.transform;
							tile.transform.localPosition = new Vector3(c * Scenes.TileWidth, -r * Scenes.TileHeight, 0);
							if (mapType == null) { Missing.Add("Map"); continue; }
							tile.AddComponent<BoxCollider>();   // the tile's own collider (Map.boxCollider), which drags hit
							tile.tag = "WayPoint";   // ground: a drag that starts on it pans the map (MyTBPan.OnDrag)
							var m = tile.AddComponent(mapType);
							mapType.GetField("column").SetValue(m, c);
							mapType.GetField("row").SetValue(m, r);
							built.Add(m);
						}
					continue;
				}
				var p = Split(line);
				var comps = p.Length > 1 ? List(p[1]) : new string[0];
				GameObject go;
				// "Name : @Prefab" instantiates the prefab as a new root under the line's name.
				// Its MonoBehaviours may become singletons, but they are not added to built, so
				// Fill does not run on them again. Any settings column is ignored.
				if (comps.Length == 1 && comps[0].StartsWith("@"))
				{
					go = (GameObject)Object.Instantiate(PrefabNamed(comps[0].Substring(1)));
					go.name = p[0];
					roots.Add(go);
					foreach (var c in go.GetComponents<MonoBehaviour>()) Remember(c);
					continue;
				}
				// Path reuses objects that already exist, so several lines can add to one object
				// or its children.
				go = Path(p[0], roots);
				var added = AddComponents(go, comps, true);
				built.AddRange(added);
				if (p.Length > 2) pending.Add(new KeyValuePair<GameObject, string>(go, p[2]));
			}
			// Apply is given every component on the object, not just those this line added.
			foreach (var kv in pending) Apply(kv.Key, kv.Value, kv.Key.GetComponents<Component>().ToList(), roots);
			foreach (var c in built) Fill(c, 0, true);
		}

		/// <summary>
		/// Only the first segment is looked up, among this scene's roots; later ones use
		/// Transform.Find on direct children. Any missing segment is created, so "UI/Panel/Button"
		/// makes whichever of the three does not exist yet.
		/// </summary>
		GameObject Path(string path, List<GameObject> roots)
		{
			GameObject cur = null;
			foreach (var part in path.Split('/'))
			{
				GameObject next = null;
				if (cur == null) next = roots.FirstOrDefault(r => r.name == part);
				else { var t = cur.transform.Find(part); if (t != null) next = t.gameObject; }
				if (next == null)
				{
					next = new GameObject(part);
					if (cur == null) roots.Add(next);
					else next.transform.parent = cur.transform;
				}
				cur = next;
			}
			return cur;
		}

		/// <summary>
		/// An existing component of the type is reused, so nothing is added twice. Unknown,
		/// non-component and abstract names go to Missing, and the result keeps name order.
		/// </summary>
		List<Component> AddComponents(GameObject go, IEnumerable<string> names, bool inScene = false)
		{
			var list = new List<Component>();
			foreach (var n in names)
			{
				var t = FindType(n);
				if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Missing.Add(n); continue; }
				var c = go.GetComponent(t) ?? go.AddComponent(t);
				list.Add(c);
				if (inScene) Remember(c);
			}
			return list;
		}

		void Remember(Component c)
		{
			var t = c.GetType();
			// A type qualifies through a static mIns field of any visibility, and only the first
			// instance is kept.
			if (t.GetField("mIns", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static) != null && !singletons.ContainsKey(t))
				singletons[t] = c;
		}

		// Settings of one table line: tag, layer, active, position and Comp.field values.
		void Apply(GameObject go, string settingsText, List<Component> comps, List<GameObject> roots)
		{
			// Entries are separated by ';' and split at the first '='. Tag, layer, active, clips
			// and position are handled here. Any other key is "Comp.field[.sub]", where Comp must
			// equal a component's exact type name. A position such as "1,2.5,0" sets the local
			// position.
			foreach (var s in settingsText.Split(';').Select(x => x.Trim()).Where(x => x.Length > 0))
			{
				int eq = s.IndexOf('=');
				string key = s.Substring(0, eq), val = Subst(s.Substring(eq + 1));
				if (key == "tag") { go.tag = val; continue; }
				if (key == "layer") { go.layer = int.Parse(val); continue; }
				if (key == "active") { go.SetActive(bool.Parse(val)); continue; }
				if (key == "clips") { Clips(go, val); continue; }
				if (key == "position")
				{
					var v = val.Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
					continue;
				}
				int dot = key.IndexOf('.');
				var comp = comps.FirstOrDefault(c => c.GetType().Name == key.Substring(0, dot));
				if (comp == null) { Missing.Add(key); continue; }
				Set(comp, key.Substring(dot + 1).Split('.'), 0, val, roots, key);
			}
		}

		// A field by path ("a.b": field b of what field a holds; through an array, of each element).
		void Set(object target, string[] path, int i, string val, List<GameObject> roots, string key)
		{
			// For a list, the remaining path applies to each element. At the last segment, "a|b|c"
			// is spread across the elements when the part count matches the element count, so 3
			// elements and "1|2|3" give "1", "2", "3". With 2 parts for 3 elements, every element
			// gets "1|2".
			if (target is System.Collections.IList)   // "a|b|c": one value for each element, in order
			{
				var list = (System.Collections.IList)target;
				var parts = val.Split('|');
				for (int k = 0; k < list.Count; k++) Set(list[k], path, i, i + 1 == path.Length && parts.Length == list.Count ? parts[k] : val, roots, key);
				return;
			}
			// A field of any visibility is tried first, and a property only when no field exists.
			// A property is set only as the last segment. A null intermediate value ends in
			// Missing.
			var f = target == null ? null : target.GetType().GetField(path[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			var pr = f != null || target == null ? null : target.GetType().GetProperty(path[i]);   // a property (Collider.isTrigger)
			if (pr != null && i + 1 == path.Length) { pr.SetValue(target, Value(pr.PropertyType, val, (Component)target, pr.Name, roots)); return; }
			if (f == null) { Missing.Add(key); return; }
			if (i + 1 < path.Length) Set(f.GetValue(target), path, i + 1, val, roots, key);
			else f.SetValue(target, Value(f.FieldType, val, (Component)target, f.Name, roots));
		}

		object Value(Type t, string val, Component owner, string field, List<GameObject> roots)
		{
			if (val.StartsWith("@"))
			{
				var pf = PrefabNamed(val.Substring(1));
				return t == typeof(GameObject) ? (object)pf : pf.GetComponent(t);
			}
			// Text after '+' names extra components for blanks. "[2]+BoxCollider" gives two
			// blanks, named field0 and field1, each carrying a BoxCollider.
			int plus = val.IndexOf('+');
			var more = plus < 0 ? null : List(val.Substring(plus + 1));
			// An array or List<T>: "[n]" blanks, or a comma-separated list of paths.
			var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (elem != null && plus != 0)
			{
				var items = new List<object>();
				if (val.StartsWith("["))
					for (int i = 0, n = int.Parse(val.Substring(1, val.IndexOf(']') - 1)); i < n; i++) items.Add(Blank(elem, owner, field + i, 0, roots != null, more));
				else foreach (var v in val.Split(',')) items.Add(Value(elem, v.Trim(), owner, field, roots));
				var coll = t.IsArray ? (System.Collections.IList)Array.CreateInstance(elem, items.Count) : (System.Collections.IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) { if (t.IsArray) coll[i] = items[i]; else coll.Add(items[i]); }
				return coll;
			}
			if (plus == 0) return Blank(t, owner, field, 0, roots != null, more);
			if ((t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && val.StartsWith("./"))
			{
				// a path under the owner's object ("./IconParent/Icon"), made where missing: a child the code Finds; "./" is the object itself
				var at = owner.transform;
				// RemoveEmptyEntries makes "./" alone resolve to the owner's own object, and any
				// missing children are created.
				foreach (var part in val.Substring(2).Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					var next = at.Find(part);
					if (next == null) { next = new GameObject(part).transform; next.parent = at; }
					at = next;
				}
				if (more != null) AddComponents(at.gameObject, more);
				return t == typeof(GameObject) ? (object)at.gameObject : at.GetComponent(t) ?? at.gameObject.AddComponent(Concrete(t));
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				// GameObject.Find is tried first. Inside a scene, a path it misses is built under
				// the roots list passed in.
				var go = GameObject.Find(val);
				if (go == null && roots != null) go = Path(val, roots);
				return t == typeof(GameObject) ? (object)go : go.GetComponent(t) ?? go.AddComponent(Concrete(t));
			}
			if (t.IsEnum) return Enum.Parse(t, val);
			return Convert.ChangeType(val, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		// ---- Inspector placeholders ----
		static bool Serialized(FieldInfo f)
		{
			// This follows the engine's serialization rule: public or [SerializeField], not
			// static, readonly or const, and not [HideInInspector] or [NonSerialized].
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(HideInInspector), true) || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool Fillable(Type t)
		{
			// Abstract component types count only when the Concrete table maps them to a type.
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && Array.IndexOf(Scenes.NoPlaceholder, t.Name) < 0
				&& (!t.IsAbstract || Concrete(t) != null));
		}

		// The type a blank of t is made of: t, or for an abstract t the table's concrete type.
		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t;
			// A line reads "Abstract : Concrete", and an abstract type with no line gives null.
			var line = Scenes.Concrete.FirstOrDefault(l => l.StartsWith(t.Name + " : "));
			return line == null ? null : FindType(Split(line)[1]);
		}

		public void Fill(Component c, int depth, bool inScene)
		{
			// Walking from the runtime type up through its bases, the loop stops at MonoBehaviour,
			// Component or the first engine type, so only game-declared fields are visited.
			// DeclaredOnly keeps each field from being seen twice.
			for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				if (t.Assembly == typeof(GameObject).Assembly) break;
				foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || Array.IndexOf(Scenes.NoPlaceholder, t.Name + "." + f.Name) >= 0) continue;
					var ft = f.FieldType;
					var v = f.GetValue(c);
					string given;
					// A FieldBlanks entry applies when the field holds no live engine object (any
					// non-engine value counts as none) or an empty array. Inside a scene, an empty
					// roots list is passed, so a missed path becomes a new root.
					if (fieldBlanks.TryGetValue(t.Name + "." + f.Name, out given) && (v as Object == null || (v is Array && ((Array)v).Length == 0)))
					{
						f.SetValue(c, Value(ft, given, c, f.Name, inScene ? new List<GameObject>() : null));
						continue;
					}
					bool template = prefabFields.Contains(t.Name + "." + f.Name);
					// A null array becomes an empty one, since no length is known. An existing
					// array keeps its length, and its null slots are blanked with names such as
					// "icons2".
					if (ft.IsArray && Fillable(ft.GetElementType()))
					{
						var arr = v as Array;
						if (arr == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						else for (int i = 0; i < arr.Length; i++)
								if (arr.GetValue(i) as Object == null) arr.SetValue(Blank(ft.GetElementType(), c, f.Name + i, depth, inScene, null, template), i);
					}
					else if (Fillable(ft) && v as Object == null)
						f.SetValue(c, Blank(ft, c, childNames.TryGetValue(t.Name + "." + f.Name, out given) ? given : f.Name, depth, inScene, null, template));
					else if (ft == typeof(AnimationClip) && v as Object == null)   // a blank clip of the stand-in's default length
						f.SetValue(c, new AnimationClip { name = f.Name, length = Animation.defaultClipLength });
				}
			}
		}

		// A blank of type t for a field of owner: a child object carrying t (plus the table's extras), or, for a field
		// that holds a prefab, a template kept out of the scene.
		object Blank(Type t, Component owner, string name, int depth, bool inScene, string[] more = null, bool template = false)
		{
			// Values that are neither GameObjects nor components, such as elements of a
			// serializable class, are built with their default constructor.
			if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return Activator.CreateInstance(t);   // a [Serializable] class's element
			Component known;
			// Templates never reuse a singleton, so each prefab field gets its own object.
			if (inScene && !template && singletons.TryGetValue(t, out known) && known != null) return known;
			// A component of the type on the owner's object or above it (a panel's parts point back at the panel).
			if (t != typeof(Transform) && typeof(Component).IsAssignableFrom(t) && !template)
				for (var up = owner.transform; up != null; up = up.parent)
				{
					var same = up.GetComponent(t);
					// The owner itself is excluded, so a component's field of its own type still
					// gets a new blank.
					if (same != null && same != owner) return same;
				}
			// The depth limit does not apply to GameObject or engine types, since Make does not
			// fill those.
			if (depth >= MaxDepth && t != typeof(GameObject) && t.Assembly != typeof(GameObject).Assembly) return null;
			if (template)
			{
				object made = null;
				// The result is read back from the closure once BuildTemplate returns, rather than
				// the object being parented under the owner.
				PlayerLoop.BuildTemplate(() => { var g = new GameObject(name); made = Make(t, g, depth, false, more); return g; });
				return made;
			}
			var go = new GameObject(name);
			go.transform.parent = owner.transform;
			return Make(t, go, depth, inScene, more);
		}

		object Make(Type t, GameObject go, int depth, bool inScene, string[] more)
		{
			// GameObject and Transform blanks carry only the extra components, and those of game
			// types are filled one level deeper.
			if (t == typeof(GameObject) || t == typeof(Transform))
			{
				if (more != null)
					foreach (var c in AddComponents(go, more))
						if (c.GetType().Assembly != typeof(GameObject).Assembly) Fill(c, depth + 1, inScene);
				return t == typeof(GameObject) ? (object)go : go.transform;
			}
			// A listed type, or one whose direct base is listed, makes the blank start inactive.
			if (startInactive.Contains(t.Name) || (t.BaseType != null && startInactive.Contains(t.BaseType.Name))) go.SetActive(false);
			string[] ex;
			if (extras.TryGetValue(t.Name, out ex)) AddComponents(go, ex);
			if (more != null) AddComponents(go, more);
			// Extras may already hold t, and then that component is reused. Renderers get a
			// material with a null shader.
			var comp = go.GetComponent(t) ?? go.AddComponent(Concrete(t));
			if (comp is Renderer) ((Renderer)comp).sharedMaterial = new Material((Shader)null);   // blank art
			if (inScene) Remember(comp);
			if (comp.GetType().Assembly != typeof(GameObject).Assembly) Fill(comp, depth + 1, inScene);
			return comp;
		}
	}
}
