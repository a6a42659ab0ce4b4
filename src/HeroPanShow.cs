/*
 * A hero card that sits either in the current storage grid or in a team slot (HeroPanContainer),
 * and is moved by tap or by NGUI drag-and-drop while the screen is in the Hire or ReGroup state.
 * Every move goes through ChangeContainer, which records the chosen slot on the RoleValue,
 * reparents the card and refreshes the current team view. Friend cards are refused, with a dialog,
 * when the team has no members yet or CheckFriendCount reports one already. Once shown, the card
 * polls its RoleValue every second to redraw the energy label and bar.
 */
using UnityEngine;

public class HeroPanShow : UIDragDropItem
{
	public UISprite spritePan;

	public UISprite spritePanSelect;

	public UISprite spriteIcon;

	public UISprite spriteQuality;

	public UISprite spriteSelect;

	public UIToggle toggleSelect;

	public UILabel labelLevel;

	public UILabel labelPlayerName;

	public UIToggle toggle;

	public RoleValue roleValue;

	private Role role;

	public HeroPanContainer mContainer;

	public bool isFriend;

	public TweenColor tweenColor;

	public GameObject energy;

	public UILabel labelEnergy;

	public UISlider sliderEnergy;

	protected override void Start()
	{
		// Lets the toggle be switched off, so the group need not keep one card selected.
		toggle.optionCanBeNone = true;
		base.Start();
	}

	private void OnClick()
	{
		// Taps only move cards while a team is being edited. A card in a slot goes back to
		// storage, and any other card goes to the first free slot from NullContainer. If no slot
		// is free, nothing happens.
		if (BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.Hire || BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.ReGroup)
		{
			if (mContainer != null)
			{
				ChangeContainer(null);
			}
			else if (TeamController.mIns.currentTeamShow.roleValue.Count == 0 && isFriend)
			{
				// A friend hero cannot be the first member, so while the current team's roleValue
				// list is empty a dialog is shown instead.
				DialogController.mIns.DialogControllerShow(10119, null, null, null);
			}
			else if (TeamController.mIns.currentTeamShow.heroListShow.CheckFriendCount() > 0 && isFriend)
			{
				// Once CheckFriendCount reports any friend, a further friend card is refused with
				// a dialog.
				DialogController.mIns.DialogControllerShow(10108, null, null, null);
			}
			else
			{
				HeroPanContainer heroPanContainer = TeamController.mIns.currentTeamShow.heroListShow.NullContainer();
				if (heroPanContainer != null)
				{
					ChangeContainer(heroPanContainer);
				}
			}
		}
		else if (BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.BattleBefore && !TeamController.mIns.currentTeamShow.teamValue.isInBattle)
		{
			// Outside team editing, a tap on the card of a team that is not in battle switches the
			// screen into regroup mode.
			BattleBeforeController.mIns.ButtonRegroupClick();
		}
	}

	public void Show(RoleValue rv, HeroPanContainer _container = null)
	{
		mContainer = _container;
		roleValue = rv;
		// Static hero data is matched by TypeID. If nothing matches, the card keeps its old
		// sprites and no vitality polling starts.
		role = LocalData.mIns.role.Find((Role p) => p.RoleID == rv.TypeID);
		if (role != null)
		{
			spriteIcon.spriteName = role.RoleIconRes;
			spriteQuality.spriteName = "icon_herorank" + role.RoleRank;
			spriteIcon.MakePixelPerfect();
			// Shrinks the icon to 80% of its native size, e.g. 100x120 becomes 80x96, since the
			// int cast truncates.
			spriteIcon.SetDimensions((int)(spriteIcon.width * 0.8f), (int)(spriteIcon.height * 0.8f));
			labelLevel.text = "Lv." + rv.Level;
			// A non-empty OwnerName marks a borrowed hero, which shows its owner's name and hides
			// the energy display.
			if (!string.IsNullOrEmpty(roleValue.OwnerName))
			{
				labelPlayerName.enabled = true;
				labelPlayerName.text = roleValue.OwnerName;
				isFriend = true;
				energy.SetActive(false);
			}
			else
			{
				labelPlayerName.enabled = false;
				isFriend = false;
				energy.SetActive(true);
			}
			// Cancelling first stops repeated Show calls from stacking several one-second pollers.
			CancelInvoke("CheckVitality");
			InvokeRepeating("CheckVitality", 0f, 1f);
		}
	}

	public void CheckVitality()
	{
		labelEnergy.text = roleValue.Vitality.ToString();
		// Energy below the configured Healthcon threshold is drawn red, otherwise white.
		if (roleValue.Vitality < LocalData.mIns.config.Healthcon)
		{
			labelEnergy.color = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);
		}
		else
		{
			labelEnergy.color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);
		}
		// The bar fill is the vitality fraction, e.g. 30 of 120 gives 0.25.
		sliderEnergy.value = (float)roleValue.Vitality / (float)roleValue.MaxVitality;
	}

	/// <summary>
	/// Adds count, which may be negative, to the shared RoleValue and redraws at once instead of
	/// waiting for the next poll.
	/// </summary>
	public void ChangeVitality(int count)
	{
		if (roleValue != null)
		{
			roleValue.Vitality += count;
			CheckVitality();
		}
	}

	protected override void OnDragDropStart()
	{
		// The base drag start is not called, so in the BattleBefore state a drag leaves the card
		// where it is.
		if (BattleBeforeController.mIns.battleBeforeState != BattleBeforeState.BattleBefore)
		{
			if (mDragScrollView != null)
			{
				mDragScrollView.enabled = false;
			}
			if (mButton != null)
			{
				mButton.isEnabled = false;
			}
			else if (mCollider != null)
			{
				mCollider.enabled = false;
			}
			// Detaches the card from its grid or slot by reparenting it to the storage's
			// grandparent for the length of the drag.
			mTouchID = UICamera.currentTouchID;
			mParent = mTrans.parent;
			mRoot = NGUITools.FindInParents<UIRoot>(mParent);
			mGrid = NGUITools.FindInParents<UIGrid>(mParent);
			mTable = NGUITools.FindInParents<UITable>(mParent);
			mTrans.parent = BattleBeforeController.mIns.GetCurrentStorage().transform.parent.parent;
			Vector3 localPosition = mTrans.localPosition;
			// Zeroing z keeps the card on the same depth as its new parent.
			localPosition.z = 0f;
			mTrans.localPosition = localPosition;
			TweenPosition tweenPosition = GetComponent<TweenPosition>();
			if (tweenPosition != null)
			{
				tweenPosition.enabled = false;
			}
			SpringPosition springPosition = GetComponent<SpringPosition>();
			if (springPosition != null)
			{
				springPosition.enabled = false;
			}
			// Tells NGUI the hierarchy changed, and asks the old grid or table to close the gap
			// the card left.
			NGUITools.MarkParentAsChanged(base.gameObject);
			if (mTable != null)
			{
				mTable.repositionNow = true;
			}
			if (mGrid != null)
			{
				mGrid.repositionNow = true;
			}
		}
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		// The surface may be a slot, another card or nothing. Resetting mTouchID ends the drag.
		HeroPanContainer container = (surface ? surface.GetComponent<HeroPanContainer>() : null);
		mTouchID = int.MinValue;
		if (mCollider != null)
		{
			mCollider.enabled = true;
		}
		if (container != null)
		{
			// A drop on a slot applies the same friend rules as a tap, and a refused card returns
			// to storage.
			if (TeamController.mIns.currentTeamShow.roleValue.Count == 0 && isFriend)
			{
				DialogController.mIns.DialogControllerShow(10119, null, null, null);
				ChangeContainer(null);
			}
			else if (TeamController.mIns.currentTeamShow.heroListShow.CheckFriendCount() > 0 && isFriend)
			{
				ChangeContainer(null);
				DialogController.mIns.DialogControllerShow(10108, null, null, null);
			}
			else
			{
				// The slot's current occupant is read before moving in, then sent to storage, so a
				// slot never holds two cards.
				HeroPanShow occupant = container.HasHeroPanShow();
				ChangeContainer(container);
				if (occupant != null)
				{
					occupant.ChangeContainer(null);
				}
			}
		}
		else
		{
			// A drop on a card that sits in a slot swaps the two cards. A drop on a stored card or
			// on empty space returns this card to storage.
			HeroPanShow otherCard = (surface ? surface.GetComponent<HeroPanShow>() : null);
			if (otherCard != null && otherCard.mContainer != null)
			{
				if (TeamController.mIns.currentTeamShow.roleValue.Count == 0)
				{
					DialogController.mIns.DialogControllerShow(10018, null, null, null);
					ChangeContainer(null);
				}
				else if ((otherCard.mContainer != null && mContainer != null) || TeamController.mIns.currentTeamShow.heroListShow.CheckFriendCount() <= 0 || (TeamController.mIns.currentTeamShow.heroListShow.CheckFriendCount() > 0 && !isFriend) || (TeamController.mIns.currentTeamShow.heroListShow.CheckFriendCount() > 0 && isFriend == otherCard.isFriend) || BattleBeforeController.mIns.battleBeforeState != BattleBeforeState.Hire)
				{
					// Saves this card's slot before ChangeContainer overwrites mContainer. If this
					// card came from storage, hpc is null and the other card goes to storage. The
					// condition allows the swap when both cards are in slots, when
					// CheckFriendCount is zero, when this card is not a friend, when both cards
					// share friend status, or outside the Hire state.
					HeroPanContainer hpc = mContainer;
					ChangeContainer(otherCard.mContainer);
					otherCard.ChangeContainer(hpc);
				}
				else
				{
					DialogController.mIns.DialogControllerShow(10108, null, null, null);
					ChangeContainer(null);
				}
			}
			else
			{
				ChangeContainer(null);
			}
		}
	}

	public void ChangeContainer(HeroPanContainer hpc)
	{
		// The collider stays off until iTween calls OnComplete, so the card cannot be grabbed
		// while it moves.
		if (hpc != null)
		{
			GetComponent<Collider>().enabled = false;
			// Only CacheTeam changes here. HireController copies it into Team on confirm, and
			// Position comes from the slot.
			roleValue.CacheTeam = TeamController.mIns.currentTeamShow.teamID;
			roleValue.Position = hpc.position;
			LocalValue.mIns.CreatTeam(roleValue.Team);
			mContainer = hpc;
			mParent = hpc.transform;
			mTrans.parent = hpc.transform;
			if (mDragScrollView != null)
			{
				mDragScrollView.enabled = false;
				mDragScrollView.scrollView = null;
			}
			NGUITools.MarkParentAsChanged(base.gameObject);
			// Glides to the slot's origin over one second, then calls OnComplete on this object.
			iTween.MoveTo(base.gameObject, iTween.Hash("position", Vector3.zero, "time", 1f, "islocal", true, "oncomplete", "OnComplete"));
			BattleBeforeController.mIns.GetCurrentStorage().Reposition();
			SpringPosition springPosition = base.gameObject.GetComponent<SpringPosition>();
			if (springPosition != null)
			{
				// Removes any SpringPosition so it cannot pull against the iTween move.
				Object.Destroy(springPosition);
			}
		}
		else
		{
			// Back in storage, CacheTeam 0 means no team, and drag scrolling is reattached to the
			// storage's scroll view.
			roleValue.CacheTeam = 0;
			mContainer = null;
			mGrid = BattleBeforeController.mIns.GetCurrentStorage();
			base.transform.parent = mGrid.transform;
			if (mDragScrollView != null)
			{
				mDragScrollView.enabled = true;
				mDragScrollView.scrollView = mGrid.transform.parent.GetComponent<UIScrollView>();
			}
			NGUITools.MarkParentAsChanged(base.gameObject);
			if (mGrid != null)
			{
				mGrid.repositionNow = true;
			}
		}
		// Both branches end with a team view refresh.
		TeamController.mIns.currentTeamShow.UpdateTeamShow();
	}

	private void OnComplete()
	{
		GetComponent<Collider>().enabled = true;
	}

	private void OnDisable()
	{
		// Disabling the card destroys it, so cards must be rebuilt through Show.
		Object.Destroy(base.gameObject);
	}
}
