/*
 * Watches teams that are out in battle, asks the server for each finished team's gold, iron and
 * power bonus, and shows those rewards in a popup one team at a time. Start gathers the teams
 * already in battle, and TimePass polls them once a second. A finished team goes through
 * GetTeamReward, whose server reply becomes a three-item list passed to Show. Show queues the team
 * ID and its list, and ShowNext displays them only when the popup is idle. Confirming credits the
 * shown rewards to LocalValue, harvests the matching TeamShow and reverses the tween, whose finish
 * handler shows the next queued team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class OnlineRewardController: MonoBehaviour {


    public static OnlineRewardController mIns;
    public GameObject body;
    public UIButton buttonSure;
    /// <summary>
    /// Three reward slots, filled by index in the gold, iron, power order that GetTeamReward
    /// builds.
    /// </summary>
    public Reward[] reward = new Reward[3];
    /// <summary>
    /// The reward list now on screen; OnSureClick credits it and OnTweenFinish removes it from the
    /// queue by reference.
    /// </summary>
    private List<BattleReward> battleReward = new List<BattleReward>();
    private TeamShow currentTeamShow;
    private int currentTeamID;
    /// <summary>
    /// teamIDs and battleRewards form a queue kept in step: the same index holds one team's ID and
    /// its rewards.
    /// </summary>
    public List<int> teamIDs = new List<int>();
    public List<List<BattleReward>> battleRewards = new List<List<BattleReward>>();
    public UITweener tweener;
    public UILabel labelTeamNum;
    public UISprite[] heros = new UISprite[5];
    /// <summary>
    /// Set from the moment a team's popup opens until its closing tween finishes (or the object is
    /// disabled while it is open); while it is set, new rewards only wait in the queue.
    /// </summary>
    private bool isShow;
    public List<TeamValue> teamValue = new List<TeamValue>();
    void Awake()
    {
        mIns = this;
    }

    void Start()
    { 
        if (LocalValue.mIns.gameState == GameState.Normal)
        {
            EventDelegate.Add(buttonSure.onClick, OnSureClick); 

            foreach (var tv in LocalValue.mIns.teamValue)
            {
                if (tv.isInBattle)
                {
                    AddTeamValue(tv);
                }
            }
        }
    }

    public  void AddTeamValue(TeamValue tv)
    {
      teamValue.Add(tv);  
      InvokeRepeating("TimePass", 0, 1);
    }
    void  TimePass()
    {
        for (int i = 0; i < teamValue.Count; i++)
        {
            // Zero or less from IsInBattle marks the team as back. Stepping i back after a removal
            // keeps the next team from being skipped: with [A, B] and A done, i goes to -1 and the
            // next pass checks B at index 0.
            if (teamValue[i].IsInBattle() <=0)
            {
                GetTeamReward(teamValue[i].ID);
                teamValue.Remove(teamValue[i]);
                i--;
            }
        }
        if (teamValue.Count==0)
        {
            CancelInvoke("TimePass");
        }
    }

    public void GetTeamReward(int teamId)
    {
        Hashtable postData = new Hashtable();
        postData.Add("userid", LocalValue.mIns.playerID);
        postData.Add("team", teamId); WebServer.mIns.LoadDBCode("fight", "teamReturn", postData, ((val) =>
        {
            var data = JsonReader.Deserialize<Dictionary<string, object>>(val);
            if (data == null)
            {
                Debug.LogError("小王啊,又没有拿到reward啊" + val);
                return;
            }
            // The bonus is written back to JSON and read again to get a string-keyed dictionary.
            // It must hold GoldEtc, IronEtc and PowerEtc as integer text, or int.Parse throws.
            if (data.ContainsKey("bonus"))
            {
                var str = JsonWriter.Serialize(data["bonus"]);
                Dictionary<string, object> addInfo = JsonReader.Deserialize<Dictionary<string, object>>(str);
                var battleReward = new List<BattleReward>();
                if (addInfo != null)
                {

                    int addGold = int.Parse(addInfo["GoldEtc"].ToString());
                    BattleReward goldRes = new BattleReward();
                    goldRes.Type = ResType.Gold;
                    goldRes.Count = addGold;

                    int addIron = int.Parse(addInfo["IronEtc"].ToString());
                    BattleReward ironRes = new BattleReward();
                    ironRes.Type = ResType.Iron;
                    ironRes.Count = addIron;


                    int addPower = int.Parse(addInfo["PowerEtc"].ToString());
                    BattleReward powerRes = new BattleReward();
                    powerRes.Type = ResType.Spring;
                    powerRes.Count = addPower;


                    // ShowNext fills the reward slots by index, so this gold, iron, power order
                    // must match them.
                    battleReward.Add(goldRes);
                    battleReward.Add(ironRes);
                    battleReward.Add(powerRes);
                    Show(battleReward, teamId);
                }
                
            }
        }));
    }


    public void Show(List<BattleReward> re, int _teamID)
    {
        AudioManager.mIns.PlaySound(ESoundName.sound_uifight003);
        
        // Queue first so OnTweenFinish can find and remove this entry; if another popup is open,
        // ShowNext does nothing and the entry waits.
        teamIDs.Add(_teamID);
        battleRewards.Add(re);
        ShowNext(re, _teamID);
    }

   

    void ShowNext(List<BattleReward> re, int _teamID)
    {

        if (!isShow)
        {
            isShow = true;
            tweener.PlayForward();
            body.SetActive(true);
            currentTeamID = _teamID;
            battleReward = re;
            for (int i = 0; i < reward.Length; i++)
            {
                reward[i].Show(re[i]);
            }
            // Clears the team's in-battle flag in the shared team data once its reward is on
            // screen.
            var teamValue = LocalValue.mIns.teamValue.Find(p => p.ID == _teamID);
            if (teamValue != null)
            {
                teamValue.isInBattle = false; 
            }
            labelTeamNum.text = _teamID.ToString();
            var roles = BattleBeforeController.mIns.GetTeamList(_teamID);

            // Only as many roles as there are hero sprites get an icon; the rest are logged and
            // skipped.
            for (int i = 0; i < roles.Count; i++)
            {
                if (i >= heros.Length)
                {
                    Debug.LogError("有多余的好友英雄,找小王");
                    break;
                }
                heros[i].gameObject.SetActive(true);
                heros[i].spriteName = roles[i].role.RoleIconRes;
                heros[i].MakePixelPerfect();
            }
        }
    }

  

    void OnSureClick()
    {
        // A popup already closing has been credited; a second tap must not pay it again.
        if (tweener.direction == AnimationOrTween.Direction.Reverse)
        {
            return;
        }
        foreach (var res in battleReward)
        {
            if (res.Type == ResType.Gold)
            {
                LocalValue.mIns.gold += res.Count;
            }
            if (res.Type == ResType.Iron)
            {
                LocalValue.mIns.ore += res.Count;
            }
            if (res.Type == ResType.Spring)
            {
                LocalValue.mIns.spring += res.Count;
            }
        }

        foreach (var ts in BattleBeforeController.mIns.teamShow)
        {
            if (ts.teamID == currentTeamID)
            {
                ts.HarvestClick();
            }
        }
        Hide();
    }

    public void Hide()
    {
        tweener.PlayReverse();
        // Added as one-shot, so the handler runs for this closing tween only.
        EventDelegate.Add(tweener.onFinished, OnTweenFinish, true);
    }

    void OnTweenFinish()
    {
        isShow = false;
        // Drops the entry just shown, which came from the queue head, before the next one is
        // taken.
        teamIDs.Remove(currentTeamID);
        battleRewards.Remove(battleReward);
        foreach (var h in heros)
        {
            h.gameObject.SetActive(false);
        }
        if (battleRewards.Count > 0)
        {
            ShowNext(battleRewards[0], teamIDs[0]);
        }
        else
        {
            body.SetActive(false);
        }
    }

  
    void OnDisable()
    {
        // If the object is disabled while the popup is open or opening, the tween is rewound so it
        // starts from closed next time, and the popup counts as closed so the next reward shows.
        if (tweener.direction == AnimationOrTween.Direction.Forward)
        {
            tweener.ResetToBeginning();
            isShow = false;
        }
        body.SetActive(false);
    }
}
