/*
 * Describes one building, or a monster wrapped as a building, and computes its buff-adjusted
 * output and its countdowns. A RoleValue links it to a Role: role and Level read through that
 * link, and the Monster* stats delegate to it. Each BuffChange* method finds the monster's
 * passive-skill buff in LocalData, then decides whether it applies by looking at the home building
 * in LocalValue and the product that building is working on. The Test* versions take a candidate
 * product instead. Countdown methods compare stored timestamps with Time.realtimeSinceStartup, and
 * the Is* checks match BuildingType against comma-separated lists in LocalData.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingInfo
{
    /// <summary>
    /// Not serialized, so a deserialized instance has it null. The role property then returns null,
    /// while Level, the Monster* methods and every BuffChange* method dereference it and need it
    /// set.
    /// </summary>
    [NonSerialized]
    public RoleValue roleValue;

    public OreHelper oreHelper;

    public int buildID;

    public int ResourceCount;

    /// <summary>
    /// Build cooldown in seconds; BuiltCountDown subtracts from it the time elapsed since
    /// RecoredBuiltTime.
    /// </summary>
    public int BuiltCD;

    /// <summary>
    /// Whole-second reading of Time.realtimeSinceStartup taken when the build timer starts; it must
    /// come from that clock for BuiltCountDown to be right.
    /// </summary>
    public int RecoredBuiltTime;

    public int MineRob;

    public int GoldRob;

    public int SpringRob;

    /// <summary>
    /// Upgrade time left, in seconds, as of recodUpgradeTime; UpgradeCountDown counts down from it.
    /// </summary>
    public int RemainUpgradeTime;

    public int recodUpgradeTime;

    public int NextTime;

    public int BuildingID;

    public string BuildingName;

    public int BuildingLevel;

    public int DungeonLevel;

    public int BuildingCount;

    public int BuildingPopulation;

    /// <summary>
    /// BuildingID of the row that nextBuildingInfo copies from LocalData.mIns.buildingInfoList.
    /// </summary>
    public int BuildingRequire;

    public int BuildingLevelMax;

    public int CDtime;

    public int GemRequire;

    public int GoldRequire;

    public int OreRequire;

    public int SulfurRequire;

    public int SpringRequire;

    /// <summary>
    /// Compared with the production and BuildingLevelnot lists and with a buff's BuffBuildingtpye;
    /// the RoleValue constructor sets it to BuildType.Monster.
    /// </summary>
    public int BuildingType;

    public int TrapType;

    public int BuildingMove;

    public int Layer;

    public int MonsterMutex;

    public string Place;

    public int FightBlock;

    public int AttackBlock;

    /// <summary>
    /// The only field given a starting value, so it is 1 after either constructor unless changed.
    /// </summary>
    public int Block = 1;

    public int MonsterID;

    public int FightType;

    public int FightRange;

    public int EventRange;

    public int EventRate;

    public int EventScriptID;

    public int SkillID;

    public int Lighting;

    public int ResType;

    public int ResOutput;

    public int ResStorage;

    public string Description;

    public string Icon;

    public string IconDestroy;

    public string Sound;

    public string BuildinglistID;

    public string ItemID;

    public int TutorialType;

    public int BuildingPiont;

    /// <summary>
    /// Returns null rather than throwing when roleValue or its role is missing; the setter has no
    /// such check and needs roleValue set.
    /// </summary>
    public Role role
    {
        get
        {
            if (this.roleValue != null && this.roleValue.role != null)
            {
                return this.roleValue.role;
            }
            return null;
        }
        set
        {
            this.roleValue.role = value;
        }
    }

    /// <summary>
    /// The level is stored on the RoleValue, not here, so instances sharing one RoleValue share
    /// their level.
    /// </summary>
    public int Level
    {
        get
        {
            return this.roleValue.Level;
        }
        set
        {
            this.roleValue.Level = value;
        }
    }

    /// <summary>
    /// Builds a monster entry from a RoleValue: name, place, icon and sound come from its Role, and
    /// BuildingID from the RoleID. rv.role must not be null, and rv.ID must be an integer string,
    /// since int.Parse throws FormatException otherwise.
    /// </summary>
    public BuildingInfo(RoleValue rv)
    {
        this.roleValue = rv;
        this.BuildingType = BuildType.Monster;
        this.BuildingMove = 0;
        this.BuildingName = this.role.RoleName;
        this.BuildingID = rv.role.RoleID;
        this.buildID = int.Parse(rv.ID);
        this.Place = this.role.RolePlace;
        this.Icon = this.role.RoleIconRes;
        this.Sound = this.role.Sound;
    }

    public BuildingInfo()
    {
    }

    /// <summary>
    /// True only when the monster has an evolution target (RoleEvolutionID not -1) and has reached
    /// RoleEvolutionLv. For example, with RoleEvolutionLv 20, level 19 gives false and level 20
    /// gives true.
    /// </summary>
    public bool MonsterEvolutionLevel()
    {
        return this.Level >= this.role.RoleEvolutionLv && this.role.RoleEvolutionID != -1;
    }

    public bool MonsterEvolutionable()
    {
        return this.role.RoleEvolutionID != -1;
    }

    public int MonsterHp()
    {
        return this.roleValue.MonsterHp();
    }

    public int MonsterAtk()
    {
        return this.roleValue.MonsterAtk();
    }

    public int MonsterDef()
    {
        return this.roleValue.MonsterDef();
    }

    public int MonsterProduce()
    {
        return this.roleValue.MonsterProduce();
    }

    /// <summary>
    /// Uses the monster's current home; the overload lets a caller ask about another building.
    /// </summary>
    public int BuffChangeProduce()
    {
        return this.BuffChangeProduce(this.roleValue.homeID);
    }

    /// <summary>
    /// Returns production after the passive buff, or raw production when no buff row matches
    /// passiveSkill. The buff applies in at most one way: everywhere when both BuffBuildingtpye and
    /// BuffListID are -1; otherwise when the building at homeID has BuffBuildingtpye as its type;
    /// otherwise when that building's working component makes product BuffListID. result + buffed -
    /// produce equals the buffed value: with produce 40 and BuffChangeProperty returning 52, the
    /// result is 40 + 52 - 40 = 52.
    /// </summary>
    public int BuffChangeProduce(int homeID)
    {
        int produce = this.MonsterProduce();
        int result = produce;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == homeID);
            // A -1 building type paired with any other BuffListID skips this early return and is
            // tested by the two checks below.
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
            }
            else if (LocalValue.mIns.workingCompDic.ContainsKey(homeID) && buffInfo.BuffListID == LocalValue.mIns.workingCompDic[homeID].productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
            }
        }
        return result;
    }

    /// <summary>
    /// Same rules as BuffChangeProduce for the current homeID, but BuffListID is matched against
    /// the given productID instead of the home's working component, so a result comes out for any
    /// productID without touching workingCompDic.
    /// </summary>
    public int TestBuffChangeProduce(string productID)
    {
        int produce = this.MonsterProduce();
        int result = produce;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
            }
            else if (buffInfo.BuffListID == productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Produce, produce, this.roleValue, this.roleValue.passiveSkill) - produce;
            }
        }
        return result;
    }

    /// <summary>
    /// Tells whether the passive buff would count for the given product. It is true for a buff
    /// whose building type and list are both -1. It is also true when the home building's type
    /// matches and the comma-split PropertyTpye1 contains exactly the token "15", and when
    /// BuffListID equals productID. Tokens are compared whole, so " 15" with a leading space does
    /// not match.
    /// </summary>
    public bool TestBuffAddToCompProduce(string productID)
    {
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    return true;
                }
            }
            // PropertyTpye1 must not be null, since Split is called on it for every buff that
            // reaches this line.
            string[] propertyTypes = buffInfo.PropertyTpye1.Split(new char[]
            {
                ','
            });
            if (buildingInfo != null && buffInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType && Array.Exists<string>(propertyTypes, (string p) => p == "15"))
            {
                return true;
            }
            if (buffInfo.BuffListID == productID)
            {
                return true;
            }
        }
        return false;
    }

    public int MonsterResearch()
    {
        return this.roleValue.MonsterResearch();
    }

    public int BuffChangeResearch()
    {
        return this.BuffChangeResearch(this.roleValue.homeID);
    }

    /// <summary>
    /// Same decision path as BuffChangeProduce(int), applied to research through
    /// PropertyTpye.Research.
    /// </summary>
    public int BuffChangeResearch(int homeID)
    {
        int research = this.MonsterResearch();
        int result = research;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
            }
            else if (LocalValue.mIns.workingCompDic.ContainsKey(homeID) && buffInfo.BuffListID == LocalValue.mIns.workingCompDic[homeID].productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
            }
        }
        return result;
    }

    /// <summary>
    /// Research counterpart of TestBuffAddToCompProduce; the building-type case needs the token
    /// "16" in PropertyTpye1.
    /// </summary>
    public bool TestBuffAddToCompResearch(string productID)
    {
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    return true;
                }
            }
            string[] propertyTypes = buffInfo.PropertyTpye1.Split(new char[]
            {
                ','
            });
            if (buildingInfo != null && buffInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType && Array.Exists<string>(propertyTypes, (string p) => p == "16"))
            {
                return true;
            }
            if (buffInfo.BuffListID == productID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Research counterpart of TestBuffChangeProduce, matching BuffListID against productID rather
    /// than the working component.
    /// </summary>
    public int TestBuffChangerResearch(string productID)
    {
        int research = this.MonsterResearch();
        int result = research;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
            }
            else if (buffInfo.BuffListID == productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Research, research, this.roleValue, this.roleValue.passiveSkill) - research;
            }
        }
        return result;
    }

    public int MonsterCreation()
    {
        return this.roleValue.MonsterCreation();
    }

    public int BuffChangeCreation()
    {
        return this.BuffChangeCreation(this.roleValue.homeID);
    }

    /// <summary>
    /// Creation version of BuffChangeProduce(int), with the same three ways a buff can apply and
    /// the same early return for a global buff.
    /// </summary>
    public int BuffChangeCreation(int homeID)
    {
        int creation = this.MonsterCreation();
        int result = creation;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
            }
            else if (LocalValue.mIns.workingCompDic.ContainsKey(homeID) && buffInfo.BuffListID == LocalValue.mIns.workingCompDic[homeID].productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
            }
        }
        return result;
    }

    /// <summary>
    /// Creation counterpart of TestBuffChangeProduce.
    /// </summary>
    public int TestBuffChangerCreation(string productID)
    {
        int creation = this.MonsterCreation();
        int result = creation;
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
                    return result;
                }
            }
            if (buildingInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
            }
            else if (buffInfo.BuffListID == productID)
            {
                result = result + BattleInfo.BuffChangeProperty(PropertyTpye.Creation, creation, this.roleValue, this.roleValue.passiveSkill) - creation;
            }
        }
        return result;
    }

    /// <summary>
    /// Creation counterpart of TestBuffAddToCompProduce; the building-type case needs the token
    /// "17".
    /// </summary>
    public bool TestBuffAddToCompCreation(string productID)
    {
        BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.roleValue.passiveSkill);
        if (buffInfo != null)
        {
            BuildingInfo buildingInfo = LocalValue.mIns.buildingInfo.Find((BuildingInfo p) => p.buildID == this.roleValue.homeID);
            if (buffInfo.BuffBuildingtpye == -1)
            {
                if (buffInfo.BuffListID == "-1")
                {
                    return true;
                }
            }
            string[] propertyTypes = buffInfo.PropertyTpye1.Split(new char[]
            {
                ','
            });
            if (buildingInfo != null && buffInfo != null && buffInfo.BuffBuildingtpye == buildingInfo.BuildingType && Array.Exists<string>(propertyTypes, (string p) => p == "17"))
            {
                return true;
            }
            if (buffInfo.BuffListID == productID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// MemberwiseClone copies fields one by one, so the clone shares the same roleValue and
    /// oreHelper objects. A Level change on either instance therefore goes to the shared RoleValue.
    /// </summary>
    public BuildingInfo getCopy()
    {
        return (BuildingInfo)base.MemberwiseClone();
    }

    /// <summary>
    /// Clones the fields, then gives the clone the object returned by roleValue.getCopy() in place
    /// of the shared reference; roleValue must not be null.
    /// </summary>
    public BuildingInfo getShallowCopy()
    {
        BuildingInfo buildingInfo = new BuildingInfo();
        buildingInfo = this.getCopy();
        buildingInfo.roleValue = this.roleValue.getCopy();
        return buildingInfo;
    }

    /// <summary>
    /// Copies the table row whose BuildingID equals BuildingRequire. If no row matches, Find
    /// returns null and the getCopy call throws NullReferenceException.
    /// </summary>
    public BuildingInfo nextBuildingInfo()
    {
        return LocalData.mIns.buildingInfoList.Find((BuildingInfo p) => p.BuildingID == this.BuildingRequire).getCopy();
    }

    /// <summary>
    /// Seconds left on the build: BuiltCD minus the whole seconds since RecoredBuiltTime. With
    /// BuiltCD 60, RecoredBuiltTime 100 and realtimeSinceStartup 130.7, (int)130.7 is 130, so 60 -
    /// 30 = 30. The result is not clamped and turns negative once the time has passed.
    /// </summary>
    public int BuiltCountDown()
    {
        return this.BuiltCD - ((int)Time.realtimeSinceStartup - this.RecoredBuiltTime);
    }

    /// <summary>
    /// Same arithmetic as BuiltCountDown, using RemainUpgradeTime and recodUpgradeTime.
    /// </summary>
    public int UpgradeCountDown()
    {
        return this.RemainUpgradeTime - ((int)Time.realtimeSinceStartup - this.recodUpgradeTime);
    }

    /// <summary>
    /// True when BuildingType equals any entry of the comma-separated LocalData.mIns.production
    /// list; the loop stops at the first match. Each entry is int.Parse'd, so an empty entry (for
    /// example one left by a trailing comma) or a non-number met before a match throws
    /// FormatException.
    /// </summary>
    public bool IsOperateBuild()
    {
        string[] array = LocalData.mIns.production.Split(new char[]
        {
            ','
        });
        for (int i = 0; i < array.Length; i++)
        {
            if (this.BuildingType == int.Parse(array[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same check against the LocalData.mIns.BuildingLevelnot list, with the same parsing rules.
    /// </summary>
    public bool IsBuildingLevelnot()
    {
        string[] array = LocalData.mIns.BuildingLevelnot.Split(new char[]
        {
            ','
        });
        for (int i = 0; i < array.Length; i++)
        {
            if (this.BuildingType == int.Parse(array[i]))
            {
                return true;
            }
        }
        return false;
    }
}
