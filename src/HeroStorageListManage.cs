/*
 * Builds and runs the hero storage panel. HeroDragDropRoot exposes its transform through a static
 * root while it is enabled. HeroStorageListManage registers itself as mIns and opens when the show
 * button is clicked. It plays the panel animation, waits, then fills the grid with one HeroItem
 * per hero, padded with blanks to ten, and auto-selects the first hero. The scroll bar drives the
 * arrow sprites. The sort popup and SwitchSort install a comparison on the grid for one
 * reposition, then restore the horizontal sort.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class HeroDragDropRoot : MonoBehaviour
{
    static public Transform root;

    void OnEnable() { root = transform; }
    /// <summary>
    /// Cleared only if this instance still owns root, so another root enabled later is not wiped
    /// when this one is disabled.
    /// </summary>
    void OnDisable() { if (root == transform) root = null; }
}

public class HeroStorageListManage : MonoBehaviour
{
	public static HeroStorageListManage mIns = null;

	/// <summary>
	/// Five items fit in one visible row; scrolling, dragging and arrows only matter beyond that.
	/// </summary>
	private const int maxVisibleCountPerLine = 5;
	public GameObject body;
	public Transform heroDragDropRoot;
	public GameObject storageGrid;
	public GameObject item;

	public GameObject teamGrid;

	public GameObject buttonClose;
	public GameObject background;
	public GameObject sortSwitch;
	int heroCount;

	public Animation animation;
	public UIScrollView scrollView;
	public UIToggle toggle;
	public UIButton uiButtonShow;
	public HeroItem[] T1;
	public HeroItem[] T2;
	public HeroItem[] T3;
	public HeroItem[][] T;

	public HeroInfo heroInfo;
	public FightPop fightPop;

	private bool isAscendingSort = false;
	public HeroTeamButton[] heroTeamButton;
	public UIToggle[] buttonToggle;
	public UIScrollBar uiScrollBar;
	public UISprite spriteLeftArrow;
	public UISprite spriteRightArrow;

	public UIPopupList popupList;
	public UILabel currentText;
	[HideInInspector]
	public UIGrid mGrid;

	/// <summary>
	/// Assigned in Awake so mIns and mGrid exist before any Start or Show uses them.
	/// </summary>
	void Awake()
	{
		mIns = this;
		mGrid = storageGrid.GetComponent<UIGrid>();
	}

	void Start()
	{
		EventDelegate.Add(uiButtonShow.onClick, Show);
		EventDelegate.Add(uiScrollBar.onChange, OnScrollBarChange);
	}

	public void Show()
	{
		StartCoroutine(AnimationShow());
	}

	public int Team = 1;

	private IEnumerator AnimationShow()
	{
		CoverSceneMange.mIns.ExecuteOppositeDelegate(this.gameObject);
		body.SetActive(true);
		animation["pubPanel"].speed = 1;
		animation.Play("pubPanel");
		// The 0.3 s wait lets the opening animation play before the grid is built and sorted.
		yield return new WaitForSeconds(0.3f);
		HeroCastleStateController.mIns.castleState = CastleState.Rank;
		ShowStorage();
		UpdateDragScrollViewState();
		popupList.gameObject.SetActive(true);
		sortSwitch.SetActive(true);
		background.SetActive(true);
	}

	private void ShowStorage()
	{
		isAscendingSort = false;
		popupList.value = "ui_monster_10032";
		bool firstToggle = true;
		gameObject.SetActive(true);
		storageGrid.transform.parent.gameObject.SetActive(true);
		// The items of an earlier opening go first, so each opening shows one set.
		for (int i = 0; i < storageGrid.transform.childCount; i++)
		{
			storageGrid.transform.GetChild(i).gameObject.SetActive(false);
			Destroy(storageGrid.transform.GetChild(i).gameObject);
		}
		// Example: 3 heroes produce 3 hero items plus 7 blanks; 12 heroes produce 12 items and no
		// blanks.
		heroCount = LocalValue.mIns.roleValue.Count;
		for (int i = 0; i < heroCount; i++)
		{	
			GameObject gb = NGUITools.AddChild(storageGrid, item);
			HeroItem hi = gb.GetComponent<HeroItem>();
			RoleValue rv = LocalValue.mIns.roleValue[i];
			hi.Init(ref rv);
			hi.canDrag = false;
			if (firstToggle)
			{
				firstToggle = false;
				// Only the first real hero gets the delayed auto-select.
				StartCoroutine(DelayToggle(hi));
			}
		}
		int extraObjCount = 10 - heroCount;
		if (extraObjCount > 0)
		{
			for (int i = 0; i < extraObjCount; i++)
			{
				GameObject gb = NGUITools.AddChild(storageGrid, item);
				HeroItem hi = gb.GetComponent<HeroItem>();
				hi.Init();
				// Blank items have their collider disabled, so they can't be clicked or selected.
				hi.DisableCollider();
			}
		}
		// Reposition lays out the new children, and resetting the scroll bar sends the view back
		// to the start.
		storageGrid.GetComponent<MMUIGrid>().Reposition();
		uiScrollBar.value = 0;

	}

	IEnumerator DelayToggle(HeroItem hi)
	{
		// Stops when there are no heroes or the item holds no role data, so nothing is selected.
		if (LocalValue.mIns.roleValue.Count < 1)
			yield break;
		if (hi == null || hi.rv == null)
			yield break;
		// The 0.1 s delay lets the item finish setting up before it is toggled and clicked as if
		// the player chose it.
		yield return new WaitForSeconds(0.1f);
		hi.toggle.value = true;
		hi.OnClick();
	}
	public void Hide()
	{
		body.SetActive(false);
		background.SetActive(false);
		spriteLeftArrow.enabled = false;
		spriteRightArrow.enabled = false;
	}

	public void HideForUpgradeEtc()
	{
		storageGrid.transform.parent.gameObject.SetActive(false);
		teamGrid.transform.parent.gameObject.SetActive(false);
		spriteLeftArrow.enabled = false;
		spriteRightArrow.enabled = false;
		CompDetailGridContoller.mIns.Hide();
	}

	public void Close()
	{
		CompDetailGridContoller.mIns.Hide();
		// Plays the open animation backwards from its last frame, then hides once the clip's
		// length in seconds has passed.
		animation["pubPanel"].time = animation["pubPanel"].clip.length;
		animation["pubPanel"].speed = -1;
		animation.Play("pubPanel");
		Invoke("AnimationEndHide", animation["pubPanel"].time);
	}

	private void AnimationEndHide()
	{
		toggle.value = false;

		Hide();
		// Only the sub-panel matching the current castle state is hidden.
		if (HeroCastleStateController.mIns.castleState == CastleState.Evolution)
			HeroEvolutionController.mIns.Hide();
		else if (HeroCastleStateController.mIns.castleState == CastleState.Upgrade)
			HeroUpgradeController.mIns.Hide();
		else if (HeroCastleStateController.mIns.castleState == CastleState.SkillUpgrade)
			HeroSkillUpgradeController.mIns.Hide();
	}
	public void UpdateDragScrollViewState()
	{
		UIDragScrollView[] uds = storageGrid.GetComponentsInChildren<UIDragScrollView>();
		if (uds != null)
			for (int i = 0; i < uds.Length; i++)
			{
				// Drag scrolling is enabled for every item only when there are more than five
				// items.
				uds[i].enabled = uds.Length > maxVisibleCountPerLine ? true : false;
			}
	}

	void OnScrollBarChange()
	{
		// Example: with more than five heroes, a value of 0.005 shows only the right arrow, 0.995
		// only the left, and 0.5 both.
		if (heroCount <= maxVisibleCountPerLine)
		{
			spriteLeftArrow.enabled = false;
			spriteRightArrow.enabled = false;
		} else if (uiScrollBar.value < 0.01f)
		{
			spriteLeftArrow.enabled = false;
			spriteRightArrow.enabled = true;
		} else if (uiScrollBar.value > 0.99f)
		{
			spriteLeftArrow.enabled = true;
			spriteRightArrow.enabled = false;
		} else
		{
			spriteLeftArrow.enabled = true;
			spriteRightArrow.enabled = true;
		}
	}

	public void SetCurrentSelection()
	{
		if (popupList != null)
		{
			// The label is localized only when the popup marks its value as a key.
			currentText.text = (popupList.isLocalized ? MLocalization.instance.Get(popupList.value) : popupList.value);
			SortChange(popupList.value);
		}
	}

	public void SwitchSort()
	{
		// Flips the direction, then reapplies the current selection so the grid re-sorts at once.
		isAscendingSort = isAscendingSort ? false : true;
		SetCurrentSelection();
	}

	public virtual void OnEnable() { }

	//重写排序
	public void SortChange(string popupListValue)
	{
		// Each case matches a localization key from the popup; an unmatched value leaves the
		// grid's current sort in place.
		if (isAscendingSort)	//从小到大
		{
			switch (popupListValue)
			{
				case "ui_monster_10031":
					mGrid.onCustomSort = MMtool.SortHeroLvSmallestToLargest;
					break;
				case "ui_monster_10032":
					mGrid.onCustomSort = MMtool.SortHeroRankSmallestToLargest;
					break;

				case "ui_monster_10034":
					mGrid.onCustomSort = MMtool.SortHeroHPSmallestToLargest;
					break;

				case "ui_monster_10035":
					mGrid.onCustomSort = MMtool.SortHeroAttackSmallestToLargest;
					break;

				case "ui_monster_10036":
					mGrid.onCustomSort = MMtool.SortHeroDefenceSmallestToLargest;
					break;

			}
		} else//从大到小
		{

			switch (popupListValue)
			{
				case "ui_monster_10031":
					mGrid.onCustomSort = MMtool.SortHeroLvLargestToSmallest;
					break;
				case "ui_monster_10032":
					mGrid.onCustomSort = MMtool.SortHeroRankLargestToSmallest;
					break;
				case "ui_monster_10034":
					mGrid.onCustomSort = MMtool.SortHeroHPLargestToSmallest;
					break;

				case "ui_monster_10035":
					mGrid.onCustomSort = MMtool.SortHeroAttackLargestToSmallest;
					break;

				case "ui_monster_10036":
					mGrid.onCustomSort = MMtool.SortHeroDefenceLargestToSmallest;
					break;
			}
		}
		// The grid re-sorts on its next update, so the custom comparison must still be set at that
		// point.
		mGrid.repositionNow = true;
		StartCoroutine(ChangeGridDeafultSort());
	}
	public IEnumerator ChangeGridDeafultSort()
	{
		// Yielding a plain value resumes the coroutine one frame later, after the reposition has
		// used the custom sort. Later repositions then fall back to horizontal order.
		yield return 10;
		mGrid.onCustomSort = UIGrid.SortHorizontal;
	}
}
