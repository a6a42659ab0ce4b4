/*
 * Plays a monster's upgrade result. rBi is stepped toward the target Bi on a repeating timer: the
 * level and experience bar advance, and the six stat bars refresh on each level gained.
 * ShowFromMapBuildComp or ShowFromMonsterPub sets the close and can't-upgrade handlers, then Show
 * records rBi's starting stats, fills the skill, stars and bars, and schedules ProcessRiseExp.
 * When rBi matches Bi, the timer stops and UpdateContribution fills each fed monster's row and
 * shows Bi's final stats with mutation bonuses. Return hides the panel and picks the next panel by
 * Bi's hunger rate.
 */
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
									
public class MonsterUpgradeEndPanel : MonsterUIBase  {
    public MonsterUpgradePanelManager monsterUpgradePanelManager;
    public MonsterCantUpgradePanel monsterCantUpgradePanel;
    public monsterPorpertBar[] monsterPorpertBar;
    /// <summary>
    /// 喂食进度条monster列表
    /// </summary>
    public MonsterFoodContribution[] monsterFoodContribution;

    /// <summary>
    /// Takes the info by ref; Return passes the manager's own buildingInfo field.
    /// </summary>
    public delegate void CantUpgrade(ref BuildingInfo bi);

    public delegate void ShowCall(BuildingInfo rbi, BuildingInfo bi);


    [System.NonSerialized]
    public BuildingInfo rBi;                                //变化的Monster
    [System.NonSerialized]
    public BuildingInfo Bi;                                 //目标Monster

    /// <summary>
    /// Growth row for rBi's experience type at rBi's current level; its RoleExp times the role's
    /// RoleExpRate is the experience cap of that level.
    /// </summary>
    RoleGrowing roleGrowing = null;

    /// <summary>
    /// 属性列表
    /// </summary>
    int bHp;                                        //血量
    int bAtk;                                       //攻击
    int bDef;                                       //防守
    int bProduce;                                   //生产
    int bCreation;                                  //创作
    int bResearch;                                  //研发

    public UILabel skillName;
    public UISprite[] stars;
    public UILabel addLevel;
    /// <summary>
    /// 只有从全地图点击建筑升级，结束时的回调函数
    /// </summary>
    public ShowCall EndShowCall = null;
    /// <summary>
    /// Assigned by ShowFromMapBuildComp or ShowFromMonsterPub, matching the entry point that opened
    /// the panel.
    /// </summary>
    public CantUpgrade CantUpgradeCall = null;

    /// <summary>
    /// 在怪物酒馆，升级成功：点击屏幕后的响应
    /// </summary>
    public void Return()
    {
        gameObject.SetActive(false);
        // A hunger rate of 0.7 or less reopens the cleared feed list; 0.71 hands off to the
        // can't-upgrade panel instead.
        if (Bi.roleValue.HungerRate() <= 0.7f)
        {
            monsterUpgradePanelManager.ShowFeedListClear(ref monsterUpgradePanelManager.buildingInfo);
        }
        else
        {
            CantUpgradeCall(ref monsterUpgradePanelManager.buildingInfo);
        }
    }

    /// <summary>
    /// 更新等级，Exp
    /// </summary>
    public void ProcessRiseExp()
    {
        // Runs every 0.01 s. Below the target level the bar gains 0.01 per tick, so about 100
        // ticks per level.
        if (rBi.Level < Bi.Level)
        {
            // The += writes the slider itself, so the bar keeps growing across ticks until it
            // reaches 1.
            if ((expFill.silder.value += 0.01f) >= 1)
            {
                rBi.Level++;
                // Each new level starts from zero experience.
                rBi.roleValue.RoleExpCurr = 0;
                UpdatePropert();
                // Must follow Level++ so the cap shown below comes from the new level's row.
                UpdateRoleGrowing();
                expFill.silder.value = 0;
                expFill.InitExpLabelValue(rBi.Level, rBi.role.RoleLevelMax);
                exp.gameObject.SetActive(true);
                exp.text = rBi.roleValue.RoleExpCurr + "/" + roleGrowing.RoleExp * rBi.role.RoleExpRate;
                UpdateSilder();
            }
        }
        else if (rBi.Level == Bi.Level)
        {
            // At the target level the bar gains 0.02 per tick. Experience is read back from the
            // bar fraction and truncated: a cap of 500 at 0.3 gives 150.
            if (rBi.roleValue.RoleExpCurr < Bi.roleValue.RoleExpCurr)
            {
                expFill.silder.value += 0.02f;
                rBi.roleValue.RoleExpCurr = (int)(expFill.silder.value * roleGrowing.RoleExp * rBi.role.RoleExpRate);
                expFill.InitSildeValue((float)rBi.roleValue.RoleExpCurr / (float)(roleGrowing.RoleExp * rBi.role.RoleExpRate));
                UpdateSilder();
                // Once the target is reached or passed, experience is set exactly to Bi's value so
                // the bar and label end on Bi's numbers.
                if (rBi.roleValue.RoleExpCurr >= Bi.roleValue.RoleExpCurr)
                {
                    CancelInvoke("ProcessRiseExp");
                    rBi.roleValue.RoleExpCurr = Bi.roleValue.RoleExpCurr;
                    expFill.InitSildeValue((float)Bi.roleValue.RoleExpCurr / (float)(roleGrowing.RoleExp * rBi.role.RoleExpRate));
                    exp.gameObject.SetActive(true);
                    exp.text = rBi.roleValue.RoleExpCurr + "/" + roleGrowing.RoleExp * rBi.role.RoleExpRate;
                    // Contribution rows appear one second after the bar settles.
                    Invoke("UpdateContribution", 1f);
                }
            }
            else if (rBi.roleValue.RoleExpCurr > Bi.roleValue.RoleExpCurr)
            {
                Debug.LogWarning("计算错误");
                CancelInvoke("ProcessRiseExp");
            }
            else
            {
                CancelInvoke("ProcessRiseExp");
                Invoke("UpdateContribution", 1f);
            }
        }
        else
        {
            Debug.LogWarning("计算错误");
            CancelInvoke("ProcessRiseExp");
        }
    }


    /// <summary>
    /// 初始化面板
    /// </summary>
    /// <param name="rbi">发生变化的Monster</param>
    /// <param name="bi">变化目的的Monster</param>
    public override void Show(BuildingInfo rbi, BuildingInfo bi)
    {
        // Set before base.Show and the updates below, since all of them read these fields.
        rBi = rbi;
        Bi = bi;

        base.Show(rbi,bi);
        // The experience label stays hidden until a level is gained or the final value is reached.
        exp.gameObject.SetActive(false);
        UpdateRoleGrowing();
        // Must run before any UpdatePropert, because it sets the baselines the gains are measured
        // against.
        StartUpdatePropert();

        // Uses rBi's special skill ID to find the skill entry and shows its localized name.
        skillName.text = MLocalization.instance.Get(LocalData.mIns.skill.Find(p=> { return p.SkillID == rBi.role.RoleSpecialSkill; }).SkillName);
        UpdateSilder();
        // Back bars show Bi's final stats, while front bars start at rBi's, so the gap shows what
        // the upgrade adds.
        UpdateBackSilder();
        HideContributionItem();
        ShowActive();
        
        // Starts after 0.5 s and repeats until ProcessRiseExp cancels itself.
        InvokeRepeating("ProcessRiseExp", 0.5f, 0.01f);

    }
    /// <summary>
    /// 只有从全地图点击建筑升级，面板弹出时调用
    /// </summary>
    /// <param name="rbi"></param>
    /// <param name="bi"></param>
    public void ShowFromMapBuildComp(BuildingInfo rbi, BuildingInfo bi)
    {
        // Closing returns to the map, and Return's can't-upgrade path goes to the map variant of
        // that panel.
        Close = HideToMap;
        CantUpgradeCall = monsterCantUpgradePanel.ShowFromMapBuildComp;
        Show(rbi, bi);
    }

    public void ShowFromMonsterPub(BuildingInfo rbi, BuildingInfo bi)
    {
        // Same setup as the map entry, but routed back to the monster pub.
        Close = HideToMonsterPub;
        CantUpgradeCall = monsterCantUpgradePanel.ShowFromMonsterPub;
        Show(rbi, bi);
    }

    /// <summary>
    /// 更新monster对应属性的数据
    /// </summary>
    public void UpdateRoleGrowing()
    {
        // Re-run whenever rBi.Level changes, because the row depends on the level.
        roleGrowing = LocalData.mIns.RoleGrowingList.Find(p => { return p.ExpType == rBi.role.RoleExpType && p.RoleLevel == rBi.Level; });
    }

    /// <summary>
    /// 初始化monster属性
    /// </summary>
    public void StartUpdatePropert()
    {
        bHp = rBi.MonsterHp();
        bAtk = rBi.MonsterAtk();
        bDef = rBi.MonsterDef();
        bProduce = rBi.MonsterProduce();
        bCreation = rBi.MonsterCreation();
        bResearch = rBi.MonsterResearch();
        
        monsterPorpertBar[0].UpdateLevelUp(bHp.ToString());
        monsterPorpertBar[1].UpdateLevelUp(bAtk.ToString());
        monsterPorpertBar[2].UpdateLevelUp(bDef.ToString());
        // Bar indexes 3, 4 and 5 are produce, research and creation, in that order. These three
        // also pass their buff change to ColorToString.
        monsterPorpertBar[3].UpdateLevelUp(MMtool.ColorToString(bProduce,rBi.BuffChangeProduce()));
        monsterPorpertBar[4].UpdateLevelUp(MMtool.ColorToString(bResearch,rBi.BuffChangeResearch()));
        monsterPorpertBar[5].UpdateLevelUp(MMtool.ColorToString(bCreation,rBi.BuffChangeCreation()));

        // Stars reflect Bi's skill level, the value after the upgrade.
        UpdateStars(Bi.roleValue.specialSkilllv);
    }

    public void UpdatePropert()
    {
        int hp = rBi.MonsterHp();
        int atk = rBi.MonsterAtk();
        int def = rBi.MonsterDef();
        int produce = rBi.MonsterProduce();
        int creation = rBi.MonsterCreation();
        int research = rBi.MonsterResearch();

        // The second argument is the gain over the baseline taken in StartUpdatePropert.
        monsterPorpertBar[0].UpdateLevelUp(rBi.MonsterHp().ToString(),(hp - bHp).ToString());
        monsterPorpertBar[1].UpdateLevelUp(rBi.MonsterAtk().ToString(), (atk - bAtk).ToString());
        monsterPorpertBar[2].UpdateLevelUp(rBi.MonsterDef().ToString(), (def - bDef).ToString());
        monsterPorpertBar[3].UpdateLevelUp(MMtool.ColorToString(rBi.MonsterProduce(), rBi.BuffChangeProduce()), (produce - bProduce).ToString());
        monsterPorpertBar[4].UpdateLevelUp(MMtool.ColorToString(rBi.MonsterResearch(), rBi.BuffChangeResearch()), (research - bResearch).ToString());
        monsterPorpertBar[5].UpdateLevelUp(MMtool.ColorToString(rBi.MonsterCreation(), rBi.BuffChangeCreation()), (creation - bCreation).ToString());
    }


    /// <summary>
    /// Shows Bi's final stats. Here each bar's second value is the summed mutation bonus for that
    /// stat, not the gain since Show.
    /// </summary>
    public void MutationUpdatePropert()
    {
        int hp = Bi.MonsterHp();
        int atk = Bi.MonsterAtk();
        int def = Bi.MonsterDef();
        int produce = Bi.MonsterProduce();
        int creation = Bi.MonsterCreation();
        int research = Bi.MonsterResearch();
        
        int hmp = 0;
        int amp = 0;
        int dmp = 0;
        int pmp = 0;
        int rmp = 0;
        int cmp = 0;
        // Six passes over mutationDic, each adding up the entries whose type string names one
        // stat. Entries with any other type are ignored.
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleHpValue")
                hmp += item.Value.value;
        }
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleAttackValue")
                amp += item.Value.value;
        }
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleDefenseValue")
                dmp += item.Value.value;
        }
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleProduceValue")
                pmp += item.Value.value;
        }
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleResearchValue")
                rmp += item.Value.value;
        }
        foreach (var item in monsterUpgradePanelManager.mutationDic)
        {
            if (item.Value.type == "RoleCreationValue")
                cmp += item.Value.value;
        }

        monsterPorpertBar[0].UpdateLevelUp(hp.ToString(),hmp.ToString());
        monsterPorpertBar[1].UpdateLevelUp(atk.ToString(), amp.ToString());
        monsterPorpertBar[2].UpdateLevelUp(def.ToString(), dmp.ToString());
        monsterPorpertBar[3].UpdateLevelUp(MMtool.ColorToString(produce, Bi.BuffChangeProduce()), pmp.ToString());
        monsterPorpertBar[4].UpdateLevelUp(MMtool.ColorToString(research, Bi.BuffChangeResearch()), rmp.ToString());
        monsterPorpertBar[5].UpdateLevelUp(MMtool.ColorToString(creation, Bi.BuffChangeCreation()), cmp.ToString());
        MutationUpdateSilder();
    }

    public void MutationUpdateSilder()
    {
        // Each fraction is the stat over that role's maximum for it.
        monsterPorpertBar[0].InitSildeValue((float)Bi.MonsterHp() / (float)Bi.role.MaxHp());
        monsterPorpertBar[1].InitSildeValue((float)Bi.MonsterAtk() / (float)Bi.role.MaxAtk());
        monsterPorpertBar[2].InitSildeValue((float)Bi.MonsterDef() / (float)Bi.role.MaxDef());
        monsterPorpertBar[3].InitSildeValue((float)Bi.MonsterProduce() / (float)Bi.role.MaxProduce());
        monsterPorpertBar[4].InitSildeValue((float)Bi.MonsterResearch() / (float)Bi.role.MaxResearch());
        monsterPorpertBar[5].InitSildeValue((float)Bi.MonsterCreation() / (float)Bi.role.MaxCreation());
    }

    public void UpdateBackSilder()
    {
        // Back bars always use Bi's stats, so they stay fixed during the animation.
        monsterPorpertBar[0].InitBackSildeValue((float)Bi.MonsterHp() / (float)Bi.role.MaxHp());
        monsterPorpertBar[1].InitBackSildeValue((float)Bi.MonsterAtk() / (float)Bi.role.MaxAtk());
        monsterPorpertBar[2].InitBackSildeValue((float)Bi.MonsterDef() / (float)Bi.role.MaxDef());
        monsterPorpertBar[3].InitBackSildeValue((float)Bi.MonsterProduce() / (float)Bi.role.MaxProduce());
        monsterPorpertBar[4].InitBackSildeValue((float)Bi.MonsterResearch() / (float)Bi.role.MaxResearch());
        monsterPorpertBar[5].InitBackSildeValue((float)Bi.MonsterCreation() / (float)Bi.role.MaxCreation());
    }


    public void UpdateSilder()
    {
        // Front bars put rBi's current stats over Bi's role maxima and are redrawn after every
        // level gained.
        monsterPorpertBar[0].InitSildeValue((float)rBi.MonsterHp() /(float)Bi.role.MaxHp());
        monsterPorpertBar[1].InitSildeValue((float)rBi.MonsterAtk() / (float)Bi.role.MaxAtk());
        monsterPorpertBar[2].InitSildeValue((float)rBi.MonsterDef() / (float)Bi.role.MaxDef());
        monsterPorpertBar[3].InitSildeValue((float)rBi.MonsterProduce() / (float)Bi.role.MaxProduce());
        monsterPorpertBar[4].InitSildeValue((float)rBi.MonsterResearch() / (float)Bi.role.MaxResearch());
        monsterPorpertBar[5].InitSildeValue((float)rBi.MonsterCreation() / (float)Bi.role.MaxCreation());
    }

    public void UpdateStars( int lv)
    {
        int curLv = lv;
        // Two skill levels make one full star. For lv 7: count is 3, so stars 0 to 2 are full,
        // star 3 is a half star, and the rest are hidden.
        int count = curLv >> 1;
        for (int i = 0; i < count; ++i)
        {
            stars[i].gameObject.SetActive(true);
            stars[i].spriteName = "icon_skillstar2";
        }

        //奇数
        if (MMtool.IsOddNumber(curLv))
        {
            // With five or more full stars, no half star is drawn.
            if (count < 5)
            {
                stars[count].gameObject.SetActive(true);
                stars[count].spriteName = "icon_skillstar1";
                for (int i = count + 1; i < stars.Length; ++i)
                {
                    stars[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = count; i < stars.Length; ++i)
            {
                stars[i].gameObject.SetActive(false);
            }
        }

        // Shows how many skill levels the upgrade adds. For example, Bi at 6 and rBi at 4 gives
        // "+2".
        addLevel.text = "+" + (Bi.roleValue.specialSkilllv - rBi.roleValue.specialSkilllv).ToString();
    }


    /// <summary>
    /// 喂食进度条更新
    /// </summary>
    public void UpdateContribution()
    {
        // Rows line up with feedList by index. A fed monster whose buildID has a mutationDic entry
        // shows that entry's type and value; any other gets NoContribution.
        int count = monsterUpgradePanelManager.feedList.Count;
        for (int i = 0; i < count; i++)
        {
            if (monsterUpgradePanelManager.mutationDic.ContainsKey(monsterUpgradePanelManager.feedList[i].buildID))
            {
                monsterFoodContribution[i].Init(monsterUpgradePanelManager.feedList[i].role, 
                    monsterUpgradePanelManager.mutationDic[monsterUpgradePanelManager.feedList[i].buildID].type,
                    monsterUpgradePanelManager.mutationDic[monsterUpgradePanelManager.feedList[i].buildID].value);
            }
            else
            {
                monsterFoodContribution[i].NoContribution(monsterUpgradePanelManager.feedList[i].role);
            }
        }
        // Final stats with mutation bonuses are drawn after the rows.
        MutationUpdatePropert();
    }

    /// <summary>
    /// 隐藏贡献度物品的图标
    /// </summary>
    public void HideContributionItem()
    {
        // Called from Show, so rows from an earlier upgrade are hidden until UpdateContribution
        // refills them.
        foreach (var item in monsterFoodContribution)
        {
            item.gameObject.SetActive(false);
        }
    }
}
