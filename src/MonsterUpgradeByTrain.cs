/*
 * Shows before-and-after levels for trained monsters with a level-up effect. Show hides every row,
 * fills one row per pair and has PlayVfx spawn the effect after 0.2 s. Hide and each new PlayVfx
 * destroy any earlier effects.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MonsterUpgradeByTrain : BaseAnimation {
    public GameObject vfx;
    public MonsterUpgradeByTrainItem[] monsterUpgradeByTrainItem;

    public List<GameObject> vfxList = new List<GameObject>();

    public void Show(List<BuildingInfo> leftList,List<BuildingInfo> rightList){
        foreach (MonsterUpgradeByTrainItem item in monsterUpgradeByTrainItem) {
            item.gameObject.SetActive (false);
        }

        // Pairs leftList[i] with rightList[i], so rightList and the row array must be at least as
        // long as leftList.
        for (int i = 0,c = leftList.Count ; i <c ; i++) {
            monsterUpgradeByTrainItem[i].Init(leftList[i],rightList[i]);
        }

        ShowActive ();

        StartCoroutine (PlayVfx ());
    }

    public IEnumerator PlayVfx() {
        ClearVfxList ();
        yield return new WaitForSeconds(0.2f);
        GameObject go = NGUITools.AddChild(vfx,Resources.Load (PathString.Component_Levelup_UIS) as GameObject );
        vfxList.Add (go);
    }

    public void Hide(){
        ShowInactive ();
        ClearVfxList ();
    }

    public void ClearVfxList(){
        for (int i = 0,c =vfxList.Count ; i < c; i++) {
            Destroy (vfxList[i]);
        }
        vfxList.Clear ();
    }
}
