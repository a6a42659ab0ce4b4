/*
 * Drives a ranking panel. Show plays the open animation, waits 0.5 s, and then requests data. The
 * first request fetches "rank"/"getAll" for the player from WebServer and builds a RankingList
 * from the JSON reply. The list is cached, so later opens skip the request. Only the personal
 * ranking is drawn; the other two tabs open dialog 10116 instead. Entry 0 of the ranking fills the
 * player's own header, and every later entry becomes a row in the scroll grid. Hide plays the
 * animation backwards and clears the panel when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System;

public class RankinglistController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used as the shared panel instance.
    /// </summary>
    public static RankinglistController mIns;
	public UILabel labelID;
    public UILabel labelIDValue;
	public UILabel labelNo_;
    public UILabel labelNo_Value;
	public UILabel labelName;
	public UILabel labelWinRate;
    public UILabel labelWinRateValue;
	public UILabel labelMM;
	public UILabel labelMMValue;
	public UILabel labelRemainingTime;
    public UILabel labelAwardTitle;
    public UILabel labelMainTitle;
	public List<UILabel> labelAwardList = new List<UILabel> ();
	public UIScrollView uiScrollView;
	public UIGrid uiGrid;
	public UIButton buttonPerson;
	public UIButton buttonSociety;
	public UIButton buttonFriend;
	public UIButton buttonClose;
	public UIButton buttonShow;
	public GameObject body;
	public UIScrollBar scrollBar;
	public UISprite spriteNO_;
	public UISprite spriteUp;
	public UISprite spriteDown;
    public UISprite spriteMainBackground;
    public UISprite spriteSelfInfoBackground;
    public UISprite spritePerson;
    public UISprite spriteSociety;
    public UISprite spriteFriend;
    public UISprite spriteDragon;
    /// <summary>
    /// Indexed by (int)RankingListType, so it needs an entry for each type value used.
    /// </summary>
    public List<RankingListColor> rankingListColor = new List<RankingListColor>();

    public UIPanel uiPanel;
    public UILabel labelPersonInfoName;
    public UIButton buttonBackground;
    public GameObject BlackBackground;
    public GameObject personInfo;
    public GameObject selfInfo;
    public GameObject rankinglistItemShowPrefab;
    public Animation animation;

    /// <summary>
    /// Set by OnButtonClick, always to the first cached list.
    /// </summary>
    private RankingList curRankingList;
    /// <summary>
    /// Cache of fetched lists. Once it holds an entry, RequestData draws from it instead of calling
    /// the server.
    /// </summary>
    private List<RankingList> rankingLists = new List<RankingList>();
    /// <summary>
    /// Row objects created by SetRankingListItem; ClearItems destroys them.
    /// </summary>
    private List<GameObject> rankingListItemShowObjs = new List<GameObject>();

	private bool isFirstLoad = true;
    private RankingListType rankingListType;

	// Use this for initialization
    void Awake()
    {
        mIns = this;
    }

    void Start()
    {
		// Connects the scroll bar and button events to their handlers; Start also empties the
		// cache.
		EventDelegate.Add (scrollBar.onChange, OnScrollBarChange);
		EventDelegate.Add (buttonPerson.onClick, OnButtonPersonClick);
		EventDelegate.Add (buttonSociety.onClick, OnButtonSocietyClick);
		EventDelegate.Add (buttonFriend.onClick, OnButtonFriendClick);
		EventDelegate.Add (buttonClose.onClick, Hide);
		EventDelegate.Add (buttonShow.onClick, Show);
        EventDelegate.Add(buttonBackground.onClick, HidePersonInfo);
        rankingLists.Clear();
    }

    public void ShowPersonInfo(string PersonInfoName, Vector3 position)
    {
    }

    public void HidePersonInfo()
    {
        personInfo.SetActive(false);
    }

	public void Show(){
        StartCoroutine(DelayShow());
	}

    IEnumerator DelayShow()
    {
        body.SetActive(true);
        BlackBackground.SetActive(true);
        // Speed 1 plays the clip forward; Hide uses -1 to play it back.
        animation["pubPanel"].speed = 1;
        animation.Play("pubPanel");
        yield return new WaitForSeconds(0.5f);
        RequestData();
    }

    /// <summary>
    /// Waits one frame, then plays the open animation forward.
    /// </summary>
    public IEnumerator AnimationShow()
    {
        yield return 1;
        animation["pubPanel"].speed = 1;
        animation.Play("pubPanel");
    }

    /// <summary>
    /// Called through Invoke from Hide once the reverse animation has had time to finish.
    /// </summary>
    public void AnimationEndHide()
    {
        HidePersonInfo();
        ClearItems();
        body.SetActive(false);
        BlackBackground.SetActive(false);
    }

    public void RequestData()
    {
        // A cached list is drawn again without a new request.
        if (rankingLists.Count > 0)
        {
            OnButtonClick(RankingListType.Person);
        }
        else
        {
            Hashtable para = new Hashtable();
            para.Add("userid", LocalValue.mIns.playerID);
            // The callback receives the reply text in _val, which is parsed as a JSON object.
            WebServer.mIns.LoadDBCode("rank", "getAll", para, _val =>
            {
                Dictionary<string, object> dic = JsonReader.Deserialize<Dictionary<string, object>>(_val);
                // If the reply has no "player" key, nothing is cached or drawn, so the next Show
                // requests again.
                if (dic.ContainsKey("player"))
                {
                    RankingList rankingList = new RankingList();
                    Dictionary<string, object> playerDic = dic["player"] as Dictionary<string, object>;
                    if (playerDic.ContainsKey("commonValue"))
                    {
                        Dictionary<string, object> commonValueDic = playerDic["commonValue"] as Dictionary<string, object>;
                        // Awards are read in the order first, secend, third. Missing keys are
                        // skipped, so the list can hold fewer than three, and SetSelfInfo fills
                        // only that many labels.
                        List<string> args = new List<string>();
                        //awardList
                        if (commonValueDic.ContainsKey("first"))
                        {
                            args.Add(commonValueDic["first"].ToString());
                        }
                        if (commonValueDic.ContainsKey("secend"))
                        {
                            args.Add(commonValueDic["secend"].ToString());
                        }
                        if (commonValueDic.ContainsKey("third"))
                        {
                            args.Add(commonValueDic["third"].ToString());
                        }
                        rankingList.awardList = args;
                    }
                    if (playerDic.ContainsKey("rankValue"))
                    {
                        //totalRankingList
                        IList list = playerDic["rankValue"] as IList;
                        // An entry is kept only if it has all five keys rank, id, name, winning
                        // and competitive. Other entries are dropped silently.
                        foreach (Dictionary<string, object> dicItem in list)
                        {
                            if (dicItem.ContainsKey("rank") && dicItem.ContainsKey("id")
                                && dicItem.ContainsKey("name") && dicItem.ContainsKey("winning")
                                && dicItem.ContainsKey("competitive"))
                            {
                                rankingList.totalRankingList.Add(dicItem);
                            }
                        }
                    }
                    rankingLists.Add(rankingList);
                    OnButtonClick(RankingListType.Person);
                }
            });
        }
	}

	public void Hide(){
		// Jumping to the clip's end with speed -1 plays it in reverse. The Invoke delay equals the
		// clip length, so the panel clears after the reverse play. Example: a 0.3 s clip hides the
		// panel after 0.3 s.
		animation ["pubPanel"].time = animation["pubPanel"].clip.length;
		animation ["pubPanel"].speed = -1;
		animation.Play ("pubPanel");
		Invoke ("AnimationEndHide", animation ["pubPanel"].time);
	}

    public void OnButtonClick(RankingListType rankingListType)
    {
        if (rankingListType == RankingListType.Person)
        {
            this.rankingListType = rankingListType;
            // Every tab that draws uses the first cached list.
            curRankingList = rankingLists[0];
            SetSelfInfo();
            SetRankingListItem();
            StartCoroutine(DelayScrollBar());
        }
        else
        {
            DialogController.mIns.DialogControllerShow(10116);
            return;
        }
    }

    /// <summary>
    /// Once the rows exist, the scroll bar is set near its top and the view position is refreshed,
    /// each after a 0.01 s wait.
    /// </summary>
    IEnumerator DelayScrollBar()
    {
        yield return new WaitForSeconds(0.01f);
        scrollBar.value = 0.001f;
        yield return new WaitForSeconds(0.01f);
        uiScrollView.UpdatePosition();
    }

    private void SetSelfInfo()
    {
        // Every colour here comes from the colour set that matches the current tab's index.
        spriteMainBackground.color = rankingListColor[(int)rankingListType].mainBackground;
        if (rankingListType != RankingListType.Friend)
        {
            spriteSelfInfoBackground.color = rankingListColor[(int)rankingListType].SelfInfoBackground;
            labelAwardTitle.color = rankingListColor[(int)rankingListType].labelColor;
            labelWinRate.color = rankingListColor[(int)rankingListType].labelColor;
            labelMM.color = rankingListColor[(int)rankingListType].labelColor;
            labelIDValue.color = rankingListColor[(int)rankingListType].labelNameColor;
            spriteDragon.color = rankingListColor[(int)rankingListType].dragonColor;
            selfInfo.transform.localPosition = new Vector3(0, 525, 0);
            for (int i = 0; i < curRankingList.awardList.Count; i++)
            {
                labelAwardList[i].text = curRankingList.awardList[i];
            }
            labelRemainingTime.text = curRankingList.remainingTime;
            // The first ranking entry is the player's own row. Its rank is also parsed as an int
            // to pick the medal, which throws if the text is not a whole number.
            labelIDValue.text = curRankingList.totalRankingList[0]["name"].ToString();
            labelNo_Value.text = curRankingList.totalRankingList[0]["rank"].ToString();
            labelMMValue.text = curRankingList.totalRankingList[0]["competitive"].ToString();
            int mmNO_ = int.Parse(curRankingList.totalRankingList[0]["rank"].ToString());
            if (rankingListType == RankingListType.Person)
            {
                spritePerson.color = rankingListColor[(int)rankingListType].mainBackground;
                spriteSociety.color = spriteFriend.color = rankingListColor[(int)RankingListType.Person].buttonUnselect;
                labelAwardTitle.text = MLocalization.instance.Get("phb_wj_wjjl");
                labelNo_.text = MLocalization.instance.Get("phb_wj_grpm");
                labelWinRate.text = MLocalization.instance.Get("phb_wj_sl");
                labelWinRateValue.text = curRankingList.totalRankingList[0]["winning"].ToString() + "%";
                SetSpriteNO(mmNO_);
            }
            else if (rankingListType == RankingListType.Society)
            {
                spriteSociety.color = rankingListColor[(int)rankingListType].mainBackground;
                spritePerson.color = spriteFriend.color = rankingListColor[(int)RankingListType.Person].buttonUnselect;
                labelAwardTitle.text = MLocalization.instance.Get("phb_gh_ghjl");
                labelNo_.text = MLocalization.instance.Get("phb_gh_ghpm");
                labelWinRate.text = MLocalization.instance.Get("phb_gh_cysl");
                labelWinRateValue.text = curRankingList.realyMemberNum + "/" + curRankingList.maxMemberNum;
                // The "guild" suffix selects the guild versions of the medal sprites.
                SetSpriteNO(mmNO_, "guild");
            }
            selfInfo.SetActive(true);
        }
        else
        {
            // The friend tab has no header: it is hidden, and only the tab button colours change.
            selfInfo.SetActive(false);
            spriteFriend.color = rankingListColor[(int)rankingListType].mainBackground;
            spriteSociety.color = spritePerson.color = rankingListColor[(int)RankingListType.Person].buttonUnselect;
        }
    }

    private void SetRankingListItem()
    {
        HidePersonInfo();
        ClearItems();
        List<Dictionary<string, object>> rankingListItems = curRankingList.totalRankingList;
        // The loop starts at 1 because entry 0 is already shown in the header.
        for (int i = 1; i < rankingListItems.Count; i++)
        {
            GameObject rankingListShowGo = Instantiate(rankinglistItemShowPrefab) as GameObject;
            rankingListItemShowObjs.Add(rankingListShowGo);
            RankingListItemShow rankingListShow = rankingListShowGo.GetComponent<RankingListItemShow>();
            // Rows alternate styles. Example: i = 1 gets "1" and i = 2 gets "2".
            string colorType = (i % 2 == 1) ? "1" : "2";
            rankingListShow.InitByType(rankingListItems[i], colorType, rankingListColor[(int)rankingListType].labelColor, rankingListType);
            rankingListShow.transform.parent = uiGrid.transform;
            rankingListShow.transform.localScale = new Vector3(1, 1, 1);
            
            if (rankingListType == RankingListType.Friend)
            {
                // Rows are 90 units apart. The friend tab starts higher because it has no header:
                // i = 1 is placed at y 765 there and at y 540 on the other tabs.
                rankingListShow.transform.localPosition = new Vector3(0, 855 - 90 * i, 0);
            }
            else
            {
                rankingListShow.transform.localPosition = new Vector3(0, 630 - 90 * i, 0);
            }
        }
    }

    private void ClearItems()
    {
        if (rankingListItemShowObjs.Count != 0)
        {
            for (int i = 0; i < rankingListItemShowObjs.Count; i++)
            {
                // Destroy takes effect at the end of the frame, so each row is deactivated first
                // to hide it at once.
                rankingListItemShowObjs[i].SetActive(false);
                Destroy(rankingListItemShowObjs[i]);
            }
            rankingListItemShowObjs.Clear();
        }
    }

    /// <summary>
    /// Ranks 1, 2 and 3 get the gold, silver and bronze medals; any other rank gets the ordinary
    /// one. Example: rank 2 with "guild" becomes "icon_medalsilverguild".
    /// </summary>
    private void SetSpriteNO(int NO_, string nameExtra = "")
    {
        if (NO_ == 1)
        {
            spriteNO_.spriteName = "icon_medalgold" + nameExtra;
        }
        else if (NO_ == 2)
        {
            spriteNO_.spriteName = "icon_medalsilver" + nameExtra;
        }
        else if (NO_ == 3)
        {
            spriteNO_.spriteName = "icon_medalbronze" + nameExtra;
        }
        else
        {
            spriteNO_.spriteName = "icon_medalordinary" + nameExtra;
        }
    }

    public void OnButtonPersonClick()
    {
        OnButtonClick(RankingListType.Person);
    }

    public void OnButtonSocietyClick()
    {
        OnButtonClick(RankingListType.Society);
    }

    public void OnButtonFriendClick()
    {
        OnButtonClick(RankingListType.Friend);
    }

	public void OnScrollBarChange(){
		HidePersonInfo ();

		// Below 0.01 only the down arrow shows, and above 0.99 only the up arrow. In between, both
		// show.
		if (scrollBar.value < 0.01f) {
			spriteUp.enabled = false;
			spriteDown.enabled = true;
		} else if (scrollBar.value > 0.99f) {
			spriteUp.enabled = true;
			spriteDown.enabled = false;
		} else {
			spriteUp.enabled = true;
			spriteDown.enabled = true;
		}
	}
}

[System.Serializable]
public class RankingListItem
{
    /// <summary>
    /// A row of five strings; the second constructor copies its arguments into them in order.
    /// </summary>
    public string ID;
    public string name;
    public string No_;
    public string winRate;
    public string mmValue;

    public RankingListItem()
    {

    }

    public RankingListItem(string ID, string name, string No_, string winRate, string mmValue)
    {
        this.ID = ID;
        this.name = name;
        this.No_ = No_;
        this.winRate = winRate;
        this.mmValue = mmValue;
    }
}

[System.Serializable]
public class RankingList
{
    /// <summary>
    /// Filled by RequestData. totalRankingList keeps the raw JSON dictionaries, with the player's
    /// own entry first.
    /// </summary>
    public List<string> awardList = new List<string>();
    public string maxMemberNum;
    public string realyMemberNum;
    public string remainingTime;
    public List<Dictionary<string, object>> totalRankingList = new List<Dictionary<string, object>>();
}

[System.Serializable]
public class RankingListColor
{
    /// <summary>
    /// One colour set per ranking tab, chosen by RankingListType index.
    /// </summary>
    public Color mainBackground;
    public Color SelfInfoBackground;
    public Color labelColor;
    public Color dragonColor;
    public Color monsterColor;
    public Color buttonUnselect;
    public Color labelNameColor;
}
