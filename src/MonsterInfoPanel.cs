/*
 * Shows a monster's detail panel: header data from the base Show, six stat bars with a label and a
 * fill, two skill names and descriptions, and a star row for each skill's level. Each entry point
 * stores the caller it came from and sets the inherited Close callback to the matching return
 * method, so the base Hide knows where to go back. Show plays the open tween and
 * ShowWithNoAnimation does not, but both fill the same fields in the same order. ChangeShow steps
 * through the monster storage list, wrapping at either end, and redraws the panel for that
 * neighbour.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterInfoPanel : MonsterUIBase
{
    public monsterPorpertBar[] monsterPorpertBar;
    public UILabel skillAtkName;                            //性格技名字                              
    public UILabel skillAtkdes;                             //性格技描述 
    public UILabel skillProductionName;                     //特殊技能名字                 
    public UILabel skillProductiondes;                      //特殊技能描述   

    public UISprite[] leftStar;
    public UISprite[] rightStar;

    private OperateBase operateBase;

    private MonsterUpgradePanelManager monsterUpgradePanelManager;
    public static MonsterInfoPanel mIns = null;         //单例

    public override void Show(ref BuildingInfo bi)
    {
        // Opened from the map, so closing goes back there through HideToMap.
        Close = HideToMap;
        Show(bi);
    }

    public void ShowFromMonsterPub(ref BuildingInfo bi)
    {
        // The pub panel is deactivated here, and its list items destroy themselves on disable;
        // HideToMonsterPub later rebuilds them through the pub's Show.
        MonsterPubManager.mIns.HideNotShowGrid();
        Close = HideToMonsterPub;
        ShowWithNoAnimation(bi);
    }

    public void ShowFromMonsterWorkingSlectMonster(ref BuildingInfo bi, OperateBase ob)
    {
        // The caller is kept so HideToMonsterWorkingSlectMonster can reopen it with its own mbc.
        operateBase = ob;
        Close = HideToMonsterWorkingSlectMonster;
        ShowWithNoAnimation(bi);
    }

    public void ShowFromMonsterWorkingMain(ref BuildingInfo bi, OperateBase ob)
    {
        operateBase = ob;
        Close = HideToMonsterWorkingMain;
        ShowWithNoAnimation(bi);
    }

    public void ShowFromMonsterUpGradePanel(ref BuildingInfo bi, MonsterUpgradePanelManager mm)
    {
        // Kept for HideToMonsterUpgrade, which reopens the manager with its buildingInfo.
        monsterUpgradePanelManager = mm;
        Close = HideToMonsterUpgrade;
        ShowWithNoAnimation(bi); 
    }

    public void ShowFromPubMonsterUpGradePanel(ref BuildingInfo bi, MonsterUpgradePanelManager mm)
    {
        monsterUpgradePanelManager = mm;
        // Same kind of caller as ShowFromMonsterUpGradePanel, but the return path only deactivates
        // this panel and skips HideToMap.
        Close = HideToPubMonsterUpgrade;
        ShowWithNoAnimation(bi);
    }

    public void ShowFromPubMonsterEvolutionPanel(ref BuildingInfo bi, OperateBase ob)
    {
        operateBase = ob;
        Close = HideToPubEvolutinUpgrade;
        ShowWithNoAnimation(bi);
    }

    public void Show(BuildingInfo bi)
    {
        // The first panel to show becomes the static instance; later calls leave it unchanged.
        if(mIns == null)
        {
            mIns = this;
        }

        // Must run first: it sets mRole and mBi, which the skill lookups and star updates below
        // read.
        base.Show(ref bi);

        //设置数值信息
        monsterPorpertBar[0].InitLabelValue( bi.MonsterHp());      //体力条
        monsterPorpertBar[1].InitLabelValue(bi.MonsterAtk());      //攻击条
        monsterPorpertBar[2].InitLabelValue(bi.MonsterDef());
        // Bars 3 to 5 get text built by MMtool.ColorToString from the base value and its buff
        // change, not the plain number.
        monsterPorpertBar[3].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterProduce(), bi.BuffChangeProduce()));
        monsterPorpertBar[4].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterResearch(), bi.BuffChangeResearch()));
        monsterPorpertBar[5].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterCreation(), bi.BuffChangeCreation()));


        // Fill is the current value over the role maximum, cast to float so the ratio is not cut
        // off by integer division; e.g. HP 50 of max 200 gives 0.25.
        monsterPorpertBar[0].InitSildeValue(bi.MonsterHp() / (float)bi.role.MaxHp());      //体力条
        monsterPorpertBar[1].InitSildeValue(bi.MonsterAtk() / (float)bi.role.MaxAtk());      //攻击条
        monsterPorpertBar[2].InitSildeValue(bi.MonsterDef() / (float)bi.role.MaxDef());
        monsterPorpertBar[3].InitSildeValue(bi.MonsterProduce() / (float)bi.role.MaxProduce());
        monsterPorpertBar[4].InitSildeValue(bi.MonsterResearch() / (float)bi.role.MaxResearch());
        monsterPorpertBar[5].InitSildeValue(bi.MonsterCreation() / (float)bi.role.MaxCreation());

        //_id 性格技
        Skill sa = LocalData.mIns.skill.Find(p => p.SkillID == mRole.RoleSpecialSkill);
        skillAtkName.text = MLocalization.instance.Get(sa.SkillName);
        skillAtkdes.text = MLocalization.instance.Get(sa.SkillDescription);

        //passiveSkill 特殊技
        Skill sp = LocalData.mIns.skill.Find(p => p.SkillID == mBi.roleValue.passiveSkill);
        skillProductionName.text = MLocalization.instance.Get(sp.SkillName);
        skillProductiondes.text = MLocalization.instance.Get(sp.SkillDescription);

        UpdateStarLeft();
        UpdateStarRight();

        //activeTween
        ShowActive();
    }

    /// <summary>
    /// Same data fill as Show(BuildingInfo), but ends with BaseShowWithNoAnimation instead of the
    /// tween.
    /// </summary>
    public void ShowWithNoAnimation(BuildingInfo bi)
    {
        if (mIns == null)
        {
            mIns = this;
        }

        base.Show(ref bi);

        //设置数值信息
        monsterPorpertBar[0].InitLabelValue(bi.MonsterHp());      //体力条
        monsterPorpertBar[1].InitLabelValue(bi.MonsterAtk());      //攻击条
        monsterPorpertBar[2].InitLabelValue(bi.MonsterDef());
        monsterPorpertBar[3].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterProduce(), bi.BuffChangeProduce()));
        monsterPorpertBar[4].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterResearch(), bi.BuffChangeResearch()));
        monsterPorpertBar[5].IniLifeLabelValue(MMtool.ColorToString(bi.MonsterCreation(), bi.BuffChangeCreation()));

        monsterPorpertBar[0].InitSildeValue(bi.MonsterHp() / (float)bi.role.MaxHp());      //体力条
        monsterPorpertBar[1].InitSildeValue(bi.MonsterAtk() / (float)bi.role.MaxAtk());      //攻击条
        monsterPorpertBar[2].InitSildeValue(bi.MonsterDef() / (float)bi.role.MaxDef());
        monsterPorpertBar[3].InitSildeValue(bi.MonsterProduce() / (float)bi.role.MaxProduce());
        monsterPorpertBar[4].InitSildeValue(bi.MonsterResearch() / (float)bi.role.MaxResearch());
        monsterPorpertBar[5].InitSildeValue(bi.MonsterCreation() / (float)bi.role.MaxCreation());

        //_id 性格技
        Skill sa = LocalData.mIns.skill.Find(p => p.SkillID == mRole.RoleSpecialSkill);
        skillAtkName.text = MLocalization.instance.Get(sa.SkillName);
        skillAtkdes.text = MLocalization.instance.Get(sa.SkillDescription);

        //passiveSkill 特殊技
        Skill sp = LocalData.mIns.skill.Find(p => p.SkillID == mBi.roleValue.passiveSkill);
        skillProductionName.text = MLocalization.instance.Get(sp.SkillName);
        skillProductiondes.text = MLocalization.instance.Get(sp.SkillDescription);

        UpdateStarLeft();
        UpdateStarRight();

        //activeTween
        BaseShowWithNoAnimation();
        // Tells NGUI the hierarchy changed so the widgets refresh against their parent panel.
        NGUITools.MarkParentAsChanged(this.gameObject);
    }

    /// <summary>
    /// Draws the personality skill level as stars: each two levels give a full star, an odd
    /// remainder adds a half star, and later stars are hidden. E.g. level 5: all = 2, stars 0 and 1
    /// get icon_skillstar2, star 2 gets icon_skillstar1, stars 3 onward are hidden. Level 4: two
    /// full stars, stars 2 onward hidden.
    /// </summary>
    public  void UpdateStarLeft()
    {
        int lv = mBi.roleValue.specialSkilllv;
        int all = lv / 2;
        for (int i = 0; i < all; i++)
        {
            if (leftStar[i] != null)
            {
                leftStar[i].gameObject.SetActive(true);
                leftStar[i].spriteName = "icon_skillstar2";
            }
        }
        // A half star is placed only while all is below 5; with an odd level and all of 5 or more,
        // nothing else is changed here.
        if (MMtool.IsOddNumber(lv))
        {
            if (all < 5)
            {
                leftStar[all].gameObject.SetActive(true);
                leftStar[all].spriteName = "icon_skillstar1";

                for(int i= all+1;i<leftStar.Length;i++)
                {
                    leftStar[i].gameObject.SetActive(false);
                }
            }
        }else
        {
            for (int i = all; i < leftStar.Length; i++)
            {
                leftStar[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same star layout as UpdateStarLeft, driven by the passive skill level and drawn in the right
    /// row.
    /// </summary>
    public void UpdateStarRight()
    {
        int lv = mBi.roleValue.passiveSkillLv;
        int all = lv / 2;
        for (int i = 0; i < all; i++)
        {
            if (rightStar[i] != null)
            {
                rightStar[i].gameObject.SetActive(true);
                rightStar[i].spriteName = "icon_skillstar2";
            }
        }
        if (MMtool.IsOddNumber(lv))
        {
            if (all < 5)
            {
                rightStar[all].gameObject.SetActive(true);
                rightStar[all].spriteName = "icon_skillstar1";

                for (int i = all + 1; i < rightStar.Length; i++)
                {
                    rightStar[i].gameObject.SetActive(false);
                }
            }
            
        }
        else
        {
            for (int i = all; i < rightStar.Length; i++)
            {
                rightStar[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each of these return paths hides to the map first, then reopens the stored caller.
    /// </summary>
    public void HideToMonsterWorkingSlectMonster()
    {
        HideToMap();
        operateBase.ShowFromInfo(ref operateBase.mbc);
    }

    public void HideToMonsterWorkingMain()
    {
        HideToMap();
        operateBase.ShowWithNoAnimation(ref operateBase.mbc);
    }

    public void HideToMonsterUpgrade()
    {
        HideToMap();
        monsterUpgradePanelManager.ShowFromInfo(ref monsterUpgradePanelManager.buildingInfo);
    }

    public void HideToPubMonsterUpgrade()
    {
        // Deactivates without HideToMap, so the map's round buttons are not reopened and no close
        // tween plays.
        gameObject.SetActive(false);
        monsterUpgradePanelManager.ShowFromInfo(ref monsterUpgradePanelManager.buildingInfo);
    }

    public void HideToPubEvolutinUpgrade()
    {
        gameObject.SetActive(false);
        operateBase.ShowFromInfo(ref operateBase.mbc);
    }

    /// <summary>
    /// The panel's x position picks the direction: positive x moves to the previous monster,
    /// anything else to the next, wrapping at both ends. E.g. with 4 monsters, index 0 and x &gt; 0
    /// gives 3; index 3 and x &lt;= 0 gives 0.
    /// </summary>
    public override void ChangeShow()
    {
        gameObject.SetActive(false);
        bool more = gameObject.transform.localPosition.x > 0 ? true : false;

        List<BuildingInfo> bis = LocalValue.mIns.monsterStorage;
        // Position of the shown monster in the storage list, used as the start point for the step.
        int index = LocalValue.mIns.monsterStorage.IndexOf(mBi);

        int nextIndex = 0;
        if (more)
        {
            if (index == 0)
            {
                nextIndex = bis.Count - 1;
            }
            else
            {
                nextIndex = index - 1;
            }
        }
        else
        {
            if (index == bis.Count - 1)
            {
                nextIndex = 0;
            }
            else
            {
                nextIndex = index + 1;
            }
        }

        ShowWithNoAnimation(LocalValue.mIns.monsterStorage[nextIndex]);
    }
}
