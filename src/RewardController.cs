/*
 * Shows a vertical list of reward rows one at a time. RewardShow stops any list still appearing,
 * destroys the old rows and starts the Show coroutine. Show adds a row from Prefab for the single
 * prop item, each listed prop and each hero or monster, then for diamonds, gold, ore and spring
 * when each is above zero, waiting delayTime between rows. Currency rows are labeled by soleID,
 * which OpenName can turn into a building name. The static mIns is set in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class RewardController : MonoBehaviour
{
    public GameObject Prefab;
    public static RewardController mIns;
    /// <summary>
    /// Y is the local height of the first row, and gap is the distance added for each later row.
    /// </summary>
    public float Y;
    /// <summary>
    /// The number of seconds to wait after a row before the next one appears.
    /// </summary>
    public float delayTime =1f;
    public float gap = 170;
    public void Start()
    {
        mIns = this;
    }



    IEnumerator Show(int dia, int gold, int ore, int spring, List<HeroOrMonsterAwardValue> listHeroOrMonsterAwardValue,string soleID = "0", Dictionary<string, object> item = null, List<PropItemValue> listPropItemValue = null)
    {
       // cout is the index of the next row to place, and only rows actually created advance it, so
       // a skipped item leaves no gap. With Y = 0 and gap = 170, three rows sit at heights 0, 170
       // and 340.
       int cout = 0;
        int ID = 0;
        // The single item dictionary must hold ItemID and Num; Num is read through ToString and
        // int.Parse, so either a number or a numeric string works.
        if (item != null)
        {
            string itemID = item["ItemID"].ToString();
            int num = int.Parse(item["Num"].ToString());
            // Ids unknown to dictPropItem are skipped without creating a row.
            if (LocalData.mIns.dictPropItem.ContainsKey(itemID))
            {
                GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
                RewardItem ri = go.GetComponent<RewardItem>();
                PropItem _item = LocalData.mIns.dictPropItem[itemID];
                ri.icon.gameObject.SetActive(true);
                ri.monsterIcon.gameObject.SetActive(false);
                ri.monsterback.gameObject.SetActive(false);
                ri.icon.spriteName = _item.Icon;
                ri.tip.text = MLocalization.instance.Get("ui_bonus_10009");
                // The count label shows the item name, three spaces and the amount.
                ri.num.text = _item.ItemName + "   " + num.ToString();
                go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
                go.SetActive(true);
                cout++;
                yield return new WaitForSeconds(delayTime);
            }
        }
        if (listPropItemValue != null&&listPropItemValue.Count>0)
        {
            for (int i = 0; i < listPropItemValue.Count; i++)
            {
                string itemID = listPropItemValue[i].ItemID;
                int num = listPropItemValue[i].ItemCount;
                if (LocalData.mIns.dictPropItem.ContainsKey(itemID))
                {
                    GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
                    RewardItem ri = go.GetComponent<RewardItem>();
                    PropItem _item = LocalData.mIns.dictPropItem[itemID];
                    ri.icon.gameObject.SetActive(true);
                    ri.monsterIcon.gameObject.SetActive(false);
                    ri.monsterback.gameObject.SetActive(false);
                    ri.icon.spriteName = _item.Icon;
                    ri.tip.text = MLocalization.instance.Get("ui_bonus_10009");
                    ri.num.text = _item.ItemName + "   " + num.ToString();
                    go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
                    go.SetActive(true);
                    cout++;
                    yield return new WaitForSeconds(delayTime);
                }
            }
        }
         if (listHeroOrMonsterAwardValue != null)
         {
             for (int i = 0; i < listHeroOrMonsterAwardValue.Count; i++)
             {
                // The award id must match a Role in LocalData, because the found role is used
                // without a null check.
                Role role = LocalData.mIns.role.Find(p => p.RoleID == listHeroOrMonsterAwardValue[i].id);
                GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
                RewardItem ri = go.GetComponent<RewardItem>();
                ri.icon.gameObject.SetActive(false);
                ri.monsterIcon.gameObject.SetActive(true);
                ri.monsterback.gameObject.SetActive(true);
                ri.monsterIcon.spriteName = role.RoleIconRes;
                ri.monsterback.spriteName = MMtool.FrameType(role);
                // Type 1 gets the ui_bonus_10004 tip, and any other type gets ui_bonus_10010.
                ri.tip.text = listHeroOrMonsterAwardValue[i].Type ==1 ?MLocalization.instance.Get("ui_bonus_10004") : MLocalization.instance.Get("ui_bonus_10010");
                ri.num.text = MLocalization.instance.Get( role.RoleName);
                go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
                go.SetActive(true);
                cout++;
                yield return new WaitForSeconds(delayTime);
             }
         }
        if (dia > 0)
        {
            GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
            RewardItem ri = go.GetComponent<RewardItem>();
            ri.icon.gameObject.SetActive(true);
            ri.monsterIcon.gameObject.SetActive(false);
            ri.monsterback.gameObject.SetActive(false);
            ri.icon.spriteName = "icon_boxgem";
            // soleID selects the tip: "0" gives the generic diamond text, a number such as "12"
            // names a building through OpenName(12), and any other text is shown as it is. The
            // gold, ore and spring rows repeat this choice with their own generic text.
            if (soleID == "0")
            {
                ri.tip.text = MLocalization.instance.Get("ui_bonus_10005");
            }
            else if (  int.TryParse(soleID,out ID))
            {
                ri.tip.text = OpenName(ID);
            }
            else
            {
                ri.tip.text = soleID;
            }
            // Amounts are shown with a plus sign, so dia = 50 gives +50.
            ri.num.text ="+"+ dia.ToString();
            go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
            go.SetActive(true);
            cout++;
            yield return new WaitForSeconds(delayTime);
        }
        if (gold > 0)
        {
            GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
            RewardItem ri = go.GetComponent<RewardItem>();
            ri.icon.gameObject.SetActive(true);
            ri.monsterIcon.gameObject.SetActive(false);
            ri.monsterback.gameObject.SetActive(false);
            ri.icon.spriteName = "icon_boxgold";
            if (soleID == "0")
            {
                ri.tip.text = MLocalization.instance.Get("ui_bonus_10001");
            }
            else if (int.TryParse(soleID, out ID))
            {
                ri.tip.text = OpenName(ID);
            }
            else
            {
                ri.tip.text = soleID;
            }
            ri.num.text = "+" + gold.ToString();
            go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
            go.SetActive(true);
            cout++;
            yield return new WaitForSeconds(delayTime);
        }
        if (ore > 0)
        {
            GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
            RewardItem ri = go.GetComponent<RewardItem>();
            ri.icon.gameObject.SetActive(true);
            ri.monsterIcon.gameObject.SetActive(false);
            ri.monsterback.gameObject.SetActive(false);
            ri.icon.spriteName = "icon_boxiron";
            if (soleID == "0")
            {
                ri.tip.text = MLocalization.instance.Get("ui_bonus_10002");
            }
            else if (int.TryParse(soleID, out ID))
            {
                ri.tip.text = OpenName(ID);
            }
            else
            {
                ri.tip.text = soleID;
            }
            ri.num.text = "+" + ore.ToString();
            go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
            go.SetActive(true);
            cout++;
            yield return new WaitForSeconds(delayTime);
        }
        if (spring > 0)
        {
            // Spring is the last row, so it neither advances cout nor waits afterwards.
            GameObject go = NGUITools.AddChild(this.gameObject, Prefab);
            RewardItem ri = go.GetComponent<RewardItem>();
            if (soleID == "0")
            {
                ri.tip.text = MLocalization.instance.Get("ui_bonus_10003");
            }
            else if (int.TryParse(soleID, out ID))
            {
                ri.tip.text = OpenName(ID);
            }
            else
            {
                ri.tip.text = soleID;
            }
            ri.icon.gameObject.SetActive(true);
            ri.monsterIcon.gameObject.SetActive(false);
            ri.monsterback.gameObject.SetActive(false);
            ri.icon.spriteName = "icon_boxmagic";
            ri.num.text = "+" + spring.ToString();
            go.transform.localPosition = new Vector3(0, cout * gap + Y, 0);
            go.SetActive(true);
        }
    }
    /// <summary>
    /// Turns a player building id into a label. It finds that building in LocalValue.buildingInfo,
    /// takes its BuildingRequire, finds the LocalData entry whose BuildingID matches it, and
    /// formats ui_bonus_10006 with that entry's localized name. Both lookups must succeed, since
    /// neither result is checked for null.
    /// </summary>
    public string OpenName(int soleID)
    {
        BuildingInfo b = LocalData.mIns.buildingInfoList.Find(p=>p.BuildingID == LocalValue.mIns.buildingInfo.Find(q=>q.buildID == soleID).BuildingRequire);
        return string.Format(MLocalization.instance.Get("ui_bonus_10006"), MLocalization.instance.Get(b.BuildingName));
    }

    public void RewardShow(int dia, int gold, int ore, int spring, List<HeroOrMonsterAwardValue> listHeroOrMonsterAwardValue, string soleID = "0", Dictionary<string, object> item = null, List<PropItemValue> listPropItemValue = null)
    {
        // Stops any Show still running so its remaining rows do not mix with the new list.
        StopAllCoroutines();
        // The count is taken first and child 0 is destroyed each time, because DestroyImmediate
        // removes the child at once and shifts the rest down; with three rows it destroys index 0
        // three times.
        int cout = transform.childCount;
        for (int i = 0; i < cout; i++)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
        // Show runs as a coroutine so the rows can appear one by one over time.
        StartCoroutine(Show(dia, gold, ore, spring, listHeroOrMonsterAwardValue, soleID, item, listPropItemValue));
      
    }
}
