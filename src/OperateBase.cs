/*
 * Shared panel logic for buildings that house monsters: a monster in
 * LocalValue.mIns.monsterStorage belongs here when its roleValue.homeID equals
 * mBuildingInfo.buildID. The five slot items show those monsters by Position, and Operating fills
 * the grid with every other monster. Drags report through FeedListAdd and FeedListRemove, which
 * only rewrite homeID locally and recompute totals, while ReqOperationMonsters sends the layout to
 * the server. RecordMonsterHome snapshots homeIDs so FeedListRemove and Close can put monsters
 * back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Pathfinding.Serialization.JsonFx;

public class OperateBase : BaseAnimation {
    public UILabel title;
    public UILabel[] monsterPropert;
    public GameObject item;
    public GameObject grid;
    [HideInInspector]
    public BuildComponent mbc;

    /// <summary>
    /// Snapshot filled by RecordMonsterHome, matched to live monsters by buildID.
    /// </summary>
    public List<BuildingInfo> recordMonster = new List<BuildingInfo>();
    public List<UpgradeMonsterItem> upgradeMonsterItem;
    public UIScrollView scrollView;
    public GameObject OperatingButtom;
    public UILabel totalLevel;

    protected BuildingInfo mBuildingInfo;
    public OperateRecipe highLightOperateRecipe;
    [HideInInspector]
    public int pr,c,r,populationNum;
    [HideInInspector]
    public int allLevel;
    public int BuffPr,BuffC,BuffR;

    public virtual void ShowWithNoAnimation(ref BuildComponent bc){
        mAnimation.gameObject.transform.localScale = Vector3.one;
    }

    public virtual void Show(ref BuildComponent bc){
    }

    public virtual void ShowFromInfo(ref BuildComponent bc){
    }

    public virtual void Hide(){
        CompDetailGridContoller.mIns.Hide ();
        ShowInactive ();
    }

    public void Close () {
        // Restores homeIDs from the last snapshot before the panel closes.
        SetRecordMonsterHome ();
        CompDetailGridContoller.mIns.RoundButtonReOpen ();
        ShowInactive();
    }

	public virtual void InitMonsterOwn(){
        List<BuildingInfo> mList = LocalValue.mIns.monsterStorage.FindAll (p => p.roleValue.homeID == mBuildingInfo.buildID);
            // Needs at least five slot items. Slot i shows the monster whose Position is i+1, so
            // Position 3 goes to upgradeMonsterItem[2]. A slot with no match is initialised empty.
            for (int i = 0; i < 5; i++) {
                BuildingInfo bi = mList.Find (p => p.roleValue.Position == i+1);
                if (bi != null) {
                    upgradeMonsterItem [i].Init (ref bi);
                } else {
                    upgradeMonsterItem [i].Init ();
                }
                upgradeMonsterItem [i].ListADD = FeedListAdd;
                upgradeMonsterItem [i].ListRemove = FeedListRemove;
                upgradeMonsterItem [i].GridRefresh = RepositionGrid;
                upgradeMonsterItem[i].storageTransform = grid.transform;
                upgradeMonsterItem [i].storageScrollView = scrollView;
            upgradeMonsterItem [i].m_list = upgradeMonsterItem;
            }
    }

    public virtual void UpdateMonsterResult(){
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
            BuffPr += item.BuffChangeProduce ();
            BuffC += item.BuffChangeCreation ();
            BuffR += item.BuffChangeResearch ();
            populationNum += item.role.RolePopulation;
        }

        // monsterPropert needs at least three labels; each shows a base sum with its buff total
        // through MMtool.ColorToString.
        monsterPropert [0].text = MMtool.ColorToString (pr,BuffPr);
        monsterPropert [1].text = MMtool.ColorToString (c,BuffC);
        monsterPropert [2].text = MMtool.ColorToString (r,BuffR);
        totalLevel.text = allLevel.ToString ();
    }

    public virtual IEnumerator Operating ()
    {
            // When swapping is refused, no grid items are made and the tutorial trigger is
            // skipped.
            if (CanSwapMonster ()) {
                OperatingButtom.SetActive (true);
                yield return new WaitForSeconds (0.2f);
                int count = LocalValue.mIns.monsterStorage.Count;
                BuildingInfo[] newMosterStorage = LocalValue.mIns.monsterStorage.ToArray ();
                for (int i = 0; i < count; i++) {
                    // Lists every monster not housed here, whether it has another home or homeID
                    // 0.
                    if (newMosterStorage [i].roleValue.homeID != mBuildingInfo.buildID) {
                        GameObject go = NGUITools.AddChild (grid, item);
                        SmithyMonsterItem smi = go.GetComponent<SmithyMonsterItem> ();
                        smi.Init (ref newMosterStorage [i]);
                        smi.ListADD = FeedListAdd;
                        smi.ListRemove = FeedListRemove;
                        smi.GridRefresh = RepositionGrid;
                        smi.storageTransform = grid.transform;
                        smi.storageScrollView = scrollView;
                    smi.m_list = upgradeMonsterItem;
                    }
                }
            MissionManager.mIns.Trigger (ConditionType.ClickMosterPos, mbc.mBuildingInfo.TutorialType.ToString ());
        }
        yield return null;
    }

    public void RecordMonsterHome(){
        recordMonster.Clear ();
        // Replaces the snapshot with getShallowCopy() of every monster currently in storage.
        LocalValue.mIns.monsterStorage.ForEach (p => {
            recordMonster.Add(p.getShallowCopy());
        });
    }

    public void SetRecordMonsterHome(){
        List<BuildingInfo> lists = LocalValue.mIns.monsterStorage;
        foreach(BuildingInfo bi in lists){
            BuildingInfo homeMonsters = recordMonster.Find(p=> p.buildID == bi.buildID);
                if(null!=homeMonsters){
                    // There are two restore cases. With this building as 12: recorded 7 and live 9
                    // gives 7, and recorded 12 and live 0 gives 12. Recorded 7 and live 0 stays 0,
                    // because a homeless monster returns only if it was recorded here.
                    if (bi.roleValue.homeID != 0 && bi.roleValue.homeID != homeMonsters.roleValue.homeID) {
                        bi.roleValue.homeID = homeMonsters.roleValue.homeID;
                    } else if (bi.roleValue.homeID == 0 && bi.roleValue.homeID != homeMonsters.roleValue.homeID&&homeMonsters.roleValue.homeID == mBuildingInfo.buildID) {
                        bi.roleValue.homeID = homeMonsters.roleValue.homeID;
                    }
                }
        }
    }

    public void ReqOperationMonsters(){
        // Sends the layout only when the building has no working entry, or that entry's IsWorking
        // is false.
        if(!LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.buildID)||!LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].IsWorking()){
            Hashtable ht = new Hashtable ();
            ht.Add("userid", LocalValue.mIns.playerID);
            ht.Add("buildid", mBuildingInfo.buildID);
            string monsterStr = null;
            string positionStr = null;
            List<BuildingInfo> ownMonsters = LocalValue.mIns.monsterStorage.FindAll(
                                                 p => p.roleValue.homeID == mBuildingInfo.buildID
                                             );
            // Builds comma lists with a trailing comma: IDs 4 and 9 at positions 1 and 3 give
            // "4,9," and "1,3,". With no monsters both stay null.
            foreach (var item in ownMonsters) {
                monsterStr = monsterStr + item.buildID+",";
                positionStr = positionStr + item.roleValue.Position+",";
            }
            ht.Add("monster",monsterStr);
            ht.Add("place",positionStr);
            RecordMonsterHome();
            WebServer.mIns.LoadDBCode("produce","moveMonster",ht,(string val)=>{
                Dictionary<string, object> dic = JsonReader.Deserialize<Dictionary<string, object>>(val);
                // Each "mons" entry is serialized again and read back as a dictionary giving a map
                // cell (InletX, InletY) and the monster's OwnID.
                if (dic.ContainsKey("mons")){
                    string newPlaceStr = JsonWriter.Serialize(dic["mons"]);
                    Dictionary<string, object>[] newPlaceMons =  JsonReader.Deserialize<Dictionary<string, object>[]>(newPlaceStr);
                    for(int i=0;i<newPlaceMons.Length;i++){
                        int x = int.Parse(newPlaceMons[i]["InletX"].ToString());
                        int y = int.Parse(newPlaceMons[i]["InletY"].ToString());
                        int OwnID = int.Parse(newPlaceMons[i]["OwnID"].ToString());
                        BuildingInfo monster = ownMonsters.Find(p=>p.buildID == OwnID);
                        // A BuildComponent already holding this monster's buildID is recalled
                        // first; the monster is then added to buildingInfo and placed again.
                        BuildComponent currentHome = BuildComponent.BuildComponentList.Find(p=>p.mBuildingInfo.buildID == monster.buildID);
                        if(null!=currentHome){
                            currentHome.MonsterRecall();
                        }
                        LocalValue.mIns.buildingInfo.Add(monster);
                        // Place holds two integers split by '|'; for example "3|5" passes 3 and 5
                        // to InstialCompent on cell maps[x, y].
                        string[] positionToInt = monster.Place.Split('|');
                        MapController.mIns.maps[x, y].InstialCompent(ref monster,int.Parse(positionToInt[0]) , int.Parse(positionToInt[1]));
                    }
                    MissionManager.mIns.Trigger (ConditionType.ComponentHasMonster, mBuildingInfo.TutorialType.ToString ());

                }
                MMtool.NoHomeMonsterReCall();
            });
        }
    }

    public virtual void SetWorkMonsters(){
        ReqOperationMonsters ();
    }

    public virtual void FeedListAdd(ref BuildingInfo binfo){
        BuildingInfo bi = binfo;
        // Claims the passed-in monster for this building and refreshes the totals; nothing is sent
        // to the server here.
        bi.roleValue.homeID = mBuildingInfo.buildID;
        UpdateMonsterResult ();
}

    public virtual void FeedListRemove(ref BuildingInfo binfo){
        BuildingInfo bi = binfo;
            // Only monsters still in storage are reassigned, but the totals are recomputed either
            // way.
            if (bi!=null && LocalValue.mIns.monsterStorage.Contains(bi)) {
            BuildingInfo remoteMonsters = recordMonster.Find(p=>p.buildID == bi.buildID);
            // A monster recorded with another home goes back there; otherwise it becomes homeless.
            // With this building as 12, recorded 7 gives 7, while recorded 12 or no record gives
            // 0.
            if(null!=remoteMonsters&&remoteMonsters.roleValue.homeID!=mBuildingInfo.buildID){
                bi.roleValue.homeID = remoteMonsters.roleValue.homeID;
                Debug.Log ("111111111111===="+remoteMonsters.roleValue.homeID);
            }else{
                bi.roleValue.homeID = 0;
            }
            Debug.Log ("22222222222===="+bi.roleValue.homeID);

            }

        UpdateMonsterResult ();
    }

    public virtual void RepositionGrid(){
        // Sets NGUI's flag so the grid lays out its children again on its next update.
        grid.GetComponent<UIGrid> ().repositionNow = true;
    }

    /// <summary>
    /// Always true here; SmithyManage refuses while its building is working.
    /// </summary>
    public virtual bool CanSwapMonster(){
        return true;
    }

    public virtual void UpdateRecipe(OperateRecipe orpe){
        // Calls RefreshAddition on every slot; the recipe argument is not used at this level.
        upgradeMonsterItem.ForEach (p => p.RefreshAddition ());
    }
}
