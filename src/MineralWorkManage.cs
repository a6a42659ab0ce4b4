/*
 * Panel for a mineral-type building that reuses OperateBase's monster slots and adds a description
 * panel: when BuildingType is 2 mineralDes is shown with the buff totals, otherwise guardlDes is.
 * Show, ShowFromInfo and ShowHeart each bind mbc and mBuildingInfo, rebuild the five slots and the
 * totals, and then differ. Show shows the description panel. The other two start Operating, which
 * hides that panel and lists monsters that can be moved here. ShowHeart also takes the homeID
 * snapshot that Close later restores from.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Pathfinding.Serialization.JsonFx;

public class MineralWorkManage : OperateBase {

    public MineralDes mineralDes;
    public MineralDes guardlDes;
    /// <summary>
    /// Set by the first Show or ShowHeart call; only that first call runs InitSortToggle on the
    /// grid.
    /// </summary>
    public static MineralWorkManage mIns = null;

    public override void Show(ref BuildComponent bc){
        if (mIns == null) {
            mIns = this;
            UIGrid g = grid.GetComponent<UIGrid>();
            InitSortToggle (ref g);
        }
        mbc = bc;
        mBuildingInfo = bc.mBuildingInfo;
        title.text = MLocalization.instance.Get (bc.mBuildingInfo.BuildingName);
        // Highlights the recipe whose ProductID equals the building's BuildinglistID; stays null
        // when none matches.
        highLightOperateRecipe = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == mBuildingInfo.BuildinglistID);
        InitMonsterOwn ();
        UpdateMonsterResult ();
        OperatingButtom.gameObject.SetActive (false);

        ShowActive ();
        if (mBuildingInfo.BuildingType == 2) {
            guardlDes.gameObject.SetActive (false);
            mineralDes.Show (mBuildingInfo,BuffPr,BuffC,BuffR);
        } else {
            mineralDes.gameObject.SetActive (false);
            guardlDes.Show (mBuildingInfo,BuffPr,BuffC,BuffR);
        }
    }


    public override void ShowFromInfo(ref BuildComponent bc){
        mbc = bc;
        mBuildingInfo = bc.mBuildingInfo;
        title.text = MLocalization.instance.Get (bc.mBuildingInfo.BuildingName);
        InitMonsterOwn ();
        UpdateMonsterResult ();
        ShowActive ();
        StartCoroutine(Operating ());
    }


    public override IEnumerator Operating ()
    {
        if (mBuildingInfo.BuildingType == 2) {
            mineralDes.Hide ();
        } else {
            guardlDes.Hide ();
        }
        StartCoroutine (base.Operating ());
        yield return null;
    }

    public override void SetWorkMonsters(){
        base.SetWorkMonsters ();
        OperatingButtom.gameObject.SetActive (false);

        if (mBuildingInfo.BuildingType == 2) {
            guardlDes.gameObject.SetActive (false);
            mineralDes.Show (mBuildingInfo,BuffPr,BuffC,BuffR);
        } else {
            mineralDes.gameObject.SetActive (false);
            guardlDes.Show (mBuildingInfo,BuffPr,BuffC,BuffR);
        }
    }

    /// <summary>
    /// Sends the slot layout through OperateBase.SetWorkMonsters, skipping this class's button and
    /// description-panel changes.
    /// </summary>
    public void SetHeartWorkMonsters(){
        base.SetWorkMonsters ();
    }


    public void ShowHeart(ref BuildComponent bc){
        if (mIns == null) {
            mIns = this;
            UIGrid g = grid.GetComponent<UIGrid>();
            InitSortToggle (ref g);
        }
        mbc = bc;
        mBuildingInfo = bc.mBuildingInfo;
        title.text = MLocalization.instance.Get (bc.mBuildingInfo.BuildingName);
        InitMonsterOwn ();
        UpdateMonsterResult ();
        RecordMonsterHome ();
        ShowActive ();
        StartCoroutine(Operating ());
    }
}
