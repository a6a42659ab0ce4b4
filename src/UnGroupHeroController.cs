/*
 * Shows a sliding panel listing heroes with no team (Team 0). On confirm, it commits each hero's
 * CacheTeam to Team and returns to the battle-before screen. Show rebuilds the grid each time, and
 * Hide plays the tween backwards and deactivates the body when it finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnGroupHeroController : MonoBehaviour {

	public static UnGroupHeroController mIns;

	public GameObject body;

	public UIGrid uigrid;

	public TweenPosition tweener;

	public UIButton buttonSure;

	private List<RoleValue> unGroupList = new List<RoleValue>();

	void Awake()
	{
		mIns = this;
	}

	void Start()
	{
		EventDelegate.Add(buttonSure.onClick,OnSureClick);
	}

	void OnSureClick()
	{

		foreach(RoleValue _r in LocalValue.mIns.roleValue)
		{
			if(_r.Team != _r.CacheTeam)
			{
				_r.Team = _r.CacheTeam;
			}	

			// Triggers the GroupHasHero mission condition once for every non-friend hero that ends
			// up in a team.
			if(!_r.isFriend)
			{
				if(_r.Team != 0)
				{
					MissionManager.mIns.Trigger(ConditionType.GroupHasHero,"1");
				}
			}

		}
			
		BattleBeforeController.mIns.battleBeforeState = BattleBeforeState.BattleBefore;
		Hide();	
		TeamController.mIns.currentTeamShow.CheckButtonToShow();
		BattleBeforeController.mIns.ChangeTeamInfo();
	}
		
	public void Show()
	{
		body.SetActive(true);
		tweener.PlayForward();

		for(int i = 0; i < uigrid.transform.childCount; i++)
		{
			// Destroy takes effect at the end of the frame, so the old items are deactivated first
			// to hide them at once.
			uigrid.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(uigrid.transform.GetChild(i).gameObject);
		}

		unGroupList = LocalValue.mIns.roleValue.FindAll(p => p != null && p.Team == 0);

		foreach(RoleValue _role in unGroupList)
		{
			GameObject _item = Instantiate(BattleBeforeController.mIns.heroPanShow) as GameObject;
			_item.transform.parent = uigrid.transform;
			_item.transform.localScale = new Vector3(1,1,1);
			HeroPanShow _heroPanShow = _item.GetComponent<HeroPanShow>();
			_heroPanShow.Show(_role, null);
		}
		uigrid.Reposition();
		MissionManager.mIns.GuideSetFirst(uigrid.transform,"1036",val=>
			{
				val.offsetY = 80;
			});
	}

	public void Hide()
	{
		TeamController.mIns.TeamControllerDown();
		tweener.PlayReverse();
		// The true argument makes the callback run once and then be removed.
		EventDelegate.Add(tweener.onFinished,OnHideComplete,true);
	}

	public void OnHideComplete()
	{
		body.SetActive(false);
	}

	void OnDisable()
	{
		// Resets a tween left playing forward, so the next Show slides in from the start.
		if(tweener.direction == AnimationOrTween.Direction.Forward)
		{
			tweener.ResetToBeginning();
		}
		OnHideComplete();
	}
}
