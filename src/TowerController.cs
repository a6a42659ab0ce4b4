/*
 * Drives a fixed building in battle: it runs no behavior tree, attacks when an enemy enters its
 * trigger, and shows a resource hit effect while being damaged. Initial strips the Behavior
 * component and runs the base setup. YieldInitial then subscribes OnHPChange a frame later, but
 * only when resCount is above 0. OnHPChange shows the effect and schedules CheckIsBeAttacking,
 * which hides it after two quiet seconds; OnDeath removes it.
 */
using System;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class TowerController : BaseAI
{
    private GameObject resourcePartical;

    private float lastHitTime;

    private int lastHP;

    public override void Initial(RoleValue rv, Role ro, int pos, string tag)
    {
        // Looks the Behavior up if the field is empty, then destroys it so no behavior tree runs
        // on a tower; Destroy takes effect at the end of the frame.
        if (this.behavior == null)
        {
            this.behavior = base.gameObject.GetComponent<Behavior>();
        }
        if (this.behavior != null)
        {
            UnityEngine.Object.Destroy(this.behavior);
        }
        // The icon child becomes the body before base.Initial runs. Without that child,
        // base.Initial and the hitTransform setup are skipped, yet YieldInitial still starts.
        Transform iconTransform = base.transform.FindChild("IconParent/Icon");
        if (iconTransform)
        {
            this.body = iconTransform.gameObject;
            base.Initial(rv, ro, pos, tag);
            this.battleInfo.hitTransform = base.transform;
        }
        else
        {
            MonoBehaviour.print(ro.RoleID + "???????????????????????????" + base.gameObject.name);
        }
        base.StartCoroutine(this.YieldInitial());
    }

    /// <summary>
    /// Yielding a plain value makes Unity resume on the next frame, so resCount is read one frame
    /// after Initial.
    /// </summary>
    private System.Collections.IEnumerator YieldInitial()
    {
        yield return 1;
        if (this.battleInfo.buildComponent.resCount > 0)
        {
            this.battleInfo.onHPChange += this.OnHPChange;
        }
        yield break;
    }

    /// <summary>
    /// The first call with a BuildingInfo and positive HP creates the effect matching ResType,
    /// parented at local z -100. Later calls reactivate it when HP drops. Every call updates lastHP
    /// and schedules its own check two seconds later.
    /// </summary>
    private void OnHPChange(int _hp, int _maxHP, BuildingInfo _bi)
    {
        if (_bi != null && this.resourcePartical == null && _hp > 0)
        {
            if (_bi.ResType == (int)ResType.Spring)
            {
                this.resourcePartical = UnityEngine.Object.Instantiate(Resources.Load("Particals/Magicmine_hit")) as GameObject;
            }
            else if (_bi.ResType == (int)ResType.Gold)
            {
                this.resourcePartical = UnityEngine.Object.Instantiate(Resources.Load("Particals/Goldmine_hit")) as GameObject;
            }
            else if (_bi.ResType == (int)ResType.Iron)
            {
                this.resourcePartical = UnityEngine.Object.Instantiate(Resources.Load("Particals/Ironmine_hit")) as GameObject;
            }
            this.resourcePartical.transform.parent = base.transform;
            this.resourcePartical.transform.localPosition = new Vector3(0f, 0f, -100f);
            this.lastHitTime = Time.time;
            this.lastHP = _hp;
        }
        else if (_hp < this.lastHP)
        {
            this.lastHitTime = Time.time;
            if (this.resourcePartical)
            {
                this.resourcePartical.SetActive(true);
            }
        }
        this.lastHP = _hp;
        base.Invoke("CheckIsBeAttacking", 2f);
    }

    /// <summary>
    /// With HP drops at t=10 and t=11, the check near t=12 sees about 1 s and keeps the effect; the
    /// check near t=13 hides it once more than 2 s have passed.
    /// </summary>
    private void CheckIsBeAttacking()
    {
        if (Time.time - this.lastHitTime > 2f && this.resourcePartical)
        {
            this.resourcePartical.SetActive(false);
        }
    }

    /// <summary>
    /// The enemy's BattleInfo comes from the collider's parent. BeginAttack is started by name, so
    /// it can also be stopped by name.
    /// </summary>
    public override void OnTriggerIn(Collider other)
    {
        if (this.CheckIsEnemy(other.tag))
        {
            this.attackTarget = other.transform.parent.GetComponent<BattleInfo>();
            base.StartCoroutine("BeginAttack");
        }
    }

    /// <summary>
    /// Cast and hit slots holding "-1" are skipped. Each target with a BaseAI gets AddBuff and
    /// CaculatDamage damage, and live targets get hit slots 1, 2, 4 and 5. Slot 3 plays once, on
    /// attackTarget, which after the loop is the last target with a BaseAI, or the trigger target
    /// if none had one.
    /// </summary>
    public override System.Collections.IEnumerator BeginAttack()
    {
        bool isSpecial = false;
        this.skill = this.battleInfo.GetSkill(out isSpecial);
        if (this.skill != null)
        {
            if (this.skill.CastEffect1 != "-1")
            {
                this.castPartical1 = this.AddEffect(this.skill.CastEffect1, ParticalType.Bound, true);
            }
            if (this.skill.CastEffect2 != "-1")
            {
                this.castPartical2 = this.AddEffect(this.skill.CastEffect2, ParticalType.NoBound, true);
            }
            if (this.skill.CastEffect3 != "-1")
            {
                this.castPartical3 = this.AddEffect(this.skill.CastEffect3, ParticalType.World, true);
            }
            if (this.skill.CastEffect5 != "-1")
            {
                this.castPartical5 = this.AddEffect(this.skill.CastEffect5, ParticalType.WorldAndFollow, true);
            }
            this.hitTargets = base.GetTargets(this.skill);
            foreach (BattleInfo bi in this.hitTargets)
            {
                BaseAI targetAI = bi.transform.GetComponent<BaseAI>();
                if (targetAI != null)
                {
                    this.AddBuff();
                    this.attackTarget = targetAI.battleInfo;
                    targetAI.battleInfo.AddHP(base.CaculatDamage(this.battleInfo, this.attackTarget, this.skill), null);
                }
                if (bi != null && !bi.isDead)
                {
                    if (this.skill.HitEffect1 != "-1")
                    {
                        bi.baseAI.AddEffect(this.skill.HitEffect1, ParticalType.Bound, true);
                    }
                    if (this.skill.HitEffect2 != "-1")
                    {
                        bi.baseAI.AddEffect(this.skill.HitEffect2, ParticalType.NoBound, true);
                    }
                    if (this.skill.HitEffect4 != "-1")
                    {
                        bi.baseAI.AddEffect(this.skill.HitEffect4, ParticalType.World, true);
                    }
                    if (this.skill.HitEffect5 != "-1")
                    {
                        bi.baseAI.AddEffect(this.skill.HitEffect5, ParticalType.WorldAndFollow, true);
                    }
                }
            }
            if (this.skill.HitEffect3 != "-1")
            {
                this.hitPartical3 = this.attackTarget.baseAI.AddEffect(this.skill.HitEffect3, ParticalType.World, true);
            }
        }
        // Destroy is deferred to the end of the frame, so TrapUsed below still runs for a skill
        // with SkillDead 1.
        if (this.skill != null && this.skill.SkillDead == 1)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        this.battleInfo.baseAI.TrapUsed();
        yield return 0;
        yield break;
    }

    /// <summary>
    /// Clears the global target if it is this tower and removes the hit effect. It then leaves a
    /// death effect at local z -30, destroyed after 0.5 s, before the base death handling runs.
    /// </summary>
    public override void OnDeath(BattleInfo bt)
    {
        if (this.battleInfo == BattleController.mIns.targetBattleInfo)
        {
            BattleController.mIns.targetBattleInfo = null;
        }
        if (this.resourcePartical)
        {
            UnityEngine.Object.Destroy(this.resourcePartical);
        }
        GameObject dieEffect = UnityEngine.Object.Instantiate(Resources.Load("Particals/Component_die")) as GameObject;
        dieEffect.transform.parent = base.transform;
        dieEffect.transform.localPosition = new Vector3(0f, 0f, -30f);
        UnityEngine.Object.Destroy(dieEffect, 0.5f);
        base.OnDeath(bt);
    }
}
