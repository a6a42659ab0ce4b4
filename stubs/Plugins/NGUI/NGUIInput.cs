// Stand-in for the NGUI plug-in (Tasharen): UICamera (event delivery), UIEventListener, buttons,
// toggles, progress bars/sliders/scroll bars, inputs and popup lists.
// The host delivers the player's input with UICamera.Tap(go) (OnPress true/false then OnClick, sent
// as SendMessage to the object, as NGUI does), UICamera.Drag(go, delta, dropTarget) (OnPress,
// OnDragStart, OnDrag, OnDragEnd, OnDrop, OnPress false), or step by step with Press(go), Move(delta)
// and Release()/ReleaseOver(target), running frames in between; SetHit(go) sets lastHit (the
// collider under the finger, read by some scripts outside events). UICamera.currentTouch,
// currentTouchID, currentCamera (of the UICamera whose eventReceiverMask holds the object's layer),
// hoveredObject and selectedObject are set while the messages run.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float pressTime;
		public bool dragStarted;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	static readonly List<UICamera> list = new List<UICamera>();

	public LayerMask eventReceiverMask = -1;

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;
	public static RaycastHit lastHit;
	public static GameObject hoveredObject;

	/// <summary>Receives a copy of every event sent to other objects.</summary>
	public static GameObject genericEventHandler;

	static GameObject mSelected;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { if (!list.Contains(this)) list.Add(this); }

	void OnDestroy() { list.Remove(this); }

	/// <summary>Sends the message to the object (when active) and a copy to the generic event handler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.transform.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			if (genericEventHandler != null && genericEventHandler != go)
				genericEventHandler.transform.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The UI camera whose event mask holds the object's layer (or the first one).</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		UICamera first = null;
		foreach (UICamera cam in list)
		{
			if (cam == null) continue;
			if (first == null) first = cam;
			if ((((int)cam.eventReceiverMask) & (1 << layer)) != 0) return cam;
		}
		return first;
	}

	/// <summary>The touch the host is delivering (between Press and Release).</summary>
	static MouseOrTouch sTouch;

	/// <summary>Pixels a touch may travel before a BasedOnDelta click is cancelled.</summary>
	public static float touchClickThreshold = 10f;

	static void Enter()
	{
		currentTouch = sTouch;
		currentTouchID = -1;
	}

	static void Leave()
	{
		currentTouch = null;
		currentTouchID = -100;
	}

	/// <summary>Host input: makes lastHit the object's collider (hit from in front), or just its position; null clears it.</summary>
	public static void SetHit(GameObject go)
	{
		RaycastHit hit = new RaycastHit();
		if (go != null)
		{
			Collider col = go.GetComponent<Collider>();
			if (col != null)
			{
				Vector3 c = col.bounds.center;
				Ray ray = new Ray(new Vector3(c.x, c.y, c.z - 100000f), Vector3.forward);
				col.Raycast(ray, out hit, float.MaxValue);
			}
			if (hit.collider == null) hit.point = go.transform.position;
		}
		lastHit = hit;
	}

	/// <summary>Host input: the player puts a finger on the object (OnPress true, selection; lastHit is the object).</summary>
	public static MouseOrTouch Press(GameObject go)
	{
		UICamera cam = go != null ? FindCameraForLayer(go.layer) : null;
		currentCamera = cam != null ? cam.cachedCamera : null;
		MouseOrTouch touch = new MouseOrTouch();
		if (currentCamera != null && go != null)
		{
			Vector3 sp = currentCamera.WorldToScreenPoint(go.transform.position);
			touch.pos = new Vector2(sp.x, sp.y);
		}
		touch.lastPos = touch.pos;
		touch.current = go;
		touch.pressed = go;
		touch.pressTime = RealTime.time;
		sTouch = touch;
		hoveredObject = go;
		SetHit(go);
		Enter();
		try
		{
			Notify(go, "OnPress", true);
			selectedObject = go;
		}
		finally { Leave(); }
		return touch;
	}

	/// <summary>Host input: the finger moves by delta pixels (OnDragStart on the first move, then OnDrag), over `over` when given (hoveredObject, lastHit).</summary>
	public static void Move(Vector2 delta, GameObject over = null)
	{
		MouseOrTouch touch = sTouch;
		if (touch == null) return;
		if (over != null)
		{
			hoveredObject = over;
			touch.current = over;
			SetHit(over);
		}
		Enter();
		try
		{
			touch.lastPos = touch.pos;
			touch.pos += delta;
			touch.delta = delta;
			touch.totalDelta += delta;
			if (touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude > touchClickThreshold)
				touch.clickNotification = ClickNotification.None;
			if (!touch.dragStarted)
			{
				touch.dragStarted = true;
				touch.dragged = touch.pressed;
				Notify(touch.dragged, "OnDragStart", null);
			}
			Notify(touch.dragged, "OnDrag", delta);
		}
		finally { Leave(); }
	}

	/// <summary>Host input: the finger lifts over the pressed object (a click unless a drag cancelled it).</summary>
	public static void Release()
	{
		if (sTouch != null) ReleaseOver(sTouch.pressed);
	}

	/// <summary>Host input: the finger lifts over the target (null: over nothing): OnDragEnd, OnDrop, OnPress false, OnClick.</summary>
	public static void ReleaseOver(GameObject target)
	{
		MouseOrTouch touch = sTouch;
		if (touch == null) return;
		Enter();
		try
		{
			hoveredObject = target;
			touch.current = target;
			if (touch.dragStarted)
			{
				Notify(touch.dragged, "OnDragEnd", null);
				if (target != null) Notify(target, "OnDrop", touch.dragged);
			}
			Notify(touch.pressed, "OnPress", false);
			if (target != null && target == touch.pressed && touch.clickNotification != ClickNotification.None)
				Notify(target, "OnClick", null);
		}
		finally
		{
			sTouch = null;
			Leave();
		}
	}

	/// <summary>Host input: a tap (press and release) on the object.</summary>
	public static void Tap(GameObject go)
	{
		Press(go);
		Release();
	}

	/// <summary>Host input: press on the object, move by delta in steps, lift over dropTarget.</summary>
	public static void Drag(GameObject go, Vector2 delta, GameObject dropTarget = null, int steps = 1)
	{
		Press(go);
		if (steps < 1) steps = 1;
		for (int i = 0; i < steps; ++i) Move(delta / steps);
		ReleaseOver(dropTarget);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public object parameter;

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	/// <summary>The object's listener, added when missing.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIButtonColor : MonoBehaviour
{
	Color mDefaultColor = Color.white;
	bool mInitDone;

	public GameObject tweenTarget;

	public Color defaultColor
	{
		get
		{
			if (!mInitDone) Init();
			return mDefaultColor;
		}
		set
		{
			mInitDone = true;
			mDefaultColor = value;
		}
	}

	void Init()
	{
		mInitDone = true;
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mEnabled = true;

	/// <summary>Off when the component or its collider is off.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			if (col != null) return col.enabled;
			return mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try { EventDelegate.Execute(onClick); }
			finally { current = null; }
		}
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}

public class UIToggle : MonoBehaviour
{
	/// <summary>Enabled toggles.</summary>
	public static List<UIToggle> list = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles sharing a non-zero group: turning one on turns the others off.</summary>
	public int group = 0;

	public UIWidget activeSprite;

	public bool startsActive = false;

	/// <summary>Lets the active toggle of a group be turned off.</summary>
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value);
		}
	}

	/// <summary>The active toggle of the group, or null.</summary>
	public static UIToggle GetActiveToggle(int group)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			UIToggle toggle = list[i];
			if (toggle != null && toggle.group == group && toggle.value) return toggle;
		}
		return null;
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	/// <summary>Sets the state; turns the others of the group off and runs onChange when it changes.</summary>
	public void Set(bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
				if (other != this && other != null && other.group == group) other.Set(false);
		}
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}
}

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;

	[SerializeField] protected float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	/// <summary>0 to 1; onChange runs when it changes.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			if (foregroundWidget is UIBasicSprite) ((UIBasicSprite)foregroundWidget).fillAmount = val;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			if (foregroundWidget != null) foregroundWidget.alpha = value;
			if (backgroundWidget != null) backgroundWidget.alpha = value;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange is running.</summary>
	public static UIInput current;

	public UILabel label;

	/// <summary>PlayerPrefs key the value is kept under (none when empty).</summary>
	public string savedAs;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;

	/// <summary>Shown by the label while the value is empty.</summary>
	public string defaultText
	{
		get
		{
			if (mDefaultText == null) mDefaultText = label != null ? label.text : "";
			return mDefaultText;
		}
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	/// <summary>The text typed; onChange runs and savedAs is written when it changes.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string val = value ?? "";
			if (val == mValue) { UpdateLabel(); return; }
			if (mDefaultText == null) _ = defaultText;
			mValue = val;
			SaveToPlayerPrefs(val);
			UpdateLabel();
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mValue) && !string.IsNullOrEmpty(savedAs))
		{
			string saved = PlayerPrefs.GetString(savedAs, "");
			if (!string.IsNullOrEmpty(saved)) value = saved;
		}
	}

	protected void SaveToPlayerPrefs(string val)
	{
		if (string.IsNullOrEmpty(savedAs)) return;
		if (string.IsNullOrEmpty(val)) PlayerPrefs.DeleteKey(savedAs);
		else PlayerPrefs.SetString(savedAs, val);
	}

	void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? (mDefaultText ?? label.text) : mValue;
	}
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();

	/// <summary>Whether the shown text goes through localization.</summary>
	public bool isLocalized;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}
