/*
 * Static helpers for the game's UI and reward flow. They search and walk Unity transform
 * hierarchies, format time and buff text, grant rewards parsed from dictionaries into the shared
 * LocalValue.mIns store, load JSON table rows into typed lists, and supply comparison methods for
 * ordering monster and hero list entries. Reward handling starts at Bonus: it reads currency
 * amounts, routes monster, hero and item entries to GainMonsters, GainHeros and GainItem, then
 * calls RewardController.mIns.RewardShow and optionally LocalValue.mIns.ReapAndPay. The Gain
 * methods change LocalValue.mIns collections and read LocalData.mIns tables for caps and role
 * definitions, so both singletons must be ready before any of them runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Keeps no state of its own; every member is static and works on its arguments or on the
/// singletons it reads.
/// </summary>
public class MMtool
{
    public static bool IsOddNumber(int value)
    {
        // Tests the lowest bit, which also gives the right answer for negative values in two's
        // complement: -3 & 1 is 1, so -3 counts as odd.
        return ((value & 1) == 1);
    }

    public static GameObject FindInChilds(GameObject go, string name)
    {
        // A null name returns null at once, before any child is visited.
        if (name == null)
        {
            return null;
        }
        GameObject check = null;
        int childindex = 0;
        // Searches depth-first in sibling order. Each child's own name is tested first; only when
        // it doesn't match does the search descend into that child's subtree, before moving on to
        // the next sibling. If the root has children A and B, and A has a child named "x", then
        // "x" under A is found before B is even checked.
        while ((go.transform.childCount > 0) && (childindex < go.transform.childCount))
        {
            if (go.transform.GetChild(childindex).name == name)
            {
                check = go.transform.GetChild(childindex).gameObject;
            }
            else
            {
                check = FindInChilds(go.transform.GetChild(childindex).gameObject, name);
            }
            childindex++;
            // Stops at the first hit, so when several descendants share the name, the one earliest
            // in this depth-first order wins.
            if (check != null)
            {
                break;
            }
        }
        return check;
    }

    /// <summary>
    /// 遍历所有child 包括Child的child
    /// </summary>
    public static void TraverseAllChilds(Transform t, TraverseDelegate traverseDelegate)
    {
        // Walks the children from the last index down to 0. Removing or reparenting the current
        // child inside the callback therefore doesn't shift the indices of the children still to
        // be visited.
        for (int i = t.childCount; i > 0; --i)
        {
            Transform childTran = t.GetChild(i - 1);

            // The callback sees each child before its own descendants (pre-order), and the walk
            // then recurses with the same callback.
            traverseDelegate(childTran);

            MMtool.TraverseAllChilds(childTran, traverseDelegate);
        }
    }


    /// <summary>
    /// Shows only the two largest non-zero units, each number followed by a localized suffix
    /// fetched by key. For 3725 seconds, the TimeSpan has 1 hour, 2 minutes and 5 seconds; the
    /// hours branch is taken and the seconds are dropped. Components are whole units, so fractions
    /// of a second never appear.
    /// </summary>
    public static string TimeToString(float time)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The float is widened to double for TimeSpan. A negative time yields negative components,
        // which fail every "> 0" test and land in the seconds-only branch.
        TimeSpan ts = TimeSpan.FromSeconds(time);
        int days = ts.Days;
        int hours = ts.Hours;
        int minutes = ts.Minutes;
        int seconds = ts.Seconds;
        // Days use the hours suffix as the second unit, so 1 day 3 hours prints the day count, its
        // suffix, 3, and the hours suffix.
        if (days > 0)
        {
            sb.Append(days);
            sb.Append(MLocalization.instance.Get("ui_cd_10004"));

            sb.Append(hours);
            sb.Append(MLocalization.instance.Get("ui_cd_10003"));
        }
        else if (hours > 0)
        {
            sb.Append(hours);
            sb.Append(MLocalization.instance.Get("ui_cd_10003"));

            sb.Append(minutes);
            sb.Append(MLocalization.instance.Get("ui_cd_10002"));
        }
        else if (minutes > 0)
        {
            sb.Append(minutes);
            sb.Append(MLocalization.instance.Get("ui_cd_10002"));

            sb.Append(seconds);
            sb.Append(MLocalization.instance.Get("ui_cd_10001"));
        }
        else
        {
            sb.Append(seconds);
            sb.Append(MLocalization.instance.Get("ui_cd_10001"));
        }
        return sb.ToString();
    }

    public static void Swap<T>(ref T x, ref T y)
    {
        T tmp = x;
        x = y;
        y = tmp;
    }

    public static int ApproachTo(int param, int elem)
    {
        // Removes the remainder so that param drops to a multiple of elem: 17 and 5 give 15. C# %
        // keeps the sign of param, so -17 and 5 give -15, which is toward zero. An elem of 0
        // throws DivideByZeroException.
        return param - param % elem;
    }

    public static bool OreHelper(string id)
    {
        // True only for these three exact id strings; any other value, including null, gives
        // false.
        return id == "5001" || id == "5002" || id == "5003";
    }

    /// <summary>
    /// The reward dictionary may carry the keys DiamondEtc, GoldEtc, IronEtc, PowerEtc, id,
    /// monsters, heros, item and items. soleID is overwritten whenever "id" is present. When
    /// addMoney is true, the currency amounts are also applied to the stored totals after the
    /// reward is shown.
    /// </summary>
    public static void Bonus(Dictionary<string, object> second, int soleID = 0, bool addMoney = true)
    {
        List<HeroOrMonsterAwardValue> listHeroOrMonsterAwardValue = new List<HeroOrMonsterAwardValue>();
        List<PropItemValue> listPropItemValue = new List<PropItemValue>();

        //获取奖励:钻石、金币、铁矿石
        int DiamondEtc = second.ContainsKey("DiamondEtc") ? (int)second["DiamondEtc"] : 0;
        // The direct (int) unboxing needs each currency value to be a boxed int; a long or double
        // stored under these keys would throw InvalidCastException.
        int GoldEtc = second.ContainsKey("GoldEtc") ? (int)second["GoldEtc"] : 0;
        int IronEtc = second.ContainsKey("IronEtc") ? (int)second["IronEtc"] : 0;
        int PowerEtc = second.ContainsKey("PowerEtc") ? (int)second["PowerEtc"] : 0;
        soleID = second.ContainsKey("id") ? (int)second["id"] : soleID;

        // Both branches show the reward and apply currency in the same way. This branch also
        // grants monsters, heroes and items and passes their summaries to RewardShow, while the
        // else branch passes null for both item arguments.
        if (second.ContainsKey("monsters") || second.ContainsKey("item") || second.ContainsKey("items") || second.ContainsKey("heros"))
        {
            //更迎妖
            if (second.ContainsKey("monsters"))
            {
                // GainMonsters and GainHeros append their summaries to the shared award list,
                // marking monsters with Type 1 and heroes with Type 0, so RewardShow receives both
                // kinds in one list.
                GainMonsters(second, listHeroOrMonsterAwardValue);
            }


            //更新英雄
            if (second.ContainsKey("heros"))
            {
                GainHeros(second, listHeroOrMonsterAwardValue);
            }

            //获取道具
            Dictionary<string, object> dictPropItem = null;
            // A single "item" entry is granted here and handed to RewardShow as the raw
            // dictionary. It is not added to listPropItemValue; only entries under "items" go into
            // that list.
            if (second.ContainsKey("item"))
            {
                dictPropItem = second["item"] as Dictionary<string, object>;
                string itemID = dictPropItem["ItemID"].ToString();
                int num = int.Parse(dictPropItem["Num"].ToString());

                GainItem(itemID, num);


            }
            if (second.ContainsKey("items"))
            {
                // "items" must hold a Dictionary<string, object>[] for this cast to work; any
                // other collection type makes the as-cast return null and the Length access throw.
                Dictionary<string, object>[] dictPropItemArray = second["items"] as Dictionary<string, object>[];
                for (int i = 0; i < dictPropItemArray.Length; i++)
                {
                    string itemID = dictPropItemArray[i]["ItemID"].ToString();
                    int num = int.Parse(dictPropItemArray[i]["Num"].ToString());

                    GainItem(itemID, num);

                    PropItemValue tmpPropItemValue = new PropItemValue();
                    tmpPropItemValue.ItemID = itemID;
                    tmpPropItemValue.ItemCount = num;
                    listPropItemValue.Add(tmpPropItemValue);
                }

            }

            // RewardShow runs before ReapAndPay, so the display is built before currencies change
            // in LocalValue.
            RewardController.mIns.RewardShow(DiamondEtc, GoldEtc, IronEtc, PowerEtc, listHeroOrMonsterAwardValue, soleID.ToString(), dictPropItem, listPropItemValue);

            if (addMoney)
            {
                // ReapAndPay takes the amounts in the order gold, iron, power, diamond, which
                // differs from the diamond-first order used by RewardShow.
                LocalValue.mIns.ReapAndPay(GoldEtc, IronEtc, PowerEtc, DiamondEtc);
            }
        }
        else
        {
            RewardController.mIns.RewardShow(DiamondEtc, GoldEtc, IronEtc, PowerEtc, listHeroOrMonsterAwardValue, soleID.ToString(), null, null);

            if (addMoney)
            {
                LocalValue.mIns.ReapAndPay(GoldEtc, IronEtc, PowerEtc, DiamondEtc);
            }
        }
    }

    /// <summary>
    /// Adds num to the stored count of itemID, creating the entry if needed, then clamps it to the
    /// ItemCount in the LocalData.mIns.dictPropItem table. For example, a stored 8 plus 5 with a
    /// table cap of 10 ends at 10.
    /// </summary>
    public static void GainItem(string itemID, int num)
    {
        //计算道具
        if (LocalValue.mIns.dictPropItemValue.ContainsKey(itemID))
        {
            LocalValue.mIns.dictPropItemValue[itemID].ItemCount += num;
        }
        else
        {
            PropItemValue tmpPropItemValue = new PropItemValue();
            tmpPropItemValue.ItemID = itemID;
            tmpPropItemValue.ItemCount = num;

            // The new entry is added before the cap check below, so a first grant larger than the
            // cap is clamped too.
            LocalValue.mIns.dictPropItemValue.Add(itemID, tmpPropItemValue);
        }

        //prop max
        if (LocalValue.mIns.dictPropItemValue[itemID].ItemCount > LocalData.mIns.dictPropItem[itemID].ItemCount)
        {
            LocalValue.mIns.dictPropItemValue[itemID].ItemCount = LocalData.mIns.dictPropItem[itemID].ItemCount;
        }
    }

    /// <summary>
    /// Builds one RoleValue and one BuildingInfo per monster entry and appends each to
    /// LocalValue.mIns.monsterStorage. When a summary list is given, it also records the monster's
    /// RoleID with Type 1.
    /// </summary>
    public static void GainMonsters(Dictionary<string, object> second, List<HeroOrMonsterAwardValue> listHeroOrMonsterAwardValue = null)
    {
        if (second.ContainsKey("monsters"))
        {
            IList monsters = second["monsters"] as IList;
            // The foreach casts each element to Dictionary<string, object>, so every element of
            // the list must be one.
            foreach (Dictionary<string, object> item in monsters)
            {
                //type=1 召唤怪

                int RoleID = int.Parse(item["RoleID"].ToString());
                if (listHeroOrMonsterAwardValue != null)
                {
                    HeroOrMonsterAwardValue tmpHeroOrMonsterAwardValue = new HeroOrMonsterAwardValue();
                    tmpHeroOrMonsterAwardValue.id = RoleID;
                    tmpHeroOrMonsterAwardValue.Type = 1;

                    listHeroOrMonsterAwardValue.Add(tmpHeroOrMonsterAwardValue);
                }

                int RoleLevel = int.Parse(item["RoleLevel"].ToString());
                string OwnID = item["OwnID"].ToString();
                int RolePassiveSkill1 = int.Parse(item["RolePassiveSkill1"].ToString());
                int RolePassiveSkill1Level = int.Parse(item["RolePassiveSkill1Level"].ToString());
                int RoleExpCurr = int.Parse(item["RoleExpCurr"].ToString());
                float RoleFood = float.Parse(item["RoleFood"].ToString());
                int RoleSpecialSkillLevel = int.Parse(item["RoleSpecialSkillLevel"].ToString());
                int FoodTime = int.Parse(item["FoodTime"].ToString());
                int RoleHpValue = int.Parse(item["RoleHpValue"].ToString());
                int RoleAttackValue = int.Parse(item["RoleAttackValue"].ToString());
                int RoleDefenseValue = int.Parse(item["RoleDefenseValue"].ToString());
                int RoleProduceValue = int.Parse(item["RoleProduceValue"].ToString());
                int RoleResearchValue = int.Parse(item["RoleResearchValue"].ToString());
                int RoleCreationValue = int.Parse(item["RoleCreationValue"].ToString());
                int BuildID = int.Parse(item["BuildID"].ToString());

                //添加一头怪兽
                RoleValue roleValue = new RoleValue(BuildID, RoleID, OwnID, RoleLevel, RolePassiveSkill1, RolePassiveSkill1Level, RoleSpecialSkillLevel, RoleExpCurr, RoleFood, FoodTime, RoleHpValue, RoleAttackValue, RoleDefenseValue,
                    RoleProduceValue, RoleResearchValue, RoleCreationValue);

                BuildingInfo buildingInfo = new BuildingInfo(roleValue);
                LocalValue.mIns.monsterStorage.Add(buildingInfo);
            }
        }
    }

    /// <summary>
    /// Creates a RoleValue for each hero entry, places it after the heroes not in the array,
    /// appends it to LocalValue.mIns.roleValue, and sets its Vitality from the role table. When a
    /// summary list is given, it also records the hero with Type 0.
    /// </summary>
    public static void GainHeros(Dictionary<string, object> second, List<HeroOrMonsterAwardValue> listHeroOrMonsterAwardValue = null)
    {
        if (second.ContainsKey("heros"))
        {
            IList heros = second["heros"] as IList;
            foreach (Dictionary<string, object> item in heros)
            {
                RoleValue rv = new RoleValue();
                rv.ID = item["OwnID"].ToString();
                rv.TypeID = int.Parse(item["RoleID"].ToString());
                // GetPosition runs before the Add below, so the new hero is not counted. With 3
                // existing entries whose IsInArray is false, the new hero gets position 4.
                rv.Position = GetPosition();
                LocalValue.mIns.roleValue.Add(rv);
                // The role table must contain this RoleID, since getCopy is called on the Find
                // result. Vitality is set after the Add; RoleValue is a reference type, so the
                // stored entry receives the value.
                Role role = LocalData.mIns.role.Find(p => p.RoleID == rv.TypeID).getCopy();
                rv.Vitality = role.RoleSpMax;


                if (listHeroOrMonsterAwardValue != null)
                {
                    HeroOrMonsterAwardValue tmpHeroOrMonsterAwardValue = new HeroOrMonsterAwardValue();
                    tmpHeroOrMonsterAwardValue.id = rv.TypeID;
                    tmpHeroOrMonsterAwardValue.Type = 0;

                    listHeroOrMonsterAwardValue.Add(tmpHeroOrMonsterAwardValue);
                }

            }
        }
    }

    /// <summary>
    /// Returns one more than the number of LocalValue.mIns.roleValue entries whose IsInArray is
    /// false; with none, it returns 1.
    /// </summary>
    public static int GetPosition()
    {
        int position = 1;
        var rv = LocalValue.mIns.roleValue.FindAll(p => p.IsInArray == false);
        position = rv.Count + 1;
        return position;
    }

    /// <summary>
    /// Parses the monster entry the same way GainMonsters does, but returns right after storing the
    /// first one. It also writes that entry's InletX and InletY into xPos and yPos. With no
    /// "monsters" key or an empty list, it returns null and leaves xPos and yPos unchanged.
    /// </summary>
    public static BuildingInfo GainFirstMonsters(Dictionary<string, object> second, ref int xPos, ref int yPos)
    {
        if (second.ContainsKey("monsters"))
        {
            IList monsters = second["monsters"] as IList;
            foreach (Dictionary<string, object> item in monsters)
            {
                int RoleID = int.Parse(item["RoleID"].ToString());
                int RoleLevel = int.Parse(item["RoleLevel"].ToString());
                string OwnID = item["OwnID"].ToString();
                int RolePassiveSkill1 = int.Parse(item["RolePassiveSkill1"].ToString());
                int RolePassiveSkill1Level = int.Parse(item["RolePassiveSkill1Level"].ToString());
                int RoleExpCurr = int.Parse(item["RoleExpCurr"].ToString());
                float RoleFood = float.Parse(item["RoleFood"].ToString());
                int RoleSpecialSkillLevel = int.Parse(item["RoleSpecialSkillLevel"].ToString());
                int FoodTime = int.Parse(item["FoodTime"].ToString());
                int RoleHpValue = int.Parse(item["RoleHpValue"].ToString());
                int RoleAttackValue = int.Parse(item["RoleAttackValue"].ToString());
                int RoleDefenseValue = int.Parse(item["RoleDefenseValue"].ToString());

                xPos = int.Parse(item["InletX"].ToString());
                yPos = int.Parse(item["InletY"].ToString());

                int RoleProduceValue = int.Parse(item["RoleProduceValue"].ToString());
                int RoleResearchValue = int.Parse(item["RoleResearchValue"].ToString());
                int RoleCreationValue = int.Parse(item["RoleCreationValue"].ToString());


                //添加一头怪兽
                int BuildID = int.Parse(item["BuildID"].ToString());
                RoleValue roleValue = new RoleValue(BuildID, RoleID, OwnID, RoleLevel, RolePassiveSkill1, RolePassiveSkill1Level, RoleSpecialSkillLevel, RoleExpCurr, RoleFood, FoodTime, RoleHpValue, RoleAttackValue, RoleDefenseValue,
                    RoleProduceValue, RoleResearchValue, RoleCreationValue);

                BuildingInfo buildingInfo = new BuildingInfo(roleValue);
                LocalValue.mIns.monsterStorage.Add(buildingInfo);

                return buildingInfo;
            }

        }

        return null;
    }

    public static void LoadJson_List<T>(string path, List<T> list)
    {
        // The path is relative to a Resources folder and must name a TextAsset; anything else
        // makes the as-cast null and nothing is loaded.
        TextAsset file = Resources.Load(path) as TextAsset;
        // A list that already holds elements is left as it is, so repeated calls don't add the
        // same rows twice.
        if (file != null && list.Count == 0)
        {
            // JsonFx must deserialize the root as a Dictionary<string, object>, and the rows under
            // "item" as an array of dictionaries.
            Dictionary<string, object> output = new Pathfinding.Serialization.JsonFx.JsonReader(file.text).Deserialize() as Dictionary<string, object>;
            if (!output.ContainsKey("item"))
            {
                return;
            }
            Dictionary<string, object>[] data = output["item"] as Dictionary<string, object>[];

            for (int i = 0; i < data.Length; i++)
            {
                // CoerceType maps each row's keys onto the members of T by name.
                T tmpT = Pathfinding.Serialization.JsonFx.JsonReader.CoerceType<T>(data[i]);

                list.Add(tmpT);
            }

            // Releases the text asset once its rows have been copied into the list.
            Resources.UnloadAsset(file);
        }

    }

    /// <summary>
    /// Same row conversion as LoadJson_List, but on a dictionary that is already parsed and under
    /// any key. It appends without clearing or checking the list, so calling it twice duplicates
    /// rows.
    /// </summary>
    public static void JsonToList<T>(string key, Dictionary<string, object> output, List<T> list)
    {
        if (output.ContainsKey(key))
        {
            Dictionary<string, object>[] data = output[key] as Dictionary<string, object>[];

            for (int i = 0; i < data.Length; i++)
            {
                T tmpT = Pathfinding.Serialization.JsonFx.JsonReader.CoerceType<T>(data[i]);

                list.Add(tmpT);
            }
        }
    }

    public static string FrameType(Role role)
    {
        // Builds a sprite name from the rank; rank 3 gives "bg_hero3". BackType gives "bg_hero3b"
        // and LvBackType gives "icon_herorank3".
        return "bg_hero" + role.RoleRank;
    }

    public static string BackType(Role role)
    {
        return "bg_hero" + role.RoleRank + "b";
    }

    public static string LvBackType(Role role)
    {
        return "icon_herorank" + role.RoleRank;
    }

    #region 怪兽列表排序
    /// <summary>
    /// The Sort methods in this region are Comparison&lt;Transform&gt; callbacks. Each resolves
    /// both transforms to a BuildingInfo through IBuildingInfo, compares one value by subtraction,
    /// and breaks ties by RoleID in ascending order. A null transform or BuildingInfo returns -1.
    /// </summary>
    public static int SortHpSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterHp() == bScore.MonsterHp())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterHp() - bScore.MonsterHp();
        }
    }
    /// <summary>
    /// Negating the difference reverses the order, so a higher HP comes first, while ties still go
    /// to the lower RoleID.
    /// </summary>
    public static int SortHpLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterHp() == bScore.MonsterHp())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterHp() - bScore.MonsterHp());
        }
    }

    /// <summary>
    /// Same pattern applied to MonsterAtk.
    /// </summary>
    public static int SortAtkSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterAtk() == bScore.MonsterAtk())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterAtk() - bScore.MonsterAtk();
        }
    }
    public static int SortAtkLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterAtk() == bScore.MonsterAtk())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterAtk() - bScore.MonsterAtk());
        }
    }

    /// <summary>
    /// Same pattern applied to MonsterDef; the following pairs apply it to produce, research,
    /// creation, level and rank.
    /// </summary>
    public static int SortDefSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterDef() == bScore.MonsterDef())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterDef() - bScore.MonsterDef();
        }
    }
    public static int SortDefLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterDef() == bScore.MonsterDef())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterDef() - bScore.MonsterDef());
        }
    }

    public static int SortProduceSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterProduce() == bScore.MonsterProduce())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterProduce() - bScore.MonsterProduce();
        }
    }
    public static int SortProduceLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterProduce() == bScore.MonsterProduce())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterProduce() - bScore.MonsterProduce());
        }
    }

    public static int SortReseachSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterResearch() == bScore.MonsterResearch())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterResearch() - bScore.MonsterResearch();
        }
    }
    public static int SortReseachLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterResearch() == bScore.MonsterResearch())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterResearch() - bScore.MonsterResearch());
        }
    }

    public static int SortCreationSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterCreation() == bScore.MonsterCreation())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.MonsterCreation() - bScore.MonsterCreation();
        }
    }
    public static int SortCreationLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.MonsterCreation() == bScore.MonsterCreation())
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.MonsterCreation() - bScore.MonsterCreation());
        }
    }
    public static int SortLvSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.Level == bScore.Level)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.Level - bScore.Level;
        }
    }
    /// <summary>
    /// Unlike its ascending twin, this method has no null check on the transforms before
    /// dereferencing them.
    /// </summary>
    public static int SortLvLargestToSmallest(Transform a, Transform b)
    {
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.Level == bScore.Level)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.Level - bScore.Level);
        }
    }

    public static int SortQualitySmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.role.RoleRank == bScore.role.RoleRank)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.role.RoleRank - bScore.role.RoleRank;
        }
    }
    public static int SortQualityLargestToSmallest(Transform a, Transform b)
    {
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.role.RoleRank == bScore.role.RoleRank)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.role.RoleRank - bScore.role.RoleRank);
        }
    }

    /// <summary>
    /// The homeID difference is negated here, so the larger homeID comes first; a monster with
    /// homeID 0 sorts after those that have a home.
    /// </summary>
    public static int SortStateSmallestToLargest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.roleValue.homeID == bScore.roleValue.homeID)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return -(aScore.roleValue.homeID - bScore.roleValue.homeID);
        }
    }
    /// <summary>
    /// Sorts by homeID in ascending order, so entries with homeID 0 come first.
    /// </summary>
    public static int SortStateLargestToSmallest(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;
        if (aScore.roleValue.homeID == bScore.roleValue.homeID)
        {
            return aScore.role.RoleID - bScore.role.RoleID;
        }
        else
        {
            return aScore.roleValue.homeID - bScore.roleValue.homeID;
        }
    }

    /// <summary>
    /// Keeps the order the entries have in LocalValue.mIns.monsterStorage. IndexOf returns -1 for
    /// an entry that isn't stored, which places it before index 0.
    /// </summary>
    public static int MonsterSort(Transform a, Transform b)
    {
        if (a == null || b == null) return -1;
        BuildingInfo aScore = a.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        BuildingInfo bScore = b.gameObject.GetInterface<IBuildingInfo>().IGetBuildingInfo;
        if (aScore == null) return -1;
        if (bScore == null) return -1;

        return LocalValue.mIns.monsterStorage.IndexOf(aScore) - LocalValue.mIns.monsterStorage.IndexOf(bScore);
    }
    #endregion

    //获取buff显示颜色
    public static string ColorToString(int oV, int buffV)
    {
        if (oV == buffV)
        {
            return oV.ToString();
        }
        else
        {
            return oV + @"[ffcc00](" + buffV + @")[-]";
        }
    }

    /// <summary>
    /// Callback type used by TraverseAllChilds; it is invoked once for each descendant transform.
    /// </summary>
    public delegate void TraverseDelegate(Transform childTransform);



    #region 没有住所的怪兽全部收回后院 住所不存在也收回后院

    /// <summary>
    /// 住所不存在的怪兽流浪怪 + 没有住所的怪兽 放于后院
    /// </summary>
    public static void NoHomeMonsterReCall()
    {
        // Collects the monster buildings whose homeID is 0, or whose BuildingInfo is no longer in
        // monsterStorage, and recalls each of them. FindAll returns a new list, so MonsterRecall
        // can change BuildComponentList without disturbing this loop.
        BuildComponent.BuildComponentList.FindAll(p => (p.mBuildingInfo != null && p.mBuildingInfo.BuildingType == BuildType.Monster && p.mBuildingInfo.roleValue.homeID == 0) || (p.mBuildingInfo != null && p.mBuildingInfo.BuildingType == BuildType.Monster && !LocalValue.mIns.monsterStorage.Contains(p.mBuildingInfo))).ForEach(p =>
        {
            p.MonsterRecall();
        });
    }

    #endregion

    //怪兽是否吃掉住所 true 没吃掉  false 吃掉
    public static bool MonsterCanEaten(BuildingInfo mBuildingInfo)
    {
        // Looks up the monster's home in LocalValue.mIns.buildingInfo by buildID.
        BuildingInfo home = LocalValue.mIns.buildingInfo.Find(p => p.buildID == mBuildingInfo.roleValue.homeID);
        // A home of type Hatching returns false right away, before the working-component check.
        if (home != null && home.BuildingType == BuildType.Hatching)
        {
            return false;
        }
        // Otherwise the result is true only when no working component is registered under the
        // home's id, including when no home was found.
        return !LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.roleValue.homeID);
    }
    //建筑是否研发成功
    public static bool BuildingDeveloped(BuildingInfo mBuildingInfo)
    {
        // True when the BuildingType value is greater than 1.
        return mBuildingInfo.BuildingType > 1;
    }

    #region 英雄是否激活排序
    /// <summary>
    /// The hero comparers below resolve each transform to a HeroItem component. They return -1 when
    /// either the component or its rv is missing, and break ties on a second field: rank when
    /// comparing level, and level when comparing rank or stats.
    /// </summary>
    public static int SortHeroLvLargestToSmallest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        // Only rv is null-checked; role is read without a check, so both items must have it set.
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.rv.Level == bScore.rv.Level)
        {
            // Negated like the main key, so at equal level the higher rank comes first.
            return -(aScore.role.RoleRank - bScore.role.RoleRank);
        }
        else
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
    }
    public static int SortHeroLvSmallestToLargest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.rv.Level == bScore.rv.Level)
        {
            return aScore.role.RoleRank - bScore.role.RoleRank;
        }
        else
        {
            return aScore.rv.Level - bScore.rv.Level;
        }
    }

    public static int SortHeroRankLargestToSmallest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.RoleRank == bScore.role.RoleRank)
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return -(aScore.role.RoleRank - bScore.role.RoleRank);
        }
    }

    /// <summary>
    /// 没激活的正式卡牌预览赋值栏使用
    /// </summary>
    public static int SortHeroRankLargestToSmallest(RoleValue rvX, RoleValue rvY)
    {
        if (rvX == null || rvY == null) return -1;
        // The role table must hold both TypeIDs, since getCopy is called on the Find results
        // before the null checks below. Sorts by rank, then level, both in descending order.
        Role x = LocalData.mIns.role.Find(p => p.RoleID == rvX.TypeID).getCopy();
        Role y = LocalData.mIns.role.Find(p => p.RoleID == rvY.TypeID).getCopy();
        if (x == null) return -1;
        if (y == null) return -1;
        if (x.RoleRank == y.RoleRank)
        {
            return -(rvX.Level - rvY.Level);
        }
        else
        {
            return -(x.RoleRank - y.RoleRank);
        }
    }

    public static int SortHeroRankSmallestToLargest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.RoleRank == bScore.role.RoleRank)
        {
            return aScore.rv.Level - bScore.rv.Level;
        }
        else
        {
            return aScore.role.RoleRank - bScore.role.RoleRank;
        }
    }
    #endregion

    #region 待培养栏腔室排序

    public static int SortHeroHPLargestToSmallest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        // Hp takes the hero's current level, so two heroes of the same role still differ by level;
        // equal HP falls back to the higher level first.
        if (aScore.role.Hp(aScore.rv.Level) == bScore.role.Hp(bScore.rv.Level))
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return -(aScore.role.Hp(aScore.rv.Level) - bScore.role.Hp(bScore.rv.Level));
        }
    }

    /// <summary>
    /// Ascending twin: the lower HP comes first, and at equal HP the lower level comes first.
    /// </summary>
    public static int SortHeroHPSmallestToLargest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.Hp(aScore.rv.Level) == bScore.role.Hp(bScore.rv.Level))
        {
            return (aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return (aScore.role.Hp(aScore.rv.Level) - bScore.role.Hp(bScore.rv.Level));
        }
    }

    /// <summary>
    /// Same scheme applied to the Atk value at the hero's level; the defence pair below applies it
    /// to Def.
    /// </summary>
    public static int SortHeroAttackLargestToSmallest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.Atk(aScore.rv.Level) == bScore.role.Atk(bScore.rv.Level))
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return -(aScore.role.Atk(aScore.rv.Level) - bScore.role.Atk(bScore.rv.Level));
        }
    }

    public static int SortHeroAttackSmallestToLargest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.Atk(aScore.rv.Level) == bScore.role.Atk(bScore.rv.Level))
        {
            return (aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return (aScore.role.Atk(aScore.rv.Level) - bScore.role.Atk(bScore.rv.Level));
        }
    }

    public static int SortHeroDefenceLargestToSmallest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.Def(aScore.rv.Level) == bScore.role.Def(bScore.rv.Level))
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return -(aScore.role.Def(aScore.rv.Level) - bScore.role.Def(bScore.rv.Level));
        }
    }
    public static int SortHeroDefenceSmallestToLargest(Transform a, Transform b)
    {
        HeroItem aScore = a.gameObject.GetComponent<HeroItem>();
        HeroItem bScore = b.gameObject.GetComponent<HeroItem>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.role.Def(aScore.rv.Level) == bScore.role.Def(bScore.rv.Level))
        {
            return (aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return (aScore.role.Def(aScore.rv.Level) - bScore.role.Def(bScore.rv.Level));
        }
    }
    #endregion

    #region 贩卖栏腔室排序
    //等级
    public static int SortSellHeroLvLargestToSmallest(Transform a, Transform b)
    {
        // Sale-list comparers read HeroInfo. This one places the higher level first, and at equal
        // level the higher rank first.
        HeroInfo aScore = a.gameObject.GetComponent<HeroInfo>();
        HeroInfo bScore = b.gameObject.GetComponent<HeroInfo>();
        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;
        if (aScore.rv.Level == bScore.rv.Level)
        {
            return -(aScore.role.RoleRank - bScore.role.RoleRank);
        }
        else
        {
            return -(aScore.rv.Level - bScore.rv.Level);
        }
    }

    //品质

    public static int SortSellHeroRankSmallestToLargest(Transform a, Transform b)
    {
        HeroInfo aScore = null;
        HeroInfo bScore = null;

        if (HeroSaleController.mIns.dictHeroInfo.ContainsKey(a.name))
        {
            aScore = HeroSaleController.mIns.dictHeroInfo[a.name];
        }

        if (HeroSaleController.mIns.dictHeroInfo.ContainsKey(b.name))
        {
            bScore = HeroSaleController.mIns.dictHeroInfo[b.name];
        }

        if (aScore == null || aScore.rv == null || bScore == null || bScore.rv == null) return -1;

        // Sorts by rank in ascending order, and at equal rank by level in ascending order.
        if (aScore.role.RoleRank == bScore.role.RoleRank)
        {
            return (aScore.rv.Level - bScore.rv.Level);
        }
        else
        {
            return (aScore.role.RoleRank - bScore.role.RoleRank);
        }
    }

    #endregion

}
