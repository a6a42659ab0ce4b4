// Stand-in for the NGUI plug-in (Tasharen): UIGrid and UITable (lay children out in cells/rows),
// UIScrollView, UIDragScrollView and UIDragDropItem (plain state and moves, no rendering).
using System.Collections.Generic;
using UnityEngine;

/// <summary>What UIGrid and UITable share: they lay their children out at Start, and again at the
/// next Update once repositionNow is set; onReposition follows each layout.</summary>
public abstract class UIChildLayout : MonoBehaviour
{
	public delegate void OnReposition();

	/// <summary>Inactive children take no place.</summary>
	public bool hideInactive = true;

	public OnReposition onReposition;

	protected bool mReposition;
	protected bool mStarted;

	/// <summary>Lays the children out at the next Update.</summary>
	public bool repositionNow
	{
		get { return mReposition; }
		set
		{
			if (value) { mReposition = true; enabled = true; }
		}
	}

	protected virtual void Start()
	{
		mStarted = true;
		Reposition();
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
	}

	/// <summary>Lays the children out now (before Start: at Start).</summary>
	public void Reposition()
	{
		if (!mStarted)
		{
			mReposition = true;
			return;
		}
		mReposition = false;
		Lay();
		if (onReposition != null) onReposition();
	}

	protected abstract void Lay();
}

public class UIGrid : UIChildLayout
{
	public enum Arrangement { Horizontal, Vertical }

	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Orders the children before they are laid out (with sorting Custom, or None).</summary>
	public BetterList<Transform>.CompareFunc onCustomSort;

	public static int SortByName(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); }

	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }

	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	/// <summary>The children that take a cell, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t == null) continue;
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) StableSort(list, SortByName);
		else if (sorting == Sorting.Horizontal) StableSort(list, SortHorizontal);
		else if (sorting == Sorting.Vertical) StableSort(list, SortVertical);
		else if (onCustomSort != null) StableSort(list, onCustomSort);
		return list;
	}

	static void StableSort(List<Transform> list, BetterList<Transform>.CompareFunc compare)
	{
		for (int i = 1; i < list.Count; ++i)
		{
			Transform item = list[i];
			int j = i - 1;
			while (j >= 0 && compare(list[j], item) > 0)
			{
				list[j + 1] = list[j];
				--j;
			}
			list[j + 1] = item;
		}
	}

	/// <summary>Puts each child in its cell: rows of maxPerLine (columns when vertical), from the top left.</summary>
	protected override void Lay()
	{
		List<Transform> list = GetChildList();
		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : UIChildLayout
{
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorting = false;

	static Vector2 SizeOf(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w == null) return Vector2.zero;
		// Only the child's own widget is measured, and a child without one counts as zero size.
		// NGUI's UITable measures the bounds of all widgets under each child.
		return new Vector2(w.width * t.localScale.x, w.height * t.localScale.y);
	}

	/// <summary>Places the children in rows of `columns` (0: one row), each row as tall as its tallest child.</summary>
	protected override void Lay()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorting) list.Sort(UIGrid.SortByName);
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int col = 0;
		float sign = direction == Direction.Down ? -1f : 1f;
		foreach (Transform t in list)
		{
			Vector2 size = SizeOf(t);
			t.localPosition = new Vector3(x + padding.x, sign * (y + padding.y), t.localPosition.z);
			// Each child moves x on by its own width, so cells in different rows do not line up.
			// NGUI's UITable aligns every column to its widest cell and every row to its tallest.
			x += size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, size.y + padding.y * 2f);
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits = false;
	public bool smoothDragStart = true;
	public bool iOSDragEmulation = true;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public Vector2 customMovement = new Vector2(1f, 0f);

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Plane mPlane;
	protected Vector3 mLastPos;
	protected bool mPressed = false;
	protected Vector3 mMomentum = Vector3.zero;
	protected float mScroll = 0f;
	protected Bounds mBounds;
	protected bool mCalculatedBounds = false;
	protected bool mShouldMove = false;
	protected int mDragID = -10;
	protected Vector2 mDragStartOffset = Vector2.zero;
	protected bool mDragStarted = false;

	public UIPanel panel { get { return mPanel; } }

	/// <summary>Bounds of the content's widgets in the scroll view's space.</summary>
	public virtual Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mTrans = transform;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	public bool canMoveHorizontally
	{
		get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
	}

	public bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
	}

	public virtual bool shouldMoveHorizontally
	{
		get
		{
			Bounds b = bounds;
			float size = b.max.x - b.min.x;
			if (mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.x * 2f;
			return mPanel != null && size > mPanel.GetViewSize().x;
		}
	}

	public virtual bool shouldMoveVertically
	{
		get
		{
			Bounds b = bounds;
			float size = b.max.y - b.min.y;
			if (mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip) size += mPanel.clipSoftness.y * 2f;
			return mPanel != null && size > mPanel.GetViewSize().y;
		}
	}

	protected virtual bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			if (mPanel == null) return false;
			return (canMoveHorizontally && shouldMoveHorizontally) || (canMoveVertically && shouldMoveVertically);
		}
	}

	protected void Awake()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
		if (mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
	}

	protected void Start()
	{
		mShouldMove = shouldMove;
	}

	/// <summary>Moves the content back inside the panel when it has left it; true if it moved.</summary>
	public bool RestrictWithinBounds(bool instant) { return RestrictWithinBounds(instant, true, true); }

	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (mPanel == null) return false;
		Bounds b = bounds;
		Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.magnitude > 1f)
		{
			MoveRelative(constraint);
			mMomentum = Vector3.zero;
			mScroll = 0f;
			return true;
		}
		return false;
	}

	public void DisableSpring()
	{
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
	}

	public virtual void UpdateScrollbars() { UpdateScrollbars(true); }

	public virtual void UpdateScrollbars(bool recalculateBounds)
	{
		// In this stub, this only marks the bounds for recalculation. NGUI's version also sets the
		// attached scroll bars' values from where the content sits.
		if (recalculateBounds) mCalculatedBounds = false;
	}

	/// <summary>Keeps the content where it is and refreshes the bounds and bars.</summary>
	public virtual void UpdatePosition()
	{
		mCalculatedBounds = false;
		UpdateScrollbars(false);
	}

	/// <summary>Brings the content back to its start (inside the panel).</summary>
	public void ResetPosition()
	{
		if (!NGUITools.GetActive(this)) return;
		mCalculatedBounds = false;
		mMomentum = Vector3.zero;
		RestrictWithinBounds(true);
		mCalculatedBounds = false;
	}

	/// <summary>Moves the content by an offset in its own space; the clip region moves the other way.</summary>
	public virtual void MoveRelative(Vector3 relative)
	{
		mTrans.localPosition += relative;
		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
		UpdateScrollbars(false);
	}

	/// <summary>Moves the content by a world-space offset.</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		Vector3 a = mTrans.InverseTransformPoint(absolute);
		Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	public void Press(bool pressed)
	{
		if (smoothDragStart && pressed)
		{
			mDragStarted = false;
			mDragStartOffset = Vector2.zero;
		}
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		if (!pressed && mDragID == UICamera.currentTouchID) mDragID = -10;
		mCalculatedBounds = false;
		mShouldMove = shouldMove;
		if (!mShouldMove) return;
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			mScroll = 0f;
			DisableSpring();
			mLastPos = UICamera.lastHit.point;
			mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
		}
		else if (restrictWithinPanel && mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None)
		{
			RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
		}
	}

	/// <summary>Follows the current touch: the content moves by the touch's travel along the allowed axes.</summary>
	public void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !mShouldMove) return;
		if (UICamera.currentTouch == null || UICamera.currentCamera == null) return;
		if (mDragID == -10) mDragID = UICamera.currentTouchID;
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		if (smoothDragStart && !mDragStarted)
		{
			mDragStarted = true;
			mDragStartOffset = UICamera.currentTouch.totalDelta;
		}
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos - mDragStartOffset);
		float dist = 0f;
		if (!mPlane.Raycast(ray, out dist)) return;
		Vector3 currentPos = ray.GetPoint(dist);
		Vector3 offset = currentPos - mLastPos;
		mLastPos = currentPos;
		if (offset.x != 0f || offset.y != 0f)
		{
			offset = mTrans.InverseTransformDirection(offset);
			if (movement == Movement.Horizontal) { offset.y = 0f; offset.z = 0f; }
			else if (movement == Movement.Vertical) { offset.x = 0f; offset.z = 0f; }
			else if (movement == Movement.Unrestricted) { offset.z = 0f; }
			else offset.Scale(new Vector3(customMovement.x, customMovement.y, 0f));
			offset = mTrans.TransformDirection(offset);
		}
		// This stub has no Update or LateUpdate, so the momentum gathered here is never spent. In
		// NGUI the content keeps gliding by its momentum after release.
		mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveAbsolute(offset);
		if (restrictWithinPanel && mPanel != null && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
			RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
	}

	/// <summary>A scroll-wheel turn, kept as pending scroll.</summary>
	public void Scroll(float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && scrollWheelFactor != 0f)
		{
			DisableSpring();
			mShouldMove = shouldMove;
			// The pending scroll only accumulates here and never moves the content. NGUI applies
			// it over the following frames.
			mScroll += delta * scrollWheelFactor;
		}
	}
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view dragged by this object (found in the parents when missing).</summary>
	public UIScrollView scrollView;

	protected void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	protected void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
	}

	protected void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
	}

	protected void OnScroll(float delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Scroll(delta);
	}
}

public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical, PressAndHold }

	public Restriction restriction = Restriction.None;

	/// <summary>Drag a copy and leave this item in place.</summary>
	public bool cloneOnDrag = false;

	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected UIButton mButton;
	protected UIRoot mRoot;
	protected UIGrid mGrid;
	protected UITable mTable;
	protected int mTouchID = int.MinValue;
	protected float mPressTime = 0f;
	protected UIDragScrollView mDragScrollView = null;

	protected virtual void Start()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mButton = GetComponent<UIButton>();
		mDragScrollView = GetComponent<UIDragScrollView>();
	}

	protected void OnPress(bool isPressed)
	{
		if (isPressed) mPressTime = RealTime.time;
	}

	protected void OnDragStart()
	{
		if (!enabled || mTouchID != int.MinValue) return;
		if (restriction != Restriction.None && UICamera.currentTouch != null)
		{
			Vector2 delta = UICamera.currentTouch.totalDelta;
			if (restriction == Restriction.Horizontal && Mathf.Abs(delta.x) < Mathf.Abs(delta.y)) return;
			if (restriction == Restriction.Vertical && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) return;
			if (restriction == Restriction.PressAndHold && mPressTime + 1f > RealTime.time) return;
		}
		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			if (UICamera.currentTouch != null)
			{
				UICamera.currentTouch.pressed = clone;
				UICamera.currentTouch.dragged = clone;
			}
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			item.Start();
			item.OnDragDropStart();
		}
		else OnDragDropStart();
	}

	protected void OnDrag(Vector2 delta)
	{
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropMove(new Vector3(delta.x, delta.y, 0f));
	}

	protected void OnDragEnd()
	{
		if (!enabled || mTouchID != UICamera.currentTouchID) return;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// <summary>Lifts the item out of its grid or table for the drag.</summary>
	protected virtual void OnDragDropStart()
	{
		// Unlike NGUI, the item stays under its current parent here. NGUI moves a dragged item
		// under the UIDragDropRoot when one exists.
		if (mDragScrollView != null) mDragScrollView.enabled = false;
		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;
		mTouchID = UICamera.currentTouchID;
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}

	protected virtual void OnDragDropMove(Vector3 delta)
	{
		mTrans.localPosition += delta;
	}

	/// <summary>Puts the item back under the surface's grid/table, or its old parent.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (cloneOnDrag)
		{
			NGUITools.Destroy(gameObject);
			return;
		}
		mTouchID = int.MinValue;
		if (mButton != null) mButton.isEnabled = true;
		else if (mCollider != null) mCollider.enabled = true;
		Transform newParent = mParent;
		if (surface != null)
		{
			UIGrid grid = NGUITools.FindInParents<UIGrid>(surface);
			UITable table = NGUITools.FindInParents<UITable>(surface);
			// Here the item is reparented under any grid or table above the surface. NGUI
			// reparents only under a UIDragDropContainer (or that container's reparent target) and
			// otherwise returns the item to its old parent.
			if (grid != null) newParent = grid.transform;
			else if (table != null) newParent = table.transform;
		}
		mTrans.parent = newParent;
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		mParent = mTrans.parent;
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		mTable = NGUITools.FindInParents<UITable>(mParent);
		if (mDragScrollView != null) mDragScrollView.enabled = true;
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}
}
