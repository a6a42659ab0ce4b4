// Stand-in for the NGUI plug-in (Tasharen): event delegates, BetterList, RealTime, NGUITools and NGUIMath.
// Plain C# written from the game's calls; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in the List&lt;EventDelegate&gt; of a button, toggle, input or tween.</summary>
public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	/// <summary>Removed from its list after it has run once.</summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Callback call) { mCallback = call; }

	public void Set(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback) return mCallback != null && mCallback.Equals(obj);
		EventDelegate del = obj as EventDelegate;
		if (del != null) return ReferenceEquals(this, del) || (mCallback != null && mCallback.Equals(del.mCallback));
		return false;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : 0; }

	/// <summary>Runs the delegates the list holds now (not those added meanwhile); one-shot ones leave the list.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		EventDelegate[] snapshot = list.ToArray();
		foreach (EventDelegate del in snapshot)
		{
			if (del == null) { list.Remove(null); continue; }
			int at = list.IndexOf(del);
			if (at < 0) continue;
			if (del.oneShot) list.RemoveAt(at);
			del.Execute();
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Adds the callback unless the list holds it already.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate del in list)
			if (del != null && del.Equals(callback)) return del;
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	/// <summary>Makes the callback the only one in the list.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		return Add(list, callback, false);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		}
		return false;
	}
}

/// <summary>NGUI's list type; the game uses only its comparison delegate (UIGrid.onCustomSort).</summary>
public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);
}

/// <summary>NGUI's unscaled time: the engine clock here.</summary>
public class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }

	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public static class NGUITools
{
	/// <summary>Random integer between min and max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return UnityEngine.Random.Range(min, max + 1);
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Nothing is drawn, so widgets need not look for a new panel.</summary>
	public static void MarkParentAsChanged(GameObject go) { }

	/// <summary>A new empty child of the parent.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		go.name = "GameObject";
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab placed under the parent at its origin, with the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null) return AddChild(parent);
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go == null) return null;
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		return FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.gameObject.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj != null) UnityEngine.Object.Destroy(obj);
	}
}

public static class NGUIMath
{
	/// <summary>Slows the velocity down by the strength over the elapsed time; returns the distance covered.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float keep = (float)Math.Pow(Math.Max(0.0, 1.0 - strength * 0.001), deltaTime * 1000.0);
		Vector3 start = velocity;
		velocity = velocity * keep;
		return (start + velocity) * (0.5f * deltaTime * 0.06f);
	}

	/// <summary>Offset that moves the content rectangle inside the area (or the area onto a larger content).</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	/// <summary>Bounds of the widgets under the content, in the space of the relative transform.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (w == null || !w.enabled) continue;
			Vector4 d = w.drawingDimensions;
			Vector3 s = w.cachedTransform.localScale;
			Vector3 c = relativeTo.InverseTransformPoint(w.cachedTransform.position);
			Vector3 a = new Vector3(c.x + d.x * s.x, c.y + d.y * s.y, c.z);
			Vector3 b = new Vector3(c.x + d.z * s.x, c.y + d.w * s.y, c.z);
			if (!any) { min = a; max = b; any = true; }
			min = new Vector3(Mathf.Min(min.x, a.x), Mathf.Min(min.y, a.y), Mathf.Min(min.z, a.z));
			max = new Vector3(Mathf.Max(max.x, b.x), Mathf.Max(max.y, b.y), Mathf.Max(max.z, b.z));
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}
}
