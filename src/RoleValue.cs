/*
 * Holds the game's record types and two small UI components. RoleValue joins a static role row,
 * looked up in LocalData.mIns by ID, with bonuses for one instance, and works out food and
 * vitality over time from Time.realtimeSinceStartup. Several timer classes share one rule: the
 * time left equals a stored duration minus the real time elapsed since a recorded point, and it
 * goes negative once that time is up. Most table-row classes offer a MemberwiseClone copy.
 * FarmingColdDown opens a map tile's cooldown, polls it once a second from a coroutine, updates
 * the label and frame sprite, and then reports why it ended through a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

/// <summary>
/// Per-instance role state. Stat methods add this instance's flat bonuses to values that the static
/// role computes for the current Level.
/// </summary>
public class RoleValue
{
    private Role _role;
    /// <summary>
    /// If no role has been assigned, the first read looks up the static row whose RoleID equals
    /// TypeID and caches it. If nothing is found, _role stays null and the lookup runs again on the
    /// next read.
    /// </summary>
    public Role role {
        get {
            if (_role==null) {
                _role = LocalData.mIns.role.Find(p => p.RoleID == TypeID);
            }
            return _role;
        } set {
            _role = value;
        }
    }
    public int RoleExpCurr;
    float roleFood;
    public float RoleFood
    {
        get { return roleFood; }
        set { roleFood = value; }
    }
    public float foodTime;//记录当前食物量开始的时间
    public float recordFoodTime;//计算个数

    public int roleHpValue;//用于建筑物属性加成
    public int roleAttackValue;//用于建筑物属性加成
    public int roleDefenseValue;//用于建筑物属性加成
    public int roleProduceValue;
    public int roleResearchValue;
    public int roleCreationValue;
    public int homeID;
    public bool newCall;

    public string ID;   // 有3种情况！！！1.玩家英雄：真正的GUID  2.玩家怪物：真正的GUID  3.野怪：在LocalValue.CreateRoleValue
    public int TypeID;  // 静态表的ID

    public bool IsLock;
    public bool IsSell;
    public int CacheTeam;
    public int Team;
    public bool isFriend;

    public int Position;

    public int Exp;
    public int specialSkilllv = 1;
    public int passiveSkill = 1;
    public int passiveSkillLv = 1;
    public int Level = 1;

    public int SkillLevel = 1;

    public string OwnerID = "0"; //主人的ID，用于显示  主人的名字和联盟
    public string OwnerName = string.Empty;//神秘的主人名字，神秘的显示,对应野怪

    /// <summary>
    /// Raw stored vitality. Reads through Vitality may first apply pending regeneration, so this
    /// can lag behind what the property returns.
    /// </summary>
    private int _Vitality;
    /// <summary>
    /// Cached maximum vitality. Zero means not loaded yet, so MaxVitality goes back to the table.
    /// </summary>
    public int _MaxVitality;
    /// <summary>
    /// Seconds after recordVitalityTime at which the next vitality point is due. IsAddVitality
    /// rewrites it to the remainder of the current interval.
    /// </summary>
    public float NextAddVitalityTime;
    public float recordVitalityTime;

    /// <summary>
    /// Sets role from the row matching roleID (through getCopy), not through the TypeID lookup. It
    /// copies every saved value in as given.
    /// </summary>
    public RoleValue(int hi, int roleID, string biId, int lv, int psi, int pslv, int sslv, int exp, float hunger, float ft, int RoleHpValue, int RoleAttackValue, int RoleDefenseValue, int RoleProduceValue, int RoleResearchValue, int RoleCreationValue)
    {
        role = LocalData.mIns.role.Find(p => p.RoleID == roleID).getCopy();
        specialSkilllv = sslv;
        passiveSkill = psi;
        passiveSkillLv = pslv;
        RoleExpCurr = exp;
        RoleFood = hunger;
        // Starts the food clock now. HungerRate counts whole 300-second steps from this moment.
        recordFoodTime = Time.realtimeSinceStartup;
        foodTime = ft;
        ID = biId;
        Level = lv;
        roleHpValue = RoleHpValue;
        roleAttackValue = RoleAttackValue;
        roleDefenseValue = RoleDefenseValue;
        roleProduceValue = RoleProduceValue;
        roleResearchValue = RoleResearchValue;
        roleCreationValue = RoleCreationValue;
        homeID = hi;
    }

    //邻居监控
    public RoleValue(int bid, string ownID, int level)
    {
        // Neighbour-monitor constructor: only role, ID and Level are set, and every other field
        // keeps its declared default.
        role = LocalData.mIns.role.Find(p => p.RoleID == bid).getCopy();
        ID = ownID;
        Level = level;
    }

     public RoleValue()
     {
     }
     

    public RoleValue getShallowCopy()
    {
        // This fresh instance is thrown away at once, because getCopy replaces rv with a
        // MemberwiseClone.
        RoleValue rv = new RoleValue();
        rv = getCopy();
        // The clone would otherwise hold the same role reference as the original, so it gets the
        // object returned by role.getCopy() instead. If role resolves to null, this line throws a
        // NullReferenceException.
        rv.role = role.getCopy();
        return rv;
    }

    /// <summary>
    /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterHp()
    {
        // Example: a table Hp of 200 at the current Level plus a roleHpValue of 30 returns 230.
        // The five stat methods below follow the same pattern with their own bonus field.
        return role.Hp(Level) + roleHpValue;
    }

    /// <summary>
    ///  /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterAtk()
    {
        return role.Atk(Level) + roleAttackValue;
    }

    /// <summary>
    /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterDef()
    {
        return role.Def(Level) + roleDefenseValue;
    }

    /// <summary>
    /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterProduce()
    {
        return role.Produce(Level) + roleProduceValue;
    }

    /// <summary>
    ///  /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterResearch()
    {
        return role.Research(Level) + roleResearchValue;
    }

    /// <summary>
    /// 数值是BSR表里面的Data数据+动力源给与它月增的数据 + 别怪洗点加的数值
    /// </summary>
    /// <returns></returns>
    public int MonsterCreation()
    {
        return role.Creation(Level) + roleCreationValue;
    }

    //是不是当前的经验，int，需要查表，在BSR表里面的GrowingCurve对应具体表 
    public float ExpRate()
    {
        // Finds the growing row for the role's RoleExpType at the current Level. It divides
        // current experience by that row's RoleExp times role.RoleExpRate. Example: 50 experience
        // against a threshold of 100 × 2 gives 0.25.
        return RoleExpCurr / (LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == role.RoleExpType && p.RoleLevel == Level).RoleExp * role.RoleExpRate);
    }

    public float HungerRate()
    {
        // Whole 5-minute steps since recordFoodTime. The int cast truncates, so 750 seconds gives
        // 2 steps, and Max stops a negative result.
        var costTime = Mathf.Max(0, (int)((Time.realtimeSinceStartup - recordFoodTime) / 300f));
        // RoleFood itself is never lowered; the drop is worked out on each call. Example: food
        // 100, MonsterFoodReduce 10 and 2 steps give 80, which divided by RoleMaxFood 100 returns
        // 0.8. The floor at 0 keeps the rate from going negative.
        return Mathf.Max(0, RoleFood - (costTime * LocalData.mIns.configTransform["MonsterFoodReduce"])) / role.RoleMaxFood;
        
    }

    /// <summary>
    /// True only when a team whose ID equals Team exists in LocalValue.mIns.teamValue and its
    /// isInBattle flag is set. A missing team gives false.
    /// </summary>
    public bool IsInArray
    {
        get
        {
            TeamValue _tv = LocalValue.mIns.teamValue.Find(p => p.ID == Team);
            if (_tv == null)
            {
                return false;
            }
            if (_tv.isInBattle)
                return true;
            else
                return false;
        }
    }

    //体能值
    public int Vitality
    {
        set
        {            
            // Compares the raw field, not the getter, so pending regeneration is not applied
            // first. Falling from full starts a fresh regeneration clock, a full Healthtime from
            // now.
            if (_Vitality == MaxVitality && value < MaxVitality)
            {
                recordVitalityTime = Time.realtimeSinceStartup;
                NextAddVitalityTime = LocalData.mIns.config.Healthtime;
            }
            // Values above the maximum are clamped. There is no lower bound, so a negative value
            // is stored as given.
            if (value > MaxVitality)
            {
                _Vitality = MaxVitality;
            }
            else
            {
                _Vitality = value;
            }
        }
        get
        {
            // Reading below the maximum may add points and move the timer fields, so even a getter
            // call changes state.
            if (_Vitality < MaxVitality)
            {
                IsAddVitality();
            }            
            return _Vitality;
        }
    }

    public int MaxVitality
    {
        get
        {
            // Zero counts as not loaded, so a row whose RoleSpMax is 0 is searched again on every
            // read. A missing row logs an error and returns 0 without caching.
            if (_MaxVitality == 0)
            {
                var r = LocalData.mIns.role.Find(p => p.RoleID == TypeID);
                if (r != null)
                {
                    _MaxVitality = r.RoleSpMax;
                    return _MaxVitality;
                }
                Debug.LogError("找不到ID=" + TypeID + "的英雄");                
                return 0;
            }
            return _MaxVitality;
        }
    }

    public RoleValue getCopy()
    {
        // Shallow clone: reference fields such as _role point to the same objects as the original.
        return (RoleValue)MemberwiseClone();
    }

    public void SetPos(int p)
    {
        Position = p;
    }

    /// <summary>
    /// Returns true and adds vitality when the scheduled point is due. It adds one point for the
    /// due tick plus one for each further full Healthtime, clamped to the maximum. Example:
    /// Healthtime 60, recorded at 0, next due in 60, now 200. addTime is 140, so 2 + 1 = 3 points
    /// are added, the next wait becomes 60 − 140 % 60 = 40, and the record moves to 200, so the
    /// next point comes at 240.
    /// </summary>
    public bool IsAddVitality()
    {
        //现在的时间相对于上次增加体能值事件,是否已经满足增加体能的条件
        float addTime = Time.realtimeSinceStartup - recordVitalityTime - NextAddVitalityTime;
        if (addTime >= 0)
        {
            //计算在离线的情况下可以增加体能的次数
            int VitalityNum = (int)(addTime / LocalData.mIns.config.Healthtime);
            //重新计算体能值
            _Vitality += VitalityNum + 1;

            if (_Vitality > MaxVitality)
            {
                _Vitality = MaxVitality;
            }
            //时间取余重新计算下次增加体能值
            float nextAddVilatilityTime = LocalData.mIns.config.Healthtime - addTime % LocalData.mIns.config.Healthtime;
            NextAddVitalityTime = nextAddVilatilityTime;
            recordVitalityTime = Time.realtimeSinceStartup;
            
            return true;
        }
        return false;
    }
}



/// <summary>
/// One skill table row, filled field by field from the table data; getCopy gives a shallow
/// duplicate.
/// </summary>
[Serializable]
public class Skill
{
    public int SkillID;//技能id
    public String SkillName;//技能名字
    public int SkillLevel;//技能等级
    public int LaboratoryRequire;//图纸等怪物表
    public int SkillType;//技能类型 主动 or 被动or 死亡触发
    public int SkillUpgradeCD;//怪物图纸升到指定时间才可以升级此技能
    public int SkillUpgradeGold;//升级此技能所需要的金币
    public int SkillTrigger;//死亡触发类型根据死亡触发类型的不同显示的界面不同类型技能直接显示
    public int SkillTriggerParm;//死亡触发的时候的参数
    public float SkillCastRate;//主动触发技能概率
    public int SkillRangeType;//技能范围类型 配置烟圈 方形 扇形之类
    public float SkillRangeSize;//范围大小

    public int SkillDamageTpye;//作用类型 伤害or治疗
    public int SkillAttack;
    public int SkillRate;
    public string SkillBuffID1;
    public int SkillBuffLevel1;
    public int SkillBuffTime1;
    public int SkillBuffID2;
    public int SkillBuffLevel2;
    public int SkillBuffTime2;

    public string SkillDescription;//技能描述读表命中提示H3018
    //技能表现  以下全部为技能表现参阅文档技能配置规范
    public string CastEffect1;
    public string CastEffect2;
    public string CastEffect3;
    public string CastEffect5;
    public string CastSound;
    public string ThrowingEffect;
    public string HitEffect1;
    public string HitEffect2;
    public string HitEffect3;
    public string HitEffect4;
    public string HitEffect5;
    public string HitSound;
    public string BuffSite;
    public string BuffEffect;
    public string CastAnimation;
    public int SkillTarget; //攻击目标
    public int SkillDead; //死亡攻击

    public int SkillRangeAngle; //扇形角度
    public string SkillData; //技能的一些参数
    public string SkillSelfBuffID; //技能给自己的buff
    public Skill()
    {
    }

    public Skill getCopy()
    {
        return (Skill)MemberwiseClone();
    }

}

/// <summary>
/// One experience-curve row keyed by ExpType and RoleLevel, holding the experience threshold and
/// the resource costs for that level.
/// </summary>
[Serializable]
public class RoleGrowing
{
    public int RoleLevel;
    public int ExpType;
    public int RoleExp;
    public int RoleExpAll;
    public int RoleGold;
    public int RoleIron;
    public int RoleMagic;
    public int RoleGem;

    public RoleGrowing()
    {
    }

    /// <summary>
    /// Scales the row's cost by the rate and truncates toward zero. Example: RoleGem 15 at rate 0.5
    /// gives 7.
    /// </summary>
    public int RealityRoleGem(float roleExpRate)
    {
        return (int)(RoleGem * roleExpRate);
    }

    public int RealityRoleGold(float roleExpRate)
    {
        return (int)(RoleGold * roleExpRate);
    }

    public int RealityRoleIron(float roleExpRate)
    {
        return (int)(RoleIron * roleExpRate);
    }

    public int RealityRoleMagic(float roleExpRate)
    {
        return (int)(RoleMagic * roleExpRate);
    }

    /// <summary>
    /// Adds the costs of levelTime rows in a row, starting at this row's RoleLevel within the same
    /// ExpType, then scales once and truncates. Example: level 4 with levelTime 3 sums levels 4, 5
    /// and 6. A levelTime of zero or less returns 0.
    /// </summary>
    public int QuintictRealityRoleGem(int levelTime,float roleExpRate)
    {
        int total = 0;
        for (int i = 0; i < levelTime; i++)
        {
            total += LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == ExpType && p.RoleLevel == RoleLevel+i).RoleGem;
        }
        return (int)(total * roleExpRate);
    }

    /// <summary>
    /// Same sum-then-scale rule as the gem version, applied to RoleGold. Truncating only once can
    /// give more than adding per-level truncated values.
    /// </summary>
    public int QuintictRealityRoleGold(int levelTime,float roleExpRate)
    {
        int total = 0;
        for (int i = 0; i < levelTime; i++)
        {
            total += LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == ExpType && p.RoleLevel == RoleLevel + i).RoleGold;
        }
        return (int)(total * roleExpRate);
    }

    public int QuintictRealityRoleIron(int levelTime, float roleExpRate)
    {
        int total = 0;
        for (int i = 0; i < levelTime; i++)
        {
            total += LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == ExpType && p.RoleLevel == RoleLevel + i).RoleIron;
        }
        return (int)(total * roleExpRate);
    }

    public int QuintictRealityRoleMagic(int levelTime, float roleExpRate)
    {
        int total = 0;
        for (int i = 0; i < levelTime; i++)
        {
            total += LocalData.mIns.RoleGrowingList.Find(p => p.ExpType == ExpType && p.RoleLevel == RoleLevel + i).RoleMagic;
        }
        return (int)(total * roleExpRate);
    }
}

/// <summary>
/// Buff table row. BuffTime, BuffLevel and BuffGroup are filled at run time rather than from the
/// table.
/// </summary>
[Serializable]
public class BuffInfo
{
    public int BuffID;
    public string BuffName;
    public int BuffType;
    public int BuffMaxStack;
    public int BuffBuildingtpye;
    public string BuffListID;
    public string PropertyTpye1;
    public string Plus1;
    public string Multiply1;
      public  string LevelPlus1;
      public float Tick;
      public int TickDamage;
    public int CoverType;
    public int BuffRemove;
    public int SpecialType;
    public string BuffIcon;
    public string Description;
    //表现
    public int BuffSite;
    public string BuffEffect;

    //以下属性不能读表加上。
    public float BuffTime;
    //增加的等级
    public int BuffLevel;
    public int BuffGroup;

    public BuffInfo()
    {
    }


    /// <summary>
    /// Shallow duplicate, so each applied buff can carry its own BuffTime and BuffLevel.
    /// </summary>
    public BuffInfo GetCopy()
    {
        return (BuffInfo)MemberwiseClone();
    }
}

public class SkillLevel
{
    public int level;
    public float leftTime;
    public float recordTimetime;

    public SkillLevel()
    {

    }

    /// <summary>
    /// Returns seconds left, not a flag. Example: leftTime 60 recorded at 100, read at 130, gives
    /// 30. Zero or below means the upgrade is done.
    /// </summary>
    public float IsUpgrading()
    {
        return (leftTime - (Time.realtimeSinceStartup - recordTimetime));
    }
}

public class RobResource
{
    public int ownID;
    public int goldRob;
    public int mineRob;
    public int springRob;
}

public class TeamValue
{
    /// <summary>
    /// True only while the team is still flagged as in battle and its battle time has reached zero
    /// or below.
    /// </summary>
    public bool isHavest
    {
        get
        {
            return isInBattle && IsInBattle() <= 0;
        }
    }

    public int ID;

    //监控寄存时间点
    public float recordTime;

    //剩余时间
    public float timeLeft;

    //是否正在战斗法
    public bool isInBattle;

    //剩余时间
    public float IsInBattle()
    {
        // leftTime minus elapsed real time since recordTime; the same arithmetic as the other
        // timers here.
        return (timeLeft - (Time.realtimeSinceStartup - recordTime));
    }
}

public class PropItem
{
    public string ItemID;
    public int ItemBonusID;
    public string ItemBuildingID;
    public int Sound;
    public int ItemSale;
    public int ItemCount;
    public int ItemType;
    public int ItemRank;
    public string ItemName;
    public int ResType;//资源类型 0没有资源消耗   1 金币 2铁 3魔法 4钻石  5公会资源  6道具
    public int ItemBuffID;
    public string Description;
    public string Icon;
    public bool ItemUse;//是否可以使用
    /// <summary>
    /// Shallow duplicate of the item row.
    /// </summary>
    public PropItem GetCopy()
    {
        return (PropItem)MemberwiseClone();
    }

}

public class PropItemValue
{
    public string ItemID;
    public int ItemCount;
}



/// <summary>
/// 侵略怪物 存储被侵略怪物的等级和收获
/// </summary>
public class InfestMonster
{
    public int ID;           //侵略怪物ID -1表示没被侵略
    public int Level;       // 怪物等级
    public int Gole;         //金币收获
    public int Mine;          //铁收获
    public int Spring;         //魔法收获
    public int Diamond;         //钻石收获
}



/// <summary>
/// 挖矿事件
/// </summary>
[Serializable]
public class DigEvent
{
    public int EventID;          //事件ID 用于随机事件
    public int EventType;        //事件类型
    public int HomeLv;           //要求老巢等级

    public int BTime;             //战斗时间

    //战斗奖励AGold ATieKuang AMoQuan 
    public int AGold;            //攻打金币
    public int ATieKuang;        //攻打铁矿
    public int AMoQuan;          //攻打魔力
    public int Atime;            //挖矿时间

    //挖矿奖励Jinbi Tiekuang Moquan
    public int Jinbi;            //挖矿金币
    public int TieKuang;         //挖矿铁
    public int MoQuan;           //挖矿魔力
    public int Zuanshi;          //钻石

    public int TeamID;           //战斗怪物组
}

[Serializable]
public class MonsterTeam
{
    public int TeamID;           //怪物组ID
    public string TeamName;      //怪物组名
    public int MonsterID1;        //怪物ID
    public int MonsterLv1;        //怪物等级
    public int MonsterID2;        //怪物ID
    public int MonsterLv2;        //怪物等级
    public int MonsterID3;        //怪物ID
    public int MonsterLv3;        //怪物等级
    public int MonsterID4;        //怪物ID
    public int MonsterLv4;        //怪物等级
    public int MonsterID5;        //怪物ID
    public int MonsterLv5;        //怪物等级
}


public class Config
{
    public List<int> BuildingFight = new List<int>();
    
    public int GoleRobRate;
    public int MineRobRate;
    public int SpringRobRate;

    public int Healthcon;
    /// <summary>
    /// Read by RoleValue as the number of real-time seconds per vitality point.
    /// </summary>
    public int Healthtime;
    public int Healthrep;
    
    public Dictionary<string, int> dictHeroOutRate = new Dictionary<string, int>();
    public int WarMoney;

    public int WarTime;
    public int HeroNum;

}

/// <summary>
/// 配方
/// </summary>
[Serializable]
public class OperateRecipe
{
    public string ProductID;
    public string ProductName;
    public int ProduceReq;
    public int ResearchReq;
    public int CreationReq;
    public int LevelReq;
    public int GoldReq;
    public int IronReq;
    public int MagicReq;
    public int DiamondReq;
    public string ItemReq;
    public int ItemReqCount;
    public int Cdtime;
    public int ExpGain;
    public int GoldGain;
    public int IronGain;
    public int MagicGain;
    public string ItemGain;
    public int ItemGainCount;
    public int BonusID;
    public string ProduceAdd;
    public string ResearchAdd;
    public string CreationAdd;
    public string ProductIcon;
    public string BuffAdd;//产出道具  buffid|持续时间   10024|10,1011|12   1012|15

    /// <summary>
    /// Shallow duplicate; the string fields such as BuffAdd are shared, but strings are immutable.
    /// </summary>
    public OperateRecipe GetCopy()
    {
        return (OperateRecipe)MemberwiseClone();
    }
}

/// <summary>
/// 研究室起始表保存至数据库的对象
/// </summary>
public class WorkingComp
{
    public int ownID;
    public string productID;
    /// <summary>
    /// 剩余时长
    /// </summary>
    public float timeLeft;
    
    /// <summary>
    /// 时间记录点
    /// </summary>
    public float recordTime;
    
    /// <summary>
    /// 制造所需总时间
    /// </summary>
    public float CDtime;

    /// <summary>
    /// 剩余时间
    /// </summary>
    public float LeftWorkingTime()
    {
        // Goes negative after the work time has passed; it is never clamped.
        return (timeLeft - (Time.realtimeSinceStartup - recordTime));
    }

    public bool IsWorking()
    {
        // IsWorking and IsWorkingEnd are exact complements: above zero versus zero or below.
        return LeftWorkingTime() > 0;
    }

    public bool IsWorkingEnd()
    {
        return LeftWorkingTime() <= 0 ? true : false;
    }

    /// <summary>
    /// 剩余时间比例
    /// </summary>
    /// <returns></returns>
    public float LeftTimeRate()
    {
        // Fraction of time elapsed, not left. Example: CDtime 100 with 25 left gives 0.75. It
        // exceeds 1 once the remaining time is negative, and a CDtime of 0 gives a float Infinity
        // or NaN.
        return (CDtime - LeftWorkingTime()) / CDtime;
    }
}

public class OreHelper
{

    public string buffID;       //加成的buffId
    public float buffTime;      //buff加成的时长
    public float recordTime;    //储存的当前拥有buff的时间

    public OreHelper GetCopy()
    {
        return (OreHelper)MemberwiseClone();
    }

    public float LeftTime()
    {
        // Buff seconds remaining. Negative once the buff has run out.
        return (buffTime - (Time.realtimeSinceStartup - recordTime));
    }

}



public class TeamInfo
{
    public string ID;
    public int Position;
    public int Team;

    /// <summary>
    /// Copies the placement fields from the role and returns this instance so the call can be used
    /// inline.
    /// </summary>
    public TeamInfo GetFromRoleValue(RoleValue rv)
    {
        ID = rv.ID;

        Team = rv.Team;
        Position = rv.Position;
        return this;
    }
}

public class HeroIDAndPos
{
    public string ID;
    public int Pos;
    public string OwnerID;
}

#region Mission

/// <summary>
/// 剧情任务 对应表格
/// </summary>
[Serializable]
public class Mission
{
    /// <summary>
    /// Starts as "-1" unless the table sets it.
    /// </summary>
    public string GameState = "-1";
    public int TutorialId;
    public string TutorialName;
    public int DungeonLevel;
    public int TutorialTrigger1;
    public string TriggerData1 = null;
    public bool triggerComplete1 = false;

    public int TutorialTrigger2;
    public string TriggerData2 = null;
    public bool triggerComplete2 = false;

    public int TutorialPurpose1;
    public string PurposeData1;
    public int TutorialPurpose2;
    public string PurposeData2;
    public int DiamondBonus;
    public int GoldBonus;
    public int IronBonus;
    public int MagicBonus;
    public int ItemBonus;
    public int ItemCounts;

    public string PurposeDes;
    public string TutorialDes;
    public string TutorialIcon;
    public string Tutorial;
    public string TutorialFirst;
    public int TutorialMust;
    public int TutorialPosition;
    public float TutorialDelay;
}

[Serializable]
public class MissionValue
{
    Mission _mission;
    public int ID;
    /// <summary>
    /// Lazy lookup by ID on first read, cached afterwards. A missing mission stays null and is
    /// searched again on each read.
    /// </summary>
    public Mission mission
    {
        get
        {
            if (_mission == null)
            {
                _mission = LocalData.mIns.mission.Find(p => p.TutorialId == ID);
            }
            return _mission;
        }
        set
        {
            _mission = value;
        }
    }

    public bool conditionComplete1;
    public bool conditionComplete2;
    public MissionState missionState = MissionState.Running;

    public int ComPareType(ConditionType ct)
    {
        // Returns 1 for these three condition kinds and 0 for every other kind.
        if (ct == ConditionType.MonsterMaxLevel
            || ct == ConditionType.HeroMaxLevel
            || ct == ConditionType.DungenLevel)
            return 1;

        return 0;
    }
}
#endregion



public class GiftValue
{
    public int MoneyAmount;
    public int State;

    public GiftValue()
    {

    }

    public GiftValue(int _MoneyAmount,int _State)
    {
        MoneyAmount = _MoneyAmount;
        State = _State;
    }
}

/// <summary>
/// 保护铁盾
/// </summary>
[Serializable]
public class ProtectShiled
{
    public int protectID;
    public int protectTime;
    public int protectNum;
    public int protectLtime;
}



[Serializable]
public class Timer
{
    public int ID;
    public float leftTime;
    public float recordTime;

    /// <summary>
    /// Seconds of protection left. Negative once expired.
    /// </summary>
    public float LeftProtectTime()
    {
        return leftTime - (Time.realtimeSinceStartup - recordTime);
    }
}

[Serializable]
public class NoticeItemValue
{
    public string ID;

    public List<int> listRoleID = new List<int>();
    public List<PropItemValue> listPropItemValue = new List<PropItemValue>();
    public string Title;
    public string Sender;
    public string Date;
    public string Content;
    public int Type;
    public bool IsRead;

    public int DiamondEtc;
    public int GoldEtc;
    public int IronEtc;
    public int PowerEtc;
}


/// <summary>
/// 带有提示类型的怪物或英雄值
/// </summary>
public class HeroOrMonsterAwardValue
{
    public int id;
    public int Type; // 1英雄 2怪物 3道具
}

[Serializable]
public class RobRate
{
    public int Lv;

    public int aLv1;

    public int aLv2;

    public int aLv3;

    public int aLv4;

    public int aLv5;

    public int aLv6;

    public int aLv7;

    public int aLv8;

    public int aLv9;

    public int aLv10;
}

#region 登录 场景测试Sence 滑动云的UV旋转

public class CloudUVAnimation : MonoBehaviour
{
    public UITexture uiTexture;
    float uvx = 0f;
    public float speed = 1f;

    void FixedUpdate()
    {
        // Moves by fixedDeltaTime × speed on each physics step. At speed 1 one full scroll takes
        // about one second, and a negative speed scrolls the other way.
        uvx = uvx + Time.fixedDeltaTime * speed;
        // Wrapping resets to 0 instead of carrying the overshoot, which keeps the offset within
        // (−1, 1).
        if (uvx <= -1.0f)
        {
            uvx = 0.0f;
        }
        else if (uvx >= 1.0f)
        {
            uvx = 0.0f;
        }
        uiTexture.uvRect = new Rect(uvx, 0f, 1f, 1f);
    }

    void OnDisable()
    {
        // Restores the untouched rect so the scroll starts from the origin when re-enabled.
        uvx = 0f;
        uiTexture.uvRect = new Rect(0f, 0f, 1f, 1f);
    }
}
/// <summary>
/// Countdown badge shown over a farming map tile. It is pooled and despawned through PoolManager's
/// "Pool".
/// </summary>
public class FarmingColdDown : MonoBehaviour{
	public Animation mAnimation;
	private MapTile mt;
    [HideInInspector]
    public Map belongToMap;//所属的map对象

    #region Label刷新

    public UILabel labelTime;
    public UISprite spriteShow;
    public bool isHightLight = false;

	private System.TimeSpan timeSpan;

	private int _timeLeft;

	/// <summary>
	/// The setter formats seconds into the largest unit. Example: 90061 seconds (1 day 1 hour 1
	/// minute 1 second) shows days and hours only, and 3700 seconds shows only the hour. Zero shows
	/// "0" seconds. The sprite is then updated.
	/// </summary>
	public int timeLeft
	{
		get{
			return _timeLeft;
		}
		set{
			_timeLeft = value;
            timeSpan = TimeSpan.FromSeconds(value);

			int days = timeSpan.Days;
			int hours = timeSpan.Hours;
			int minutes = timeSpan.Minutes;
			int seconds = timeSpan.Seconds;

			if(days > 0) {
				if(hours > 0){
					labelTime.text = days+MLocalization.instance.Get("ui_cd_10004")+hours+MLocalization.instance.Get("ui_cd_10003");						
				}else{
					labelTime.text = days+MLocalization.instance.Get("ui_cd_10004");
				}
			}
			else if(hours > 0) {
					labelTime.text = hours+MLocalization.instance.Get("ui_cd_10003");					
			}
			else if(minutes > 0) {
					labelTime.text = minutes+MLocalization.instance.Get("ui_cd_10002");
			}
			else if(seconds > 0) {
				labelTime.text = seconds+MLocalization.instance.Get("ui_cd_10001");
			}
			else {
				labelTime.text = "0"+MLocalization.instance.Get("ui_cd_10001");
			}

			if (!isHightLight) {				
				// LowLight divides by totalTime, so totalTime must already be set before timeLeft
				// is assigned.
				LowLight(value);		
			} else {
				HightLight();
			}
		}
	}

	/// <summary>
	/// 设置估算时间，如果条件允许话应该着手重构此代码段
	/// </summary>
	/// <param name="cdTime">CD时间.</param>
	public void EstimateTime(float cdTime){
		// Same formatting as the timeLeft setter, but it leaves _timeLeft and the sprite untouched
		// and shows an empty label at zero.
		timeSpan = TimeSpan.FromSeconds(cdTime);
		
		int days = timeSpan.Days;
		int hours = timeSpan.Hours;
		int minutes = timeSpan.Minutes;
		int seconds = timeSpan.Seconds;
		
		if(days > 0) {
			if(hours > 0){
				labelTime.text = days+MLocalization.instance.Get("ui_cd_10004")+hours+MLocalization.instance.Get("ui_cd_10003");						
			}else{
				labelTime.text = days+MLocalization.instance.Get("ui_cd_10004");
			}
		}
		else if(hours > 0) {
			labelTime.text = hours+MLocalization.instance.Get("ui_cd_10003");					
		}
		else if(minutes > 0) {
			labelTime.text = minutes+MLocalization.instance.Get("ui_cd_10002");
		}
		else if(seconds > 0) {
			labelTime.text = seconds+MLocalization.instance.Get("ui_cd_10001");
		}
		else {
			labelTime.text = string.Empty;
		}
		
	}
	
	public void HightLight(){
        spriteShow.spriteName = "frame_gird";
    }
	
	public void LowLight(int value)
	{
        // Chooses the frame by the fraction left. Example with totalTime 90: 45 (0.5) gives
        // frame_dig2, 20 gives frame_dig3, and 70 or 0 gives frame_dig1. A totalTime of 0 always
        // falls through to frame_dig1.
        if ((float)value / (float)totalTime < (2.0f / 3.0f) && (float)value / (float)totalTime > (1.0f / 3.0f))
        {
            // The name is assigned only when it differs, so repeated ticks don't reset the sprite.
            switch (spriteShow.spriteName)
            {
                case "frame_dig2":
                    break;
                default:
                    spriteShow.spriteName = "frame_dig2";
                    break;
            }
        }
        else if ((float)value / (float)totalTime <= (1.0f / 3.0f) && (float)value / (float)totalTime > 0f)
        {
            switch (spriteShow.spriteName)
            {
                case "frame_dig3":
                    break;
                default:
                    spriteShow.spriteName = "frame_dig3";
                    break;
            }
        }
        else
        {
            switch (spriteShow.spriteName)
            {
                case "frame_dig1":
                    break;
                default:
                    spriteShow.spriteName = "frame_dig1";
                    break;
            }

        }
    }
	#endregion

	void Awake(){
		// Registers for the scene's click-through callback once, when the badge is created.
		CoverSceneMange.mIns.AddOppositeDelegate(DelegateOnClick);
	}

	void DelegateOnClick(GameObject go){
		if(gameObject.activeSelf){
            Map map = belongToMap;
            // While the map is still opening, a click only clears the highlight. Otherwise the
            // badge detaches from its map and returns itself to the pool.
            if (map != null && map.isOpen == GroundState.Opening)
            {
                isHightLight = false;
            }
            else
            {
                if (map != null)
                {
                    map.GetComponent<Map>().farmingColdDownT = null;
                }
                PathologicalGames.PoolManager.Pools["Pool"].Despawn(transform);
            }
        }
	}

	public void StartFarm (int time, Map map,System.Action<FarmerOverType> result)
    {
        // Resets the end reason so a reused pooled badge does not exit at once.
        farmerOverType = FarmerOverType.Normal;
        labelTime.text = time.ToString();
		// Assignment runs right to left, so totalTime is set before the timeLeft setter calls
		// LowLight. This also overwrites the label written just above.
		timeLeft  = totalTime = time;
		StartCoroutine(YieldFarm(map,result));
	}
	
	System.Collections.IEnumerator YieldFarm(Map map, System.Action<FarmerOverType> result)
    {
		this.belongToMap = map;
		// Opens the tile's cooldown using the starting timeLeft.
		mt = LocalValue.mIns.OpenSoil (map.column, map.row, timeLeft);	
	    // Real time is truncated to whole seconds when stored.
	    SetCdRecordTime((int)Time.realtimeSinceStartup);
        //正常倒计时
		while (mt.CdCount() > 0 && farmerOverType == FarmerOverType.Normal)
        {
            yield return new WaitForSeconds(1);
            timeLeft = mt.CdCount();
        }
        // Clears the tile's timer in every case before reporting, so the callback always sees a
        // stopped tile.
        mt.CdTime = 0;
        mt.RecordTime = 0;
        result(farmerOverType);
    }

    public void Cancel()
    {
        // Needs StartFarm to have run first. The tile timer is zeroed at once, while the coroutine
        // notices within a second and still invokes the result with Cancel.
        mt.CdTime = 0;
        mt.RecordTime = 0;

        farmerOverType = FarmerOverType.Cancel;
    }
    public void FashFinish()
    {
        farmerOverType  = FarmerOverType.FastFinish;
	}
	
    public System.Collections.IEnumerator PlayLevelUp()
    {
        if (!mAnimation.isPlaying)
        {

            // Moving the pivot to the bottom and lowering the sprite by half its height keeps it
            // in place on screen while the clip scales it from its base. Both are restored after
            // the clip length.
            Vector3 lastPosition = spriteShow.transform.localPosition;
            spriteShow.pivot = UIWidget.Pivot.Bottom;
            spriteShow.transform.localPosition = new Vector3(lastPosition.x, lastPosition.y - spriteShow.height / 2, lastPosition.z);
            mAnimation.Play("Component_scale1");
            yield return new WaitForSeconds(mAnimation["Component_scale1"].length);
            spriteShow.pivot = UIWidget.Pivot.Center;
            spriteShow.transform.localPosition = lastPosition;
        }
    }
	#region Event handler method
	void OnDisable(){
		// Closes the detail grid only if this badge was the highlighted one.
		if (isHightLight && CompDetailGridContoller.mIns != null) {
			CompDetailGridContoller.mIns.MoveHide ();			
		}
		isHightLight = false;
	}
	#endregion

    /// <summary>
    /// Denominator for LowLight, set only by StartFarm.
    /// </summary>
    private int totalTime;
    public FarmerOverType farmerOverType;
    #region
    public int CdCount()
    {
        // Returns 0 before any tile has been opened.
        if (mt != null)
        {
           return  mt.CdCount();
        }
        return 0;
    }
    public int SetCdLeftTime(int t)
    {
        // Writes straight into the tile and returns the assigned value. Like SetCdRecordTime, it
        // needs StartFarm to have opened a tile.
        return mt.CdTime = t;
    }
    public int SetCdRecordTime(int t)
    {
        return mt.RecordTime = t;
    }
    #endregion

}
#endregion
