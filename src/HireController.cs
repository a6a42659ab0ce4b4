/*
 * Hire/ReGroup panel, reached through the static mIns set in Awake. Show asks the server for
 * friends' heroes and builds cards for at most five of them. ButtonSureClick commits each hero's
 * CacheTeam into Team, returns the screen to BattleBefore and slides the panel out. Friends placed
 * on a team stay in friendList across reopenings.
 */
using System.Collections;
using UnityEngine;

public class HireController : MonoBehaviour
{
	public static HireController mIns;

	public GameObject body;

	public TweenPosition tweenPosition;

	public HeroListShow heroListShow;

	public UIButton buttonSure;

	public UIGrid uigrid;

	private void Awake()
	{
		mIns = this;
	}

	private void Start()
	{
		EventDelegate.Add(buttonSure.onClick, ButtonSureClick);
	}

	private void ButtonSureClick()
	{
		// Slot choices only become real team membership here. Leaving the panel any other way
		// keeps the old Team values.
		foreach (RoleValue item in LocalValue.mIns.roleValue)
		{
			if (item.Team != item.CacheTeam)
			{
				item.Team = item.CacheTeam;
			}
			if (!item.isFriend && item.Team != 0)
			{
				// Fires once for each own hero that is on a team, so one click can trigger it
				// several times.
				MissionManager.mIns.Trigger(ConditionType.GroupHasHero, "1");
			}
		}
		foreach (RoleValue friend in LocalValue.mIns.friendList)
		{
			if (friend.Team != friend.CacheTeam)
			{
				friend.Team = friend.CacheTeam;
			}
		}
		BattleBeforeController.mIns.battleBeforeState = BattleBeforeState.BattleBefore;
		TeamController.mIns.TeamControllerDown();
		Hide();
		TeamController.mIns.currentTeamShow.CheckButtonToShow();
		BattleBeforeController.mIns.ChangeTeamInfo();
	}

	public void Show()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("userid", LocalValue.mIns.playerID);
		// The panel opens only when the getFriend reply arrives, and the callback receives the raw
		// JSON text.
		WebServer.mIns.LoadDBCode("hero", "getFriend", hashtable, delegate(string val)
		{
			body.SetActive(true);
			// FindAll returns a separate list, so removing from friendList inside this loop is
			// allowed. Friends still on a team (Team != 0) are kept.
			foreach (RoleValue item in LocalValue.mIns.friendList.FindAll((RoleValue p) => p.Team == 0))
			{
				LocalValue.mIns.friendList.Remove(item);
			}
			// Cards of an earlier opening still in the grid go; cards placed on a team sit in their
			// slots and stay.
			for (int j = 0; j < uigrid.transform.childCount; j++)
			{
				uigrid.transform.GetChild(j).gameObject.SetActive(false);
				Object.Destroy(uigrid.transform.GetChild(j).gameObject);
			}
			tweenPosition.PlayForward();
			FriendInfo[] friends = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<FriendInfo[]>(val);
			for (int i = 0; i < friends.Length; i++)
			{
				// Only the first five friends can become cards, with Position numbered 1 to 5.
				if (i >= 5)
				{
					break;
				}
				// A friend kept on a team has its entry and card already.
				if (LocalValue.mIns.friendList.Exists((RoleValue p) => p.ID == friends[i].Ownid))
				{
					continue;
				}
				RoleValue roleValue = new RoleValue();
				roleValue.TypeID = friends[i].RoleID;
				roleValue.Level = friends[i].HeroLevel;
				roleValue.ID = friends[i].Ownid;
				roleValue.Position = i + 1;
				roleValue.isFriend = true;
				roleValue.OwnerName = friends[i].loginName;
				roleValue.OwnerID = friends[i].UserID;
				GameObject cardObject = Object.Instantiate(BattleBeforeController.mIns.heroPanShow) as GameObject;
				cardObject.transform.parent = uigrid.transform;
				cardObject.transform.localScale = new Vector3(1f, 1f, 1f);
				HeroPanShow card = cardObject.GetComponent<HeroPanShow>();
				card.Show(roleValue);
				LocalValue.mIns.friendList.Add(roleValue);
			}
			uigrid.Reposition();
			TeamController.mIns.currentTeamShow.CheckButtonToShow();
		});
	}

	public void Hide()
	{
		tweenPosition.PlayReverse();
		// oneShot removes the handler after it runs once, so repeated hides do not pile up
		// handlers.
		EventDelegate.Add(tweenPosition.onFinished, OnTweenFinish, oneShot: true);
	}

	private void OnTweenFinish()
	{
		body.SetActive(false);
	}

	private void OnDisable()
	{
		// A panel disabled while shown forward is rewound, so the next PlayForward starts from the
		// beginning.
		if (tweenPosition.direction == AnimationOrTween.Direction.Forward)
		{
			tweenPosition.ResetToBeginning();
		}
	}
}
