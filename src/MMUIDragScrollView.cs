/*
 * Turns a free horizontal drag of a scroll view into a step of 675 units, either forward or back.
 * OnDragStart records the view's local x and OnDragEnd compares it with the final x to pick a
 * direction. It then tweens to the chosen offset within the bounds held by
 * SummonMonsterManager.mIns and updates that manager's left and right arrows.
 */
using UnityEngine;

public class MMUIDragScrollView : UIDragScrollView
{
	private float startPos;
	private float endPos;


	public void OnDragStart () 
	{
		startPos = scrollView.gameObject.transform.localPosition.x;
	}
	public void OnDragEnd () 
	{

		bool nextChoose = true;
		// A lower x than at the start means the content moved left, so the next page is chosen; a
		// higher x goes back.
		endPos = scrollView.gameObject.transform.localPosition.x;
		// No sideways movement turns no page.
		if(endPos == startPos)
			return;

		if(endPos - startPos >0)
			nextChoose = false;
		int _offset = 0;

		if (nextChoose) {
			// Starting from startPos 0, the target passed to ApproachTo is -675, and the result is
			// never allowed below scrollViewOffsetMin.
			_offset = Mathf.Max(MMtool.ApproachTo( (int)(startPos-675),675), SummonMonsterManager.mIns.scrollViewOffsetMin);

			// Arrows are touched only when ProsCount is above 3; at the last page the right arrow
			// hides.
			if (SummonMonsterManager.mIns.ProsCount > 3)
			{
				if(_offset == SummonMonsterManager.mIns.scrollViewOffsetMin)
				{
					SummonMonsterManager.mIns.leftA.gameObject.SetActive(true);
					SummonMonsterManager.mIns.rightA.gameObject.SetActive(false);
				}
				else
				{
					SummonMonsterManager.mIns.leftA.gameObject.SetActive(true);
					SummonMonsterManager.mIns.rightA.gameObject.SetActive(true);
					
				}
			}
			// Moves the view's local x over 0.2 seconds with linear easing.
			iTween.MoveTo(scrollView.gameObject,iTween.Hash("x",_offset,"time",0.2f,"easetype",iTween.EaseType.linear,"islocal",true));
	
		}
		else
		{
			// Backward steps are clamped to at most 0; the left arrow hides once the offset
			// reaches 0.
			_offset = Mathf.Min(MMtool.ApproachTo((int)(startPos+675),675),0);
			if (SummonMonsterManager.mIns.ProsCount > 3)
			{
				if(_offset ==0)
				{
					SummonMonsterManager.mIns.leftA.gameObject.SetActive(false);
					SummonMonsterManager.mIns.rightA.gameObject.SetActive(true);
				}
				else
				{
					SummonMonsterManager.mIns.leftA.gameObject.SetActive(true);
					SummonMonsterManager.mIns.rightA.gameObject.SetActive(true);
					
				}
			}
			iTween.MoveTo(scrollView.gameObject,iTween.Hash("x",_offset,"time",0.2f,"easetype",iTween.EaseType.linear,"islocal",true));
		}
	}
	
	 void OnDrag (Vector2 delta)
	{
		// The cast assumes the attached scrollView is an MMUIScrollView.
		if (scrollView != null && NGUITools.GetActive(this))
			((MMUIScrollView)scrollView).Drag();
	}
}
