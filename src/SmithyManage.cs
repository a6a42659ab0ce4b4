/*
 * Panel for a production building that chooses a recipe, starts work and manages work in progress.
 * The panel shown depends on whether LocalValue.mIns.workingCompDic has an entry for this buildID.
 * With an entry, workingButtom shows the running product. Without one, beforeOperateButtom is
 * shown with a recipe list built from BuildinglistID. The chosen recipe sits in
 * highLightOperateRecipe, which UpdateMonsterResult uses for buffs and ExecuteWork sends as
 * productid. Starting, speeding up and cancelling change local state only on a "Success" reply;
 * otherwise a returned msgid is shown.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Pathfinding.Serialization.JsonFx;
public class SmithyManage : OperateBase {
    public BeforeOperateButtom beforeOperateButtom;
    public WorkingButtom workingButtom;
    public UILabel population;
    public GameObject recipeItem;
    public GameObject recipeGrid;
    /// <summary>
    /// Assigned by the first Show; only that call runs InitSortToggle.
    /// </summary>
    public static SmithyManage mIns = null;
    /// <summary>
    /// Recipe table cached from LocalData on first use.
    /// </summary>
    private List<OperateRecipe> orList;

    /// <summary>
    /// Redraws the panel in place at full scale with no opening animation; Collect and a successful
    /// cancel both come back through here.
    /// </summary>
    public override void ShowWithNoAnimation(ref BuildComponent bc){
        base.ShowWithNoAnimation (ref bc);

        Show (ref bc);
        transform.localScale = Vector3.one;

        gameObject.SetActive (true);
    }

    public override void Show(ref BuildComponent bc){
        if (mIns == null) {
            mIns = this;
            mIns = this;
            UIGrid g = grid.GetComponent<UIGrid>();
            InitSortToggle (ref g);
        }

        // All three button panels start hidden, so only the branch below turns one on.
        HideAllButtom ();
        mbc = bc;
        if (null == orList) {
            orList = LocalData.mIns.OperateRecipeList;
        }
        mBuildingInfo = bc.mBuildingInfo;
        title.text = MLocalization.instance.Get (bc.mBuildingInfo.BuildingName);
        // Buffs here use whichever recipe was highlighted before this call.
        UpdateMonsterResult ();
        // With a working entry, the running product is highlighted and the working panel is shown.
        // Otherwise the recipe list is rebuilt, and it highlights its first recipe.
        if (LocalValue.mIns.workingCompDic.ContainsKey (mBuildingInfo.buildID)) {
            highLightOperateRecipe = orList.Find (p => p.ProductID == LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].productID);
            workingButtom.Show (highLightOperateRecipe,ref mbc,BuffPr,BuffC,BuffR);
        } else {
            beforeOperateButtom.gameObject.SetActive (true);
            OperationRpe ();
        }
        InitMonsterOwn ();
        OperatingButtom.SetActive (false);
    }

    public void ShowWithAnimation(ref BuildComponent bc){
        Show (ref bc);
        ShowActive ();
    }

    /// <summary>
    /// Opens straight into monster swapping: like Show, but with no button panel chosen; Operating
    /// then lists movable monsters.
    /// </summary>
    public override void ShowFromInfo (ref BuildComponent bc)
    {
        HideAllButtom ();
        mbc = bc;
        if (null == orList) {
            orList = LocalData.mIns.OperateRecipeList;
        }
        mBuildingInfo = bc.mBuildingInfo;
        title.text = MLocalization.instance.Get (bc.mBuildingInfo.BuildingName);
        InitMonsterOwn ();
        UpdateMonsterResult ();

        ShowActive ();
        StartCoroutine(Operating ());
    }

    public void OperationRpe(){
        // Old entries are destroyed and detached. Destroy only takes effect at the end of the
        // frame, so detaching keeps them out of the reposition below.
        for (int i = 0; i < recipeGrid.transform.childCount; i++) {
            Destroy (recipeGrid.transform.GetChild (i).gameObject);
        }
        recipeGrid.transform.DetachChildren ();
        // Makes one entry per comma-separated ID, and "-1" gives a placeholder. For "101,-1,103"
        // three entries are made with the middle one empty, and 101 is highlighted and toggled on.
        string[] productIds = mBuildingInfo.BuildinglistID.Split (',');
        int count = productIds.Length;
        for (int i = 0; i < count; i++) {
            GameObject go = NGUITools.AddChild(recipeGrid, recipeItem);
            RecipeItem ri = go.GetComponent<RecipeItem> ();
            if (productIds [i] != "-1") {
                OperateRecipe or = orList.Find (p => p.ProductID == productIds [i]);
                ri.Init (or);
                // Only the first position can become highlighted, and only when it is not "-1".
                if (i == 0) {
                    highLightOperateRecipe = or;
                    go.GetComponent<UIToggle>().value = true;
                }
            } else {
                ri.Init ();
            }
        }
        recipeGrid.GetComponent<UIGrid> ().repositionNow = true;
    }

    public override void UpdateRecipe(OperateRecipe orpe){
        // The highlight is set first, so UpdateMonsterResult computes buffs for this recipe before
        // they reach beforeOperateButtom.
        highLightOperateRecipe = orpe;
        UpdateMonsterResult ();
        beforeOperateButtom.Show (mBuildingInfo,orpe,BuffPr,BuffC,BuffR,allLevel);
        base.UpdateRecipe (highLightOperateRecipe);
    }

    public override void RepositionGrid(){
        grid.GetComponent<UIGrid> ().repositionNow = true;
    }

    public void ReqOperationWorking(){
            // Does nothing unless beforeOperateButtom reports that work can start.
            if (beforeOperateButtom.canWorking) {
                if (mBuildingInfo.BuildingType == BuildType.Training) {
                    List<BuildingInfo> ownMonsters = LocalValue.mIns.monsterStorage.FindAll(
                                                         p => p.roleValue.homeID == mBuildingInfo.buildID
                                                     );
                    // For Training buildings the cap comes from dungeonCore at the heart
                    // building's level minus one, so level 1 reads entry 0. If any housed monster
                    // is at or above it, dialog 10032 must confirm before ExecuteWork runs.
                    BuildingInfo mo = ownMonsters.Find (p => p.Level >= LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel-1].Levellimit);
                    if (null != mo) {
                        DialogController.mIns.DialogControllerShow (10032,ExecuteWork,null,null,0,ItemType.Gem);
                    } else {
                        ExecuteWork (null);
                    }
                } else {
                    ExecuteWork (null);
                }
            }
    }

    /// <summary>
    /// The Hashtable is unused; the signature fits the confirm callback that DialogControllerShow
    /// takes.
    /// </summary>
    public void ExecuteWork(Hashtable ht){
        Hashtable htp = new Hashtable ();
        htp.Add("userid", LocalValue.mIns.playerID);
        htp.Add("buildid", mBuildingInfo.buildID);
        htp.Add ("productid", highLightOperateRecipe.ProductID);
        WebServer.mIns.LoadDBCode("produce","produce",htp,(string val)=>{
            Dictionary<string, object> dic = JsonReader.Deserialize<Dictionary<string, object>>(val);
            // The reply's "message" is itself an object; it is serialized again and read back to
            // reach megContext or msgid.
            if(dic.ContainsKey("message")){
                string dicStr = JsonWriter.Serialize(dic["message"]);
                Dictionary<string, object> ret = JsonReader.Deserialize<Dictionary<string, object>>(dicStr);
                if(ret.ContainsKey("megContext") && ret["megContext"].Equals("Success")){
                    // timeLeft and CDtime both take the recipe's Cdtime, and recordTime stores
                    // Time.realtimeSinceStartup when the reply arrives.
                    WorkingComp wc = new WorkingComp();
                    wc.productID = highLightOperateRecipe.ProductID;
                    wc.timeLeft = highLightOperateRecipe.Cdtime;
                    wc.ownID = mBuildingInfo.buildID;
                    wc.recordTime = Time.realtimeSinceStartup;
                    wc.CDtime = LocalData.mIns.OperateRecipeList.Find(p=>p.ProductID == wc.productID).Cdtime;
                    // An existing entry for this building is kept rather than replaced.
                    if(!LocalValue.mIns.workingCompDic.ContainsKey(wc.ownID)){
                        LocalValue.mIns.workingCompDic.Add(wc.ownID,wc);
                    }
                    mbc.SetOperatingSprite ();
                    // Resource costs go to ReapAndPay as negative amounts, then the item
                    // requirement is spent through PropCost.
                    LocalValue.mIns.ReapAndPay (-highLightOperateRecipe.GoldReq, -highLightOperateRecipe.IronReq, -highLightOperateRecipe.MagicReq, -highLightOperateRecipe.DiamondReq);
                    LocalValue.mIns.PropCost (highLightOperateRecipe.ItemReq, highLightOperateRecipe.ItemReqCount);
                    beforeOperateButtom.Hide ();
                    workingButtom.Show (highLightOperateRecipe,ref mbc,BuffPr,BuffC,BuffR);
                }else if(ret.ContainsKey("msgid")){
                    DialogController.mIns.DialogControllerShow (ret["msgid"]);
                }
            }

        });
    }

    public override IEnumerator Operating ()
    {
        // CanSwapMonster shows dialog 10029 and returns false while working; the pre-work panel
        // then stays and base.Operating makes no grid items.
        if(CanSwapMonster ()){
            beforeOperateButtom.Hide ();
        }
        StartCoroutine (base.Operating());
        yield return null;
    }

    private void HideAllButtom () {
        beforeOperateButtom.Hide ();
        workingButtom.gameObject.SetActive (false);
        OperatingButtom.gameObject.SetActive (false);
    }

    public void Collect () {
        // mbc.OperatingClick is called with a callback that redraws this panel through
        // ShowWithNoAnimation.
        workingButtom.Hide ();
        mbc.OperatingClick (OperatingClickCall);
    }

    public void OperatingClickCall(){
        ShowWithNoAnimation (ref mbc);
    }

    public void WorkingSpeedUp () {
        // The price is DiamonCost of the remaining time cast to int. The building must have a
        // working entry, because the dictionary indexer throws otherwise. Dialog 10027 then
        // confirms that price.
        int dia = LocalValue.mIns.DiamonCost ((int)(LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].LeftWorkingTime()));
        if (LocalValue.mIns.GemCanBuyWithDialog (dia)) {
            DialogController.mIns.DialogControllerShow (10027,WorkingSpeedUpReq,null,null,dia,ItemType.Gem);
        }
    }

    public void WorkingSpeedUpReq (Hashtable hashtable) {
        if (LocalValue.mIns.workingCompDic.ContainsKey (mBuildingInfo.buildID)) {
            Hashtable ht = new Hashtable ();
            ht.Add ("userid", LocalValue.mIns.playerID);
            ht.Add ("buildid", mBuildingInfo.buildID);
            WebServer.mIns.LoadDBCode("produce","fastFinish",ht,(string val)=>{
                Dictionary<string, object> dic = JsonReader.Deserialize<Dictionary<string, object>>(val);
                if(dic.ContainsKey("message")){
                    string dicStr = JsonWriter.Serialize(dic["message"]);
                    Dictionary<string, object> ret = JsonReader.Deserialize<Dictionary<string, object>>(dicStr);
                    if(ret.ContainsKey("megContext") && ret["megContext"].Equals("Success")){
                        // The charge is recomputed from the remaining time when the reply arrives,
                        // rather than reusing the price shown in the dialog.
                        LocalValue.mIns.ReapAndPay (0, 0, 0, -LocalValue.mIns.DiamonCost (
                            (int)(LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].LeftWorkingTime())));
                        // After timeLeft is set to 0, the building is updated and the working
                        // panel switches to its end button.
                        LocalValue.mIns.workingCompDic [mBuildingInfo.buildID].timeLeft = 0;
                        mbc.WorkingSpeedUp ();
                        workingButtom.WorkingEndButton ();
                    }else if(ret.ContainsKey("msgid")){
                        DialogController.mIns.DialogControllerShow(ret["msgid"]);
                    }
                }
            });

        }
    }

    public void CancelWorking () {
        // Dialog 10028 confirms before WorkingCancelWorkingReq sends the cancel.
        DialogController.mIns.DialogControllerShow (10028,WorkingCancelWorkingReq,null,null,0,ItemType.Gem);
    }

    public void WorkingCancelWorkingReq (Hashtable hashtable) {
        if (LocalValue.mIns.workingCompDic.ContainsKey (mBuildingInfo.buildID)) {
            Hashtable ht = new Hashtable ();
            ht.Add ("userid", LocalValue.mIns.playerID);
            ht.Add ("buildid", mBuildingInfo.buildID);
            WebServer.mIns.LoadDBCode("produce","cancel",ht,(string val)=>{
                Dictionary<string, object> dic = JsonReader.Deserialize<Dictionary<string, object>>(val);
                if(dic.ContainsKey("message")){
                    string dicStr = JsonWriter.Serialize(dic["message"]);
                    Dictionary<string, object> ret = JsonReader.Deserialize<Dictionary<string, object>>(dicStr);
                    if(ret.ContainsKey("megContext") && ret["megContext"].Equals("Success")){
                        mbc.CancelWorking ();
                        if(LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.buildID)){
                            // With the entry removed, ShowWithNoAnimation takes Show's non-working
                            // branch and rebuilds the recipe list.
                            LocalValue.mIns.workingCompDic.Remove(mBuildingInfo.buildID);
                        }
                        workingButtom.Hide ();
                        ShowWithNoAnimation (ref mbc);
                    }else if(ret.ContainsKey("msgid")){
                        DialogController.mIns.DialogControllerShow(ret["msgid"]);
                    }
                }
            });

        }
    }

    public override void Hide(){
        base.Hide ();
    }

    public override void SetWorkMonsters(){
        // base sends the slot layout. The recipe list is then rebuilt, and beforeOperateButtom
        // gets the buff totals held at this point.
        base.SetWorkMonsters ();
        OperatingButtom.gameObject.SetActive (false);
            OperationRpe (); 
        beforeOperateButtom.Show (mBuildingInfo,highLightOperateRecipe, BuffPr, BuffC, BuffR,allLevel);
    }

    public override bool CanSwapMonster(){
        // Swapping is refused while a working entry exists, and dialog 10029 is shown.
        bool ret = !LocalValue.mIns.workingCompDic.ContainsKey (mBuildingInfo.buildID);
        if(!ret)
            DialogController.mIns.DialogControllerShow (10029);
        return ret;
    }

    public void UpdateMonsterUpgrade(bool playVfx){
        // Redraws the slots and totals. With playVfx, the level-up effect is spawned under the
        // third slot (index 2) with life 3.0 and y 120.
        InitMonsterOwn ();
        UpdateMonsterResult ();
        if (playVfx) {
            Hashtable ht = new Hashtable();
            ht.Add("path",PathString.Component_Levelup_UIS);
            ht.Add("life",3.0f);
            ht.Add("parentTransform",upgradeMonsterItem[2].transform);
            ht.Add("y",120);
            StartCoroutine (PlayVfxManage.mIns.Play (ht));
        }
    }

    /// <summary>
    /// Sums the same as the base, but buffs come from the Test methods for the highlighted recipe's
    /// ProductID. They stay 0 when no recipe is highlighted.
    /// </summary>
    public override void UpdateMonsterResult(){
        BuffPr = 0;
        BuffC = 0;
        BuffR = 0;
        populationNum = 0;
        allLevel = 0;
        pr = 0;
        c = 0;
        r = 0;
        populationNum = 0;
        List<BuildingInfo> mList = LocalValue.mIns.monsterStorage.FindAll (p => p.roleValue.homeID == mBuildingInfo.buildID);
        foreach (var item in mList) {
            pr += item.MonsterProduce ();
            c += item.MonsterCreation ();
            r += item.MonsterResearch ();
            allLevel += item.Level;
            if (null != highLightOperateRecipe) {
                BuffPr += item.TestBuffChangeProduce (highLightOperateRecipe.ProductID);
                BuffC += item.TestBuffChangerCreation (highLightOperateRecipe.ProductID);
                BuffR += item.TestBuffChangerResearch (highLightOperateRecipe.ProductID);
            }
            populationNum += item.role.RolePopulation;
        }

        monsterPropert [0].text = MMtool.ColorToString (pr,BuffPr);
        monsterPropert [1].text = MMtool.ColorToString (c,BuffC);
        monsterPropert [2].text = MMtool.ColorToString (r,BuffR);
        totalLevel.text = allLevel.ToString ();
    }

}
