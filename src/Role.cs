/*
 * Holds one role's table stats and turns them into level-scaled values. Hp, Atk, Def, Produce,
 * Research and Creation each pass a base value and its growth rate to Formula. The Max* methods
 * return fixed caps with no level applied. NextEvolutionRole looks up the evolved role in
 * LocalData by RoleEvolutionID.
 */
using System;
using UnityEngine;

[Serializable]
public class Role
{
    public int RoleID;

    public string RoleName;

    public int RoleType;

    public int RoleSex;

    public int RolePopulation;

    public string RolePlace;

    public float RoleGrow;

    public float RoleExpRate;

    public int RoleLevel;

    public int RoleLevelMax;

    public int RoleEvolutionLv;

    public float RoleHpGrow;

    public float RoleAttackGrow;

    public float RoleDefenseGrow;

    public float RoleProduceGrow;

    public float RoleResearchGrow;

    public float RoleCreationGrow;

    public int RoleSpMax;

    public int RoleHp;

    public int RoleAttack;

    public int RoleDefense;

    public int RoleProduce;

    public int RoleResearch;

    public int RoleCreation;

    public int RoleRecover;

    public int RoleSpeed;

    public int RolePatrol;

    public int RoleRangetype;

    public int RoleAttacktype;

    public float RoleRange;

    public int RoleGrade;

    public float RoleAttackRate;

    public int RoleSpecialDamage;

    public int RoleDamageRate;

    public int RoleCritRate;

    public int RoleDamageReduce;

    public int RoleDefenseIgnore;

    public int RoleVampire;

    public int RoleAgainst;

    public int RoleAttackSkill;

    public int RoleSpecialSkill;

    public int RolePassiveSkill1;

    public int RolePassiveSkill2;

    public int RolePassiveSkill3;

    public int RoleEvolutionID;

    public int EvolutionRes;

    public string EvolutionMonster;

    public string Description;

    public string SkillDescription;

    public string RoleIconRes;

    public string RoleRes;

    public int RoleExpType;

    public int RoleExp;

    public int EvolutionResGold;

    public int EvolutionResIron;

    public int EvolutionResMagic;

    public int RoleDungeoncore;

    public int ResType;

    public int ResNum;

    public int RoleRank;

    public string Sound;

    public int RoleMaxFood;

    public float RoleSkillCombine;

    public float RoleAdditionalRate;

    public int RoleHpMax;

    public int RoleAttackMax;

    public int RoleDefenseMax;

    public int RoleProduceMax;

    public int RoleResearchMax;

    public int RoleCreationMax;

    /// <summary>
    /// Every field is a value type or an immutable string, so this member-wise clone is independent
    /// of the original.
    /// </summary>
    public Role getCopy()
    {
        return (Role)base.MemberwiseClone();
    }

    public int Hp(int level)
    {
        return this.Formula(this.RoleHp, this.RoleHpGrow, level);
    }

    public int Atk(int level)
    {
        return this.Formula(this.RoleAttack, this.RoleAttackGrow, level);
    }

    public int Def(int level)
    {
        return this.Formula(this.RoleDefense, this.RoleDefenseGrow, level);
    }

    public int Produce(int level)
    {
        return this.Formula(this.RoleProduce, this.RoleProduceGrow, level);
    }

    public int Research(int level)
    {
        return this.Formula(this.RoleResearch, this.RoleResearchGrow, level);
    }

    public int Creation(int level)
    {
        return this.Formula(this.RoleCreation, this.RoleCreationGrow, level);
    }

    /// <summary>
    /// RoleType 0 keeps the base value at every level. Types 1 and 2 add (level - 1) * grow *
    /// growScale, where growScale = 297 / (298 - level) rises with level. With base 100, grow 2 and
    /// level 100: growScale = 297 / 198 = 1.5, so the result is 100 + 99 * 2 * 1.5 = 397. At level
    /// 1 growScale is 1 and the bonus is 0. Any other RoleType logs an error and returns -1.
    /// </summary>
    public int Formula(int basePropert, float grow, int level)
    {
        float growScale = 297f / (298 - level);
        if (this.RoleType == 0)
        {
            return basePropert;
        }
        if (this.RoleType == 1 || this.RoleType == 2)
        {
            return (int)(basePropert + (level - 1) * grow * growScale);
        }
        // Callers receive -1 for an unsupported RoleType rather than an exception.
        Debug.LogError("血量计算错误;");
        return -1;
    }

    public int MaxHp()
    {
        return this.RoleHpMax;
    }

    public int MaxAtk()
    {
        return this.RoleAttackMax;
    }

    public int MaxDef()
    {
        return this.RoleDefenseMax;
    }

    public int MaxProduce()
    {
        return this.RoleProduceMax;
    }

    public int MaxResearch()
    {
        return this.RoleResearchMax;
    }

    public int MaxCreation()
    {
        return this.RoleCreationMax;
    }

    /// <summary>
    /// Returns null when no role has that RoleID, which includes RoleEvolutionID -1 unless some
    /// role uses that ID.
    /// </summary>
    public Role NextEvolutionRole()
    {
        return LocalData.mIns.role.Find((Role p) => p.RoleID == this.RoleEvolutionID);
    }
}
