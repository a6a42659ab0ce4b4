/*
 * Lets a list item inside a scroll view either scroll the panel sideways or be pulled upward out
 * of it, choosing between the two from the first movement of the finger. OnPress records the touch
 * and, once only, the item's resting local position. OnDrag classifies the gesture after the
 * finger passes minDistance, then either forwards it to the scroll view or moves the target along
 * a plane. Release, or a long enough pull, tweens the item back with iTween. Subclasses enable
 * vertical pulls through Init and react through canDrag and DragEnd.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Drag Panel Contents")]
public class MyDragPanelContents : MonoBehaviour
{
    public CoverSceneMange mCoverSceneMange;
    /// <summary>
    /// Panel that will be dragged.
    /// </summary>

    protected UIScrollView draggablePanel;

    public UIGrid grid;

    /// <summary>
    /// Gesture state for the current touch: None until classified, Horizontal or Vertical after the
    /// first move past minDistance, and OutOfPanel after ReSetItem, which matches no branch in
    /// OnDrag so later drag events do nothing until Drop resets it to None.
    /// </summary>
    private DragPanelDirection dragPanelDirection;

    /// <summary>
    /// Screen position at press; both the gesture classification and the distance thresholds
    /// measure from it.
    /// </summary>
    private Vector2 startFingerPos;

    /// <summary>
    /// Plane through the pressed point facing the camera; vertical drags raycast onto it to get
    /// world-space movement.
    /// </summary>
    private Plane mPlane;

    private Vector3 mLastPos;

    /// <summary>
    /// Captured once, on the first press, so a press during a return tween does not record a
    /// displaced position; Drop and ReSetItem tween y back to it.
    /// </summary>
    private Vector3 mStartPos;


    private UIPanel mPanel;


    private bool mPressed;

    private int mTouchID;

    private bool mStarted;

    public Transform target;
    private bool initStartPos = false;
    /// <summary>
    /// Screen pixels the finger must move before the gesture is classified.
    /// </summary>
    private float minDistance = 10f;
    /// <summary>
    /// Screen pixels of pull that end a vertical drag, or of upward movement that ends a horizontal
    /// one.
    /// </summary>
    private float VerticalDistance = 120f;

    /// <summary>
    /// Starts true, so vertical pulls are refused and horizontal ones never call DragEnd until Init
    /// unlocks the item.
    /// </summary>
    protected bool Locked = true;

    public virtual void Start()
    {
        if (draggablePanel == null)
        {
            draggablePanel = NGUITools.FindInParents<UIScrollView>(gameObject);
        }

    }
    public virtual void Init()
    {
        Locked = false;
    }

    public void InitStartPos()
    {
        if (initStartPos == false)
        {
            mStartPos = transform.localPosition;
            initStartPos = true;
        }
    }

    public virtual void OnDestroy() { }

    void OnPress(bool pressed)
    {
        InitStartPos();
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
        {
            // Every press and release goes to the scroll view as well, so it keeps its own drag
            // and momentum state even when the item is later pulled vertically.
            draggablePanel.Press(pressed);
            if (pressed)
            {
                startFingerPos = Input.mousePosition;

                // Only the first press of a touch sets up state; clearing mStarted makes the first
                // vertical move produce a zero offset.
                if (!mPressed)
                {

                    mTouchID = UICamera.currentTouchID;
                    mPressed = true;
                    mStarted = false;
                    // A SpringPosition on the target is switched off so it does not pull the
                    // target while the drag moves it.
                    SpringPosition sp = target.GetComponent<SpringPosition>();
                    if (sp != null)
                        sp.enabled = false;

                    Transform trans = UICamera.currentCamera.transform;
                    // The plane normal is the panel's or camera's back direction, and it passes
                    // through the point the touch hit.
                    mPlane = new Plane((mPanel != null ? mPanel.cachedTransform.rotation : trans.rotation) * Vector3.back, UICamera.lastHit.point);
                }
            }
            else if (mPressed && mTouchID == UICamera.currentTouchID)
            {
                mPressed = false;
            }
        }
        else if (mPressed && mTouchID == UICamera.currentTouchID)
        {
            mPressed = false;
        }

        // Drop runs on every release, even when the item is disabled or has no panel, so a raised
        // item always returns.
        if (!pressed)
            Drop();
    }

    /// <summary>
    /// Only y is tweened back, over 0.2 seconds in local space; x is left alone because vertical
    /// drags zero it and horizontal motion belongs to the scroll view.
    /// </summary>
    private void Drop()
    {
        if (dragPanelDirection != DragPanelDirection.None)
        {
            iTween.MoveTo(gameObject
              , iTween.Hash("y", mStartPos.y, "time", 0.2f, "islocal", true));
            dragPanelDirection = DragPanelDirection.None;
        }
    }
  
    void OnDrag(Vector2 delta)
    {
        
        if (mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive(gameObject) && draggablePanel != null && target != null)
        {
            if (dragPanelDirection == DragPanelDirection.None)
            {
                // Start minus current, so upward movement gives a negative y. Example: press at
                // (100,200), now at (104,240) gives (-4,-40), length about 40 > 10; its angles to
                // right and left are about 96 and 84 degrees, neither under 70, so it becomes
                // Vertical if unlocked and canDrag agrees.
                Vector2 fingerDelta = startFingerPos - (Vector2)Input.mousePosition;
                float distance = fingerDelta.magnitude;
                if (distance > minDistance)
                {
                    if (Vector2.Angle(fingerDelta, Vector2.right) < 70 || Vector2.Angle(fingerDelta, -Vector2.right) < 70)
                    {
                        dragPanelDirection = DragPanelDirection.Horizontal;
                    }
                    else if (!Locked&& canDrag())
                    {
                        dragPanelDirection = DragPanelDirection.Vertical;
                      
                    }
                }

            }
            else if (dragPanelDirection == DragPanelDirection.Vertical)
            {


                // Lets NGUI decide the click from how far the touch moved, so a pull does not also
                // register as a click.
                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

                Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
                float dist = 0f;

                if (mPlane.Raycast(ray, out dist))
                {
                    Vector3 currentPos = ray.GetPoint(dist);
                    Vector3 offset = currentPos - mLastPos;
                    mLastPos = currentPos;

                    // The first raycast only seeds mLastPos; zeroing the offset keeps the item
                    // from jumping by the distance to a stale mLastPos.
                    if (!mStarted)
                    {
                        mStarted = true;
                        offset = Vector3.zero;
                    }

                    // Only upward or zero offsets are applied, with x dropped, so the item can
                    // rise but never move sideways or back down during the pull; the inverse and
                    // forward transforms cancel, leaving the world offset unchanged.
                    if (offset.y >= 0 && !Locked)
                    {
                        offset.x = 0;
                        offset = target.InverseTransformDirection(offset);
                        offset = target.TransformDirection(offset);
                        target.position += offset;
                    }
                    Vector2 fingerDelta = startFingerPos - (Vector2)Input.mousePosition;
                    float distance = fingerDelta.magnitude;
                    
                    // Past 120 pixels from the press in any direction, DragEnd fires and ReSetItem
                    // tweens the item back and sets OutOfPanel, ending the pull.
                    if (distance > VerticalDistance)
                    {
                        DragEnd();
                        ReSetItem();
                    }

                }
            }
        }

        if (dragPanelDirection == DragPanelDirection.Horizontal)
        {
            Vector2 fingerDelta = startFingerPos - (Vector2)Input.mousePosition;
            // Upward screen distance. Example: pressed at y 200, now at y 330 gives -(-130) = 130
            // > 120, so an unlocked item calls DragEnd; the direction stays Horizontal, so every
            // further drag event above that line calls DragEnd again and the scroll view gets no
            // more drags.
            float distance = -fingerDelta.y;
            
            if (distance > VerticalDistance && !Locked)
            {
                DragEnd();
            }
            else
            {
                draggablePanel.Drag();
            }
        }
        
    }
    /// <summary>
    /// Empty hook that subclasses override to act when the finger has pulled far enough.
    /// </summary>
    protected virtual void DragEnd()
    {
    }

    /// <summary>
    /// Subclass veto on starting a vertical pull; asked only while Locked is false.
    /// </summary>
    protected virtual bool canDrag() { return true; }

    void OnScroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
            draggablePanel.Scroll(delta);
    }

    /// <summary>
    /// Tweens back only if a gesture was under way, then always marks OutOfPanel so the rest of
    /// this touch is ignored until release.
    /// </summary>
    protected void ReSetItem()
    {
        if (dragPanelDirection != DragPanelDirection.None)
        {
            iTween.MoveTo(gameObject
              , iTween.Hash("y", mStartPos.y, "time", 0.2f, "islocal", true));
        }

        dragPanelDirection = DragPanelDirection.OutOfPanel;
    }
}
