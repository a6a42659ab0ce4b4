/*
 * Manages a slide-out bar that lists the trap buildings the player holds items for. Opening the
 * bar through Toggle fills the grid from the building table. When the closing tween finishes, the
 * entries are destroyed. While the bar is open, placing or cancelling a trap updates a matching
 * entry in place. Start sets the static mIns for outside callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrapBarController : BaseButtonBar {

    public static TrapBarController mIns;
    public GameObject emptyMonster;
    public override void Start()
    {
        mIns = this;
        base.Start();
        // DestoryChild runs when any tween finishes, opening or closing, so it checks the toggle
        // itself.
        EventDelegate.Add(mTweenPosition.onFinished, DestoryChild);   
    }

    public void Init()
    {
        bool isHave = false;
        List<BuildingInfo> list = LocalData.mIns.buildingInfoList.FindAll(p => p.BuildingType == BuildType.Trap);
        for(int i=0;i<list.Count;i++)
        {
            
            // A trap is listed only when its ItemID has an inventory entry with a positive count,
            // and each entry gets a copy of the BuildingInfo.
            if (LocalValue.mIns.dictPropItemValue.ContainsKey(list[i].ItemID) && LocalValue.mIns.dictPropItemValue[list[i].ItemID].ItemCount > 0)
            {
                GameObject go = NGUITools.AddChild(TrapGrid.gameObject,Prefab);
                CommodityBase butlistItem = go.GetComponent<CommodityBase>();
                butlistItem.Init(list[i].getCopy());
                isHave = true;
            }
        }
        // The empty placeholder shows only when no trap qualified.
        emptyMonster.SetActive(!isHave);
        TrapGrid.repositionNow = true;
    }

    public override void Toggle()
    {
        base.Toggle();
        if (toggle.value)
        {
            Init();
        }
    }

    public void DestoryChild()
    {
        if (!toggle.value)
        {
            // The count is read once; Unity's Destroy takes effect at the end of the frame, so
            // GetChild(i) still sees every child during the loop.
            int count = TrapGrid.transform.childCount;

            for (int i = 0; i < count; i++)
            {
                Destroy(TrapGrid.transform.GetChild(i).gameObject);
            }
        }
    }

    public void TrapBuiltCancel(BuildingInfo bi)
    {
        if (toggle.value)
        {
            int count = TrapGrid.gameObject.transform.childCount;

            for (int i = 0; i < count; i++)
            {
                Transform trans = TrapGrid.transform.GetChild(i);
                // A hidden entry is reused by initialising it with the cancelled building's info,
                // and only the first one found is restored.
                if (trans != null && !trans.gameObject.activeSelf)
                {
                    trans.GetComponent<CommodityBase>().Init(bi);
                    break;
                }
            }
        }
        GridReposition();
    }

    public void TrapBuilAffirm(BuildingInfo bi)
    {
        if (toggle.value)
        {
            int count = TrapGrid.gameObject.transform.childCount;

            for (int i = 0; i < count; i++)
            {
                Transform trans = TrapGrid.transform.GetChild(i);
                if (trans != null && trans.gameObject.activeSelf)
                {
                    CommodityBase buildingList = trans.GetComponent<CommodityBase>();
                    // Entries are matched by BuildingID, and only the first active match has its
                    // count refreshed.
                    if (buildingList != null && buildingList.mBuildingInfo.BuildingID == bi.BuildingID)
                    {
                        buildingList.UpdateNum();
                        break;
                    }
                }
            }
        }

        GridReposition();
    }
    public void GridReposition()
    {
        TrapGrid.repositionNow = true;
    }
}
