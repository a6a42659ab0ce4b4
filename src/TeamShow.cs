/*
 * UI panel for one team slot, keyed by teamID. Show fills the hero heads by position and the
 * remaining battle time from a TeamValue, creating and registering an empty TeamValue when none
 * exists. The battle button checks energy and gold, then starts an online or offline attack
 * through BattleBeforeController. TimeCountDown refreshes the remaining time once per second and
 * makes the panel clickable again when it runs out. CanIBattle, CanIHire and CanIShowReGroup
 * derive button states from whether the team is in battle, has members, has harvested and the
 * pre-battle state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class TeamShow : MonoBehaviour
{
    public UILabel labelTimeLeft;//战斗剩余时间
    public GameObject isInBattleG;//是否战斗中
    public int teamID;//队伍ID
    public UIToggle toggle;//团队开关
    public GameObject spriteSelect;//选中小图片
    public GameObject heros;//呆在这个草丛中的英雄
    public UILabel labelNone;//空展板
    public HeroListShow heroListShow;
    public UIButton buttonBattle;
    public TweenAlpha tweenAlpha;
    public List<RoleValue> roleValue = new List<RoleValue>();
    public List<GameObject> listHero = new List<GameObject>();
    public List<UISprite> listSprite = new List<UISprite>();
    private TimeSpan timeSpan = new TimeSpan();
    public TeamValue teamValue = new TeamValue();
    void Start()
    {
        EventDelegate.Add(toggle.onChange, OnToggleChange);
        EventDelegate.Add(buttonBattle.onClick, OnBattleClick);
        BattleBeforeController.mIns.onStateChange += OnStateChange;
    }
    /// <summary>
    /// In the BattleBefore state the toggle is always clickable; in any other state, only a team
    /// that is not in battle stays clickable.
    /// </summary>
    private void OnStateChange(BattleBeforeState bs)
    {
        if (bs == BattleBeforeState.BattleBefore)
        {
            CanBeClick(true);
        }
        else
        {
            CanBeClick(!(teamValue.IsInBattle() > 0));
        }
    }
    /// <summary>
    /// Energy is checked before gold, and the first failure shows its dialog and stops. On success
    /// it starts the attack, plays the regroup and hire tweens forward if this is the current team,
    /// spends vitality, and disables the button until CheckIsShowBattleButton enables it again.
    /// </summary>
    private void OnBattleClick()
    {

        if (!IsEnergyEnough())
        {
            DialogController.mIns.DialogControllerShow(10118, null, null, null, 0, ItemType.Gem);
            return;
        }
        if (!IsMoneyEnough())
        {
            DialogController.mIns.DialogControllerShow(10117, null, null, null, 0, ItemType.Gem);
            return;
        }

        if ((byte)BattleBeforeController.mIns.battleType ==(byte)BattleType.Online)
        {
            BattleBeforeController.mIns.AttackOnline(this);
        }
        else
        {
            BattleBeforeController.mIns.AttackOffline(this);
        }
        if (TeamController.mIns.currentTeamShow == this)
        {
            TeamController.mIns.tweenerRegroupButton.PlayForward();
            TeamController.mIns.tweenerHireButton.PlayForward();
        }
        heroListShow.UseVitality();
        buttonBattle.enabled = false;
    }
    void OnEnable()
    {
        // Only the panel whose toggle is on becomes the current team and reloads its hero list
        // when enabled.
        if (toggle.value)
        {
            TeamController.mIns.currentTeamShow = this;
            roleValue = BattleBeforeController.mIns.GetTeamList(teamID);
            heroListShow.ShowTeamHeros(roleValue);
        }
    }
    void OnToggleChange()
    {
        // Selecting the toggle makes this the current team, refreshes the buttons, shows the team
        // and hides the hero controller; the select sprite follows the toggle value in every case.
        if (toggle.value && TeamController.mIns)
        {
            TeamController.mIns.currentTeamShow = this;
            CheckButtonToShow();
            TeamController.mIns.ShowTeam(teamID);
            HeroGoController.mIns.Hide();
        }
        spriteSelect.SetActive(toggle.value);
    }
    public void CheckButtonToShow()
    {
        // Each tween plays in reverse when its action is allowed and forward otherwise, matching
        // OnBattleClick, which plays both forward.
        if (CanIShowReGroup())
        {
            TeamController.mIns.tweenerRegroupButton.PlayReverse();
        }
        else
        {
            TeamController.mIns.tweenerRegroupButton.PlayForward();
        }

        if (CanIHire())
        {
            TeamController.mIns.tweenerHireButton.PlayReverse();
        }
        else
        {
            TeamController.mIns.tweenerHireButton.PlayForward();
        }
    }
    public void UpdateTeamShow()
    {
        // A team ID with no stored value gives null, which Show turns into a new empty team.
        TeamValue tv = LocalValue.mIns.teamValue.Find(p => p.ID == teamID);
        Show(tv);
    }
    /// <summary>
    /// 展示草丛
    /// </summary>
    /// <param name="tv"></param>
    public void Show(TeamValue tv)
    {
        // Team 1 is the default selection every time the panel is shown.
        toggle.value = teamID == 1 ? true : false;
        OnToggleChange();
        //如果传过来的参数为null，则显示空占位符
        if (tv == null)
        {
            // The new empty team is added to LocalValue, so later lookups by this ID find it.
            teamValue = new TeamValue();
            teamValue.ID = teamID;
            labelNone.enabled = true;
            heros.SetActive(false);
            // Assigning the new value to tv lets the block below fill the panel for the empty team
            // too.
            tv = teamValue;
            LocalValue.mIns.teamValue.Add(tv);
        }
        //显示已经找到的英雄
        if (tv != null)
        {
            teamValue = tv;
            heros.SetActive(true);
            roleValue = BattleBeforeController.mIns.GetTeamList(teamID);
            if (roleValue.Count > 0)
            {
                roleValue.Sort(SortByPosition);
                labelNone.enabled = false;
            }
            else
            {
                labelNone.enabled = true;
            }
            //显示英雄头像
            for (int i = 0; i < listHero.Count; i++)
            {
                // Slot i shows the hero whose Position is i + 1, and slots without one are hidden;
                // for example, positions 1 and 3 fill slots 0 and 2.
                RoleValue rv = roleValue.Find(p => p.Position == i + 1);
                if (rv != null)
                {
                    listHero[i].SetActive(true);
                    Role s = LocalData.mIns.role.Find(p => p.RoleID == rv.TypeID);
                    // The head sprite name is the role's icon resource name plus "_head".
                    listSprite[i].spriteName = s.RoleIconRes + "_head";
                }
                else
                {
                    listHero[i].SetActive(false);
                }
            }
            //计算时间啥的
            if (tv.IsInBattle() > 0)
            {
                isInBattleG.SetActive(true);
                // The IsInBattle value is taken as seconds. Substring(3, 5) of the hh:mm:ss text
                // keeps mm:ss, so 125 seconds gives 00:02:05 and shows 02:05.
                timeSpan = TimeSpan.FromSeconds(tv.IsInBattle());
                labelTimeLeft.text = timeSpan.ToString().Substring(3, 5);
                // Cancelling first keeps a single countdown running when Show is called again.
                CancelInvoke("TimeCountDown");
                InvokeRepeating("TimeCountDown", 0, 1);
            }
            else
            {
                isInBattleG.SetActive(false);
            }
        }
        CheckIsShowBattleButton();
    }

    public static int SortByPosition(RoleValue a, RoleValue b)
    {
        // Orders by ascending Position; equal positions compare as 0.
        if (a.Position < b.Position) { return -1; } if (a.Position > b.Position) { return 1; } return 0;
    }
    /// <summary>
    /// 战斗时间倒数
    /// </summary>
    private void TimeCountDown()
    {
        // While at least one second remained at the last tick, the time is recomputed from the
        // team value and rounded, not decremented. Once under a second, the countdown stops, the
        // in-battle marker hides and the panel becomes clickable again.
        if (timeSpan >= new TimeSpan(0, 0, 1))
        {
            timeSpan = TimeSpan.FromSeconds(Mathf.Round(teamValue.IsInBattle()));
            labelTimeLeft.text = timeSpan.ToString().Substring(3, 5);
        }
        else
        {
            CancelInvoke("TimeCountDown");
            isInBattleG.SetActive(false);
            if (CanIBattle())
            {
                tweenAlpha.PlayReverse();
            }
            CanBeClick(true);
        }
    }

    /// <summary>
    /// 从战斗结束界面回来就触发
    /// </summary>
    public void HarvestClick()
    {
        // Returning from the battle result clears the friend from the hero list and redraws the
        // team from stored data.
        if (CanIBattle())
        {
            tweenAlpha.PlayReverse();
        }
        heroListShow.ClearFriend();
        UpdateTeamShow();
    }

    void OnDisable()
    {
        // Disabling resets the selection to team 1 and rewinds the battle button tween if it was
        // set to play forward.
        toggle.value = teamID == 1 ? true : false;
        if (tweenAlpha.direction == AnimationOrTween.Direction.Forward)
        {
            tweenAlpha.ResetToBeginning();
        }
    }
    /// <summary>
    /// 外部强制刷新
    /// </summary>
    public void CheckIsShowBattleButton()
    {
        // The battle button is enabled only when the team can battle and the pre-battle state is
        // BattleBefore.
        if (CanIBattle() && BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.BattleBefore)
        {
            tweenAlpha.PlayReverse();
            buttonBattle.enabled = true;
        }
        else
        {
            tweenAlpha.PlayForward();
            buttonBattle.enabled = false;
        }
    }
    /// <summary>
    /// 判断战斗按钮是不是要显示
    /// </summary>
    /// <returns></returns>
    public bool CanIBattle()
    {
        // Battle is refused while the team is in battle, has no members, or has already harvested.
        if (teamValue.IsInBattle() > 0 || BattleBeforeController.mIns.GetTeamList(teamValue.ID).Count == 0 || teamValue.isHavest)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public bool CanIHire()
    {
        if (teamValue.IsInBattle() > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    public bool CanIShowReGroup()
    {
        // Regrouping is allowed only when the team is out of battle and the state is BattleBefore.
        if (teamValue.IsInBattle() <= 0 && BattleBeforeController.mIns.battleBeforeState == BattleBeforeState.BattleBefore)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Enabling only turns the toggle's collider on; disabling also hides the select sprite.
    /// </summary>
    public void CanBeClick(bool _is)
    {
        if (_is)
        {
            toggle.gameObject.collider.enabled = true;

        }
        else
        {
            toggle.gameObject.collider.enabled = false;
            spriteSelect.SetActive(_is);
        }
       
    }
    public bool IsMoneyEnough()
    {
        // Gold is enough when it is at least the configured WarMoney.
        if (LocalValue.mIns.gold >= LocalData.mIns.config.WarMoney)
        {
            return true;
        }
        return false;
    }
    public bool IsEnergyEnough()
    {
        List<RoleValue> listRv = BattleBeforeController.mIns.GetTeamList(teamID);
        // Friend heroes are exempt; any own hero with vitality below Healthcon blocks the battle,
        // and an empty team counts as having enough energy.
        foreach (var item in listRv)
        {
            //如果要攻击的团队中有活力不够的
            if (item.isFriend == false && item.Vitality < LocalData.mIns.config.Healthcon)
            {
                return false;
            }
        }
        return true;
    }
}
