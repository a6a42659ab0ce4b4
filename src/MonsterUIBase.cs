/*
 * Base for monster panels: fills the shared header (population, name, level, frame, icon,
 * experience and hunger) and holds the Close callback that Hide invokes. Subclasses read the mRole
 * and mBi set by Show and assign Close to choose where hiding returns.
 */
using UnityEngine;

public class MonsterUIBase : DragChangeInfo
{
    public UILabel population, name, lv;

    public UISprite frame, icon;
    public UILabel exp;
    public monsterPorpertBar expFill;
    public monsterPorpertBar hunFill;


    protected Role mRole;
    protected BuildingInfo mBi;

    public delegate void CallBack();
    public CallBack Close;

    public virtual void Show(ref BuildingInfo bi)
    {
        mBi = bi;
        mRole = bi.roleValue.role;

        population.text = mRole.RolePopulation.ToString();
        name.text = MLocalization.instance.Get(mRole.RoleName);

        if (bi.MonsterEvolutionable())
        {
            // Monsters that can evolve show their evolution level with one localized suffix; the
            // rest show a different localized note.
            lv.text = "Lv." + bi.Level.ToString() + " (Lv" + mBi.role.RoleEvolutionLv + MLocalization.instance.Get("ui_monster_10040") + ")";
        }
        else
        {
            lv.text = "Lv." + bi.Level.ToString() + " (" + MLocalization.instance.Get("ui_monster_10041") + ")";         
        }

        frame.spriteName = "bg_hero" + mRole.RoleRank;
        icon.spriteName = mRole.RoleIconRes;

        expFill.InitSildeValue(bi.roleValue.ExpRate());
        //等级经验
        RoleGrowing rg = LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == mRole.RoleExpType
         && p.RoleLevel == mBi.Level);
        // Needed experience is the growing entry for this exp type and level times the role's
        // rate; e.g. RoleExp 100 and rate 2 gives "x/200".
        exp.text = mBi.roleValue.RoleExpCurr + "/" + rg.RoleExp * mRole.RoleExpRate;

        hunFill.InitSildeValue(bi.roleValue.HungerRate());
        // The label caps at 100% while the slider gets the raw rate.
        hunFill.InitLabelValue(string.Format("{0:0%}", Mathf.Min(bi.roleValue.HungerRate(), 1)));
       
        CompDetailGridContoller.mIns.MoveHide();
    }

    /// <summary>
    /// The header comes from recordBi, hunger from bi, and the level shows recordBi's level over
    /// bi's max level; mRole and mBi are not set here.
    /// </summary>
    public virtual void Show(BuildingInfo recordBi, BuildingInfo bi)
    {
        Role r = recordBi.roleValue.role;
            population.text = r.RolePopulation.ToString();
            name.text = MLocalization.instance.Get(r.RoleName);

            lv.text =  recordBi.Level.ToString() + "/" + bi.roleValue.role.RoleLevelMax;

            frame.spriteName = "bg_hero"+ r.RoleRank;
            icon.spriteName = r.RoleIconRes;

            expFill.InitSildeValue(recordBi.roleValue.ExpRate());


        hunFill.InitSildeValue(bi.roleValue.HungerRate());     
        hunFill.InitLabelValue(string.Format("{0:0%}", Mathf.Min(bi.roleValue.HungerRate(), 1)));
    }

    public void Hide()
    {
        // Close must already be assigned by a subclass entry point when Hide is called.
        Close();
    }


    public void PubUpgradeHide()
    {
        CompDetailGridContoller.mIns.MoveShow();
        ShowInactive();
    }

    public void HideToMap()
    {
        CompDetailGridContoller.mIns.RoundButtonReOpen();
        ShowInactive();
    }

    public void HideToMonsterPub()
    {
        CompDetailGridContoller.mIns.MoveShow();
        ShowInactive();
        HudManage.mIns.monsterPubManager.Show();
    }
}
