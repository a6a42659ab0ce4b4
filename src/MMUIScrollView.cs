/*
 * Extends NGUI's UIScrollView with a Drag that follows the current touch through a plane raycast,
 * and a LateUpdate that fades the scroll bars, re-pins the panel clip offset and damps momentum
 * each frame. Drag turns pointer movement into a world offset limited to the allowed axes, adds
 * part of it to momentum and moves the content with MoveAbsolute. Both methods share base-class
 * state such as mPlane, mLastPos, mDragID, mMomentum, mShouldMove and mPressed.
 */
using UnityEngine;

public class MMUIScrollView : UIScrollView
{
    
    public MMUIScrollView():base()
    {

    }
    /// <summary>
    /// Update the scroll position.
    /// </summary>

    public void Drag()
    {
        if (enabled && NGUITools.GetActive(gameObject) && mShouldMove)
        {
            Ray ray;
            {
                // A drag id of -10 marks that no drag is under way; the first Drag call claims the
                // current touch.
                if (mDragID == -10)
                {
                    mDragID = UICamera.currentTouchID;
                }

                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

                // With smooth start, the movement already made when dragging begins is stored and
                // subtracted from later positions, so the content does not jump by that amount.
                if (smoothDragStart && !mDragStarted)
                {
                    mDragStarted = true;
                    mDragStartOffset = UICamera.currentTouch.totalDelta;
                }

              
                ray =smoothDragStart? UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos- mDragStartOffset) :UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
                float dist = 0f;
                if (mPlane.Raycast(ray, out dist))
                {

                    Vector3 currentPos = ray.GetPoint(dist);
                    Vector3 offset = currentPos - mLastPos;
                    mLastPos = currentPos;

                    // The offset is taken into the scroll view's local space to zero the
                    // disallowed axes, or to scale them by customMovement per axis, and then back
                    // to world space.
                    if (offset.x != 0f || offset.y != 0f)
                    {

                        offset = mTrans.InverseTransformDirection(offset);

                        if (movement == Movement.Horizontal)
                        {
                            offset.y = 0f;
                            offset.z = 0f;
                        }
                        else if (movement == Movement.Vertical)
                        {
                            offset.x = 0f;
                            offset.z = 0f;
                        }
                        else if (movement == Movement.Unrestricted)
                        {
                            offset.z = 0f;
                        }
                        else
                        {
                            offset.Scale(customMovement);
                        }
                        offset = mTrans.TransformDirection(offset);
                    }

                    // Adjust the momentum
                    mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

                    // When the content is already more than 1 unit outside its bounds, it moves at
                    // half speed and momentum is halved, giving resistance past the edges.
                    if (iOSDragEmulation && dragEffect == DragEffect.MomentumAndSpring)
                    {
                        Vector3 constraint = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);

                        if (constraint.magnitude > 1f)
                        {
                            MoveAbsolute(offset * 0.5f);
                            mMomentum *= 0.5f;
                        }
                        else
                        {
                            MoveAbsolute(offset);
                        }
                    }
                    else
                    {
                        MoveAbsolute(offset);
                    }

                    // We want to constrain the UI to be within bounds
                    if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring)
                    {
                        RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
                    }
                }
            }
        }
    }

    private void LateUpdate()
    {
        if (!Application.isPlaying) return;

      
        // RealTime.deltaTime is NGUI's unscaled frame time, so fading and damping keep going when
        // the time scale is zero.
        float delta = RealTime.deltaTime;
        
        // Fade the scroll bars
        if (showScrollBars != ShowCondition.Always)
        {
            if (verticalScrollBar || horizontalScrollBar)
            {
                bool vertical = false;
                bool horizontal = false;

                // Bars are wanted unless they show only while dragging and neither a drag nor
                // momentum above 0.01 is present. Fading in is 6 per second and out 3: at 60 fps
                // that is +0.1 or -0.05 per frame, so about 10 frames to appear and 20 to vanish.
                if (showScrollBars != ShowCondition.WhenDragging || mDragID != -10 || mMomentum.magnitude > 0.01f)
                {
                    vertical = shouldMoveVertically;
                    horizontal = shouldMoveHorizontally;
                }

                if (verticalScrollBar)
                {
                    float alpha = verticalScrollBar.alpha;

                    alpha += vertical ? delta * 6f : -delta * 3f;
                    alpha = Mathf.Clamp01(alpha);

                    // Assigned only on change so an unchanged alpha does not rewrite the widget.
                    if (verticalScrollBar.alpha != alpha) verticalScrollBar.alpha = alpha;
                }

                if (horizontalScrollBar)
                {
                    float alpha = horizontalScrollBar.alpha;

                    alpha += horizontal ? delta * 6f : -delta * 3f;
                    alpha = Mathf.Clamp01(alpha);

                    if (horizontalScrollBar.alpha != alpha) horizontalScrollBar.alpha = alpha;
                }
            }
        }
       
        // While the content can move and is not pressed, the clip offset is reset every frame.
        if (mShouldMove && !mPressed)
        {
            UpdatePanelClipp();
        }

        // Spring damping of strength 9 shrinks momentum toward zero every frame.
        NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
    }

    public void UpdatePanelClipp()
    {
         // The x clip offset is the negative of the content's local x, and y is held at a fixed
         // value whatever the content's position.
         mPanel.clipOffset = new Vector2(-gameObject.transform.localPosition.x, 100 - 241);
    }
}
