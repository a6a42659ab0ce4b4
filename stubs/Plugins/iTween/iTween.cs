// Stand-in for iTween (the third-party tweening library): MoveTo/MoveBy/RotateTo/ValueTo/
// ShakePosition/Stop/Pause/Hash. Each call adds an iTween component to the object; it runs on the
// engine clock in Update, reaches the end value after delay + time (or distance / speed), sends
// "onupdate" every frame and "oncomplete" at the end (SendMessage to the *target object, or the
// tweened object, with *params), then removes itself. Keys are read case-insensitively.
// Keys read: position, path, x, y, z, amount, rotation, from, to, time, speed, delay,
// easetype, looptype, islocal, onupdate(+target/params), oncomplete(+target/params), onstart(+target/params).
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Unlike iTween, this stub reads only the keys listed above and ignores others such as
/// ignoretimescale, orienttopath or space. As a result, tweens always run on the scaled
/// Time.deltaTime, a move never turns the object along its path, and MoveBy always translates in
/// the object's own space.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// This is only part of iTween's ease list: the quart, quint, circ, back, elastic, spring and
	/// punch curves are absent. Their names given as strings fail Enum.Parse in Setup, so the tween
	/// keeps easeOutExpo.
	/// </summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		linear,
		easeInBounce, easeOutBounce, easeInOutBounce,
	}

	public enum LoopType { none, loop, pingPong }

	/// <summary>"move", "moveby", "rotate", "value" or "shake".</summary>
	public string type;
	public Hashtable args;
	public bool isPaused;

	float time = 1f;
	float delay;
	float startAt;
	float percent;
	int loopDirection = 1;
	bool started;
	bool done;
	bool isLocal;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;

	Vector3 fromV, toV, lastMoveBy;
	Vector3[] path;
	object fromValue, toValue;

	// ---- static API ----

	/// <summary>A Hashtable from key, value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween: Hash needs an even number of arguments.");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "moveby"); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	/// <summary>Removes every tween of the object, without oncomplete.</summary>
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	/// <summary>Holds every tween of the object where it is.</summary>
	public static void Pause(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.done) continue;
			tween.isPaused = true;
			tween.enabled = false;
		}
	}

	static void Launch(GameObject target, Hashtable args, string type)
	{
		if (target == null || args == null) return;
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry e in args) clean[e.Key.ToString().ToLowerInvariant()] = e.Value;
		// A new move/rotate/shake replaces the object's running one of the same kind.
		if (type != "value")
		{
			foreach (iTween old in target.GetComponents<iTween>())
				if (!old.done && old.type == type) old.Dispose();
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = clean;
		tween.Setup();
	}

	// ---- one tween ----

	void Setup()
	{
		if (args.Contains("time")) time = ToFloat(args["time"]);
		if (args.Contains("delay")) delay = ToFloat(args["delay"]);
		if (args.Contains("easetype"))
		{
			object e = args["easetype"];
			if (e is EaseType) easeType = (EaseType)e;
			else if (e is string) { try { easeType = (EaseType)Enum.Parse(typeof(EaseType), (string)e, true); } catch (ArgumentException) { } }
		}
		if (args.Contains("looptype"))
		{
			object l = args["looptype"];
			if (l is LoopType) loopType = (LoopType)l;
			else if (l is string) { try { loopType = (LoopType)Enum.Parse(typeof(LoopType), (string)l, true); } catch (ArgumentException) { } }
		}
		isLocal = args.Contains("islocal") && (bool)args["islocal"];
		startAt = Time.time + delay;
	}

	static float ToFloat(object o) { return Convert.ToSingle(o); }

	void Update()
	{
		if (done || isPaused) return;
		if (args == null)
		{
			// A copy made by Instantiate carries no arguments: nothing to play.
			Dispose();
			return;
		}
		if (!started)
		{
			if (Time.time < startAt) return;
			started = true;
			Begin();
			Callback("onstart", null);
			if (done) return;
		}
		if (time <= 0f) percent = 1f;
		else percent += loopDirection * Time.deltaTime / time;

		if (loopType == LoopType.none)
		{
			if (percent >= 1f)
			{
				Apply(1f);
				Complete();
				return;
			}
		}
		else if (loopType == LoopType.loop)
		{
			if (percent > 1f) { percent -= (float)Math.Floor(percent); lastMoveBy = Vector3.zero; }
		}
		else
		{
			if (percent > 1f) { percent = 2f - percent; loopDirection = -1; }
			else if (percent < 0f) { percent = -percent; loopDirection = 1; }
		}
		Apply(percent);
	}

	/// <summary>Reads the start and end values when the tween starts (after its delay).</summary>
	void Begin()
	{
		Transform t = transform;
		switch (type)
		{
			case "move":
				fromV = isLocal ? t.localPosition : t.position;
				if (args.Contains("path"))
				{
					object p = args["path"];
					if (p is Vector3[]) path = (Vector3[])p;
					else if (p is Transform[])
					{
						Transform[] ts = (Transform[])p;
						path = new Vector3[ts.Length];
						for (int i = 0; i < ts.Length; ++i) path[i] = isLocal ? ts[i].localPosition : ts[i].position;
					}
					if (path != null && path.Length > 0)
					{
						// The walk starts where the object is and goes through every point.
						Vector3[] full = new Vector3[path.Length + 1];
						full[0] = fromV;
						Array.Copy(path, 0, full, 1, path.Length);
						path = full;
						toV = path[path.Length - 1];
					}
					else { path = null; toV = fromV; }
				}
				else toV = ReadVector(fromV, "position", isLocal);
				break;
			case "moveby":
				fromV = t.position;
				toV = ReadVector(Vector3.zero, "amount", false);
				lastMoveBy = Vector3.zero;
				break;
			case "rotate":
				fromV = isLocal ? t.localEulerAngles : t.eulerAngles;
				toV = ReadVector(fromV, "rotation", isLocal, true);
				toV = new Vector3(fromV.x + ShortAngle(fromV.x, toV.x), fromV.y + ShortAngle(fromV.y, toV.y), fromV.z + ShortAngle(fromV.z, toV.z));
				break;
			case "shake":
				fromV = isLocal ? t.localPosition : t.position;
				toV = ReadVector(Vector3.zero, "amount", false);
				break;
			case "value":
				fromValue = args["from"];
				toValue = args["to"];
				break;
		}
		if (args.Contains("speed") && !args.Contains("time"))
		{
			float speed = ToFloat(args["speed"]);
			float length = PathLength();
			time = speed > 0f ? length / speed : 0f;
		}
	}

	/// <summary>A Vector3 (or Transform) under the key, else x/y/z over the defaults.</summary>
	Vector3 ReadVector(Vector3 defaults, string key, bool local, bool euler = false)
	{
		if (args.Contains(key))
		{
			object v = args[key];
			if (v is Vector3) return (Vector3)v;
			if (v is Vector2) { Vector2 v2 = (Vector2)v; return new Vector3(v2.x, v2.y, defaults.z); }
			Transform tr = v as Transform;
			if (tr != null)
				return euler ? (local ? tr.localEulerAngles : tr.eulerAngles) : (local ? tr.localPosition : tr.position);
		}
		Vector3 r = defaults;
		if (args.Contains("x")) r.x = ToFloat(args["x"]);
		if (args.Contains("y")) r.y = ToFloat(args["y"]);
		if (args.Contains("z")) r.z = ToFloat(args["z"]);
		return r;
	}

	float PathLength()
	{
		if (path != null)
		{
			float length = 0f;
			for (int i = 1; i < path.Length; ++i) length += Vector3.Distance(path[i - 1], path[i]);
			return length;
		}
		if (type == "value")
		{
			if (fromValue is Vector3 && toValue is Vector3) return Vector3.Distance((Vector3)fromValue, (Vector3)toValue);
			return Math.Abs(ToFloat(toValue) - ToFloat(fromValue));
		}
		if (type == "moveby") return toV.magnitude;
		return Vector3.Distance(fromV, toV);
	}

	static float ShortAngle(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	void Apply(float p)
	{
		float e = Ease(easeType, p);
		Transform t = transform;
		switch (type)
		{
			case "move":
				{
					Vector3 pos = path != null ? PointOnPath(e) : fromV + (toV - fromV) * e;
					if (isLocal) t.localPosition = pos;
					else t.position = pos;
					Callback("onupdate", null);
					break;
				}
			case "moveby":
				{
					Vector3 now = toV * e;
					t.Translate(now - lastMoveBy);
					lastMoveBy = now;
					Callback("onupdate", null);
					break;
				}
			case "rotate":
				{
					Vector3 rot = fromV + (toV - fromV) * e;
					if (isLocal) t.localEulerAngles = rot;
					else t.eulerAngles = rot;
					Callback("onupdate", null);
					break;
				}
			case "shake":
				{
					Vector3 pos = fromV;
					if (p < 1f)
					{
						float left = 1f - p;
						pos += new Vector3(
							UnityEngine.Random.Range(-toV.x, toV.x) * left,
							UnityEngine.Random.Range(-toV.y, toV.y) * left,
							UnityEngine.Random.Range(-toV.z, toV.z) * left);
					}
					if (isLocal) t.localPosition = pos;
					else t.position = pos;
					Callback("onupdate", null);
					break;
				}
			case "value":
				Callback("onupdate", ValueAt(e));
				break;
		}
	}

	/// <summary>The value between from and to; whole numbers when both ends are whole numbers.</summary>
	object ValueAt(float e)
	{
		if (fromValue is Vector3 && toValue is Vector3) return Vector3.Lerp((Vector3)fromValue, (Vector3)toValue, e);
		if (fromValue is Vector2 && toValue is Vector2)
		{
			Vector2 a = (Vector2)fromValue, b = (Vector2)toValue;
			return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
		}
		if (fromValue is Color && toValue is Color)
		{
			Color a = (Color)fromValue, b = (Color)toValue;
			return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}
		float from = ToFloat(fromValue), to = ToFloat(toValue);
		float v = from + (to - from) * e;
		if (fromValue is int && toValue is int) return (int)Math.Round(v);
		return v;
	}

	/// <summary>
	/// The path is walked along straight segments at an even pace by distance. iTween itself curves
	/// the movement through the points as a Catmull-Rom spline, so positions between points differ
	/// from the real library.
	/// </summary>
	Vector3 PointOnPath(float e)
	{
		float total = PathLength();
		if (total <= 0f) return path[path.Length - 1];
		float want = Mathf.Clamp01(e) * total;
		for (int i = 1; i < path.Length; ++i)
		{
			float seg = Vector3.Distance(path[i - 1], path[i]);
			if (want <= seg && seg > 0f) return Vector3.Lerp(path[i - 1], path[i], want / seg);
			want -= seg;
		}
		return path[path.Length - 1];
	}

	void Complete()
	{
		done = true;
		Callback("oncomplete", null);
		Destroy(this);
	}

	void Dispose()
	{
		done = true;
		enabled = false;
		Destroy(this);
	}

	/// <summary>Sends the named callback to its target object (the tweened one by default).</summary>
	void Callback(string key, object value)
	{
		if (!args.Contains(key)) return;
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		object param = value ?? (args.Contains(key + "params") ? args[key + "params"] : null);
		target.transform.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	static float Ease(EaseType type, float t)
	{
		const float halfPi = (float)(Math.PI / 2.0);
		switch (type)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * halfPi);
			case EaseType.easeOutSine: return Mathf.Sin(t * halfPi);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos((float)Math.PI * t) - 1f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
			case EaseType.easeOutBounce: return BounceOut(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) * 0.5f : BounceOut(2f * t - 1f) * 0.5f + 0.5f;
		}
		return t;
	}

	/// <summary>The bounce easing (also NGUI's tween methods BounceIn/BounceOut).</summary>
	internal static float BounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
