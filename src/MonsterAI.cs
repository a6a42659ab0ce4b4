/*
 * Drives a battle unit on top of BaseAI. The monsterState property stores each state in the shared
 * FighterPath and plays the matching idle animation or iTween pause. The buff callbacks keep the
 * dizzy, invincible and Quite flags in step with battleInfo.buffs, and the trigger callbacks pick
 * or release attackTarget and moveTarget. StartAttack enters Fighting and restarts the BeginAttack
 * coroutine, which casts one skill per cycle until the state leaves Fighting or the target is gone
 * or dead, then sets isAttackEnd and returns to Wait. Initial must run first, because it wires the
 * Monster model's events and transforms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// The path component holds the only copy of the current state, so every read and write of
/// monsterState goes through monsterPath.
/// </summary>
public class MonsterAI : BaseAI
{
    //模型对象
    public Monster monster;
    //模型动画组件
    public Animation mAnimation;
    //模型寻路组件
    public FighterPath monsterPath;
    //怪物是否已经攻击结束，告诉塔，这个怪攻击结束
    public  bool isAttackEnd = true;
    //判断是不是第一次向目标移动
    private bool isFirstMove = true;
    //怪物状态
    public virtual MonsterState monsterState
    {
        // The value is stored in monsterPath before the switch acts on it. Wait plays the idle
        // clip, Fighting pauses iTween movement, and Dizzy also stops the attack loop and
        // cross-fades to idle over 0.2 seconds. Any other state, such as Moving, Patrol or Die, is
        // only stored.
        set
        {
            monsterPath.monsterState = value;
            switch (monsterPath.monsterState)
            {
                case MonsterState.Wait:
                     //播放待机动作
                    mAnimation.Play("wait");
                    break;

                case MonsterState.Fighting:
                     //暂停移动
                    iTween.Pause(gameObject);
                    break;

                case MonsterState.Dizzy:
                    // Dizzy ends the attack loop at once instead of waiting for BeginAttack's next
                    // loop check, so isAttackEnd becomes true immediately.
                    StopAttack();
                    //暂停移动
                    iTween.Pause(gameObject);
                    mAnimation.CrossFade("wait", 0.2f);
                    break;
            }
        }
        get { return monsterPath.monsterState; }
    }

    /// <summary>
    /// 初始化模型
    /// </summary>
    /// <param name="rv"></param>
    /// <param name="ro"></param>
    /// <param name="pos"></param>
    /// <param name="tag"></param>
    public virtual void Initial(RoleValue rv, Role ro, int pos, string tag = "Monster")
    {
        // The model lookup below reads body, which subclasses such as MonsterController assign
        // before calling this method.
        base.Initial(rv, ro, pos, tag);
        monster = body.GetComponent<Monster>();
        // Without a Monster component on body, no model events are wired here, so IAttack,
        // IDamage, IDead and IDeadOver are not hooked and the shoot, head and hit transforms are
        // not set by this method.
        if (monster)
        {
            //注册模型事件
            monster.onAttack += IAttack;
            monster.onDamage += IDamage;
            monster.onDead += IDead;
            monster.onDeadOver += IDeadOver;
            //初始化发射点
            shootTransform = monster.shootPosition;
            //初始化头顶的位置，受击的位置
            battleInfo.headTransform = monster.headTransform;
            battleInfo.hitTransform  = monster.hitTranform;
            battleInfo.rootTransform = monster.transform;
            // Only a unit initialised with the Hero tag gets a shadow, placed at the body's
            // current position.
            if (tag == "Hero")
            {
                monster.SetShadow(transform, body.transform.position);
            }
        }
    }

    /// <summary>
    /// The attack coroutine and the iTween movement are both stopped before the base game-over
    /// handling runs.
    /// </summary>
    public override void OnGameOver()
    {
        //游戏结束把攻击停掉
        StopAttack();
        //游戏结束把移动停掉
        iTween.Pause(gameObject);
        base.OnGameOver();
    }

    #region 模型事件
    /// <summary>
    /// Runs from the model's onDeadOver event and destroys the whole unit object, not just the
    /// body.
    /// </summary>
    void IDeadOver()
    {
        Destroy(gameObject);
    }
    #endregion

    #region Unity触发器
    //与buff解除时
    public  override void OnRemoveBuff(BuffInfo bf)
    {
        //眩晕buff
        if (bf.SpecialType == (int)BuffType.Dizzy)
        {
            // Another buff of the same kind may still be present, so the flag follows whether any
            // buff with this SpecialType is still found in battleInfo.buffs rather than simply
            // being cleared; a second dizzy buff left in the list keeps the unit Dizzy.
            Buff buff = battleInfo.buffs.Find(p => p.buffInfo != null && p.buffInfo.SpecialType == (int)BuffType.Dizzy);
            if (buff == null)
            {
                isDizzy = false;
                // Leaving Dizzy goes to Wait, not back to Fighting; attacking resumes only when
                // StartAttack is called again, because entering Dizzy stopped the coroutine.
                monsterState = MonsterState.Wait;
            }
            else
            {
                isDizzy = true;
                monsterState = MonsterState.Dizzy;
            }
        }
        //无敌buff
        else if(bf.SpecialType == (int)BuffType.Invincible)
        {
            // Invincible and Quite removal follow the same rule as dizzy, but they only update
            // their flags and never change monsterState.
            Buff buff = battleInfo.buffs.Find(p => p.buffInfo != null && p.buffInfo.SpecialType == (int)BuffType.Invincible);
            if (buff == null)
            {
                isInvincible = false;
            }
            else
            {
                isInvincible = true;
            }
        }
        //沉默buff
        else if (bf.SpecialType == (int)BuffType.Quite)
        {
            Buff buff = battleInfo.buffs.Find(p => p.buffInfo != null && p.buffInfo.SpecialType == (int)BuffType.Quite);
            if (buff == null)
            {
                isQuite = false;
            }
            else
            {
                isQuite = true;
            }
        }
    }
    //与buff接触时
    public override void OnAddBuff(BuffInfo bf)
    {
        //眩晕buff
        if (bf.SpecialType == (int)BuffType.Dizzy)
        {
            // A dizzy buff both sets the flag and enters Dizzy, which stops the attack loop and
            // pauses movement; invincible and Quite buffs only set flags.
            isDizzy = true;
            monsterState = MonsterState.Dizzy;
        }
        //无敌buff
        else if (bf.SpecialType == (int)BuffType.Invincible)
        {
            isInvincible = true;
        }
        //沉默buff
        else if (bf.SpecialType == (int)BuffType.Quite)
        {
            isQuite = true;
        }
    }
    #endregion

    #region 攻击

    //开始战斗
    public void StartAttack()
    {
        // Fighting is set first so that BeginAttack's loop condition holds. Any running
        // BeginAttack is stopped by name before restarting, so only one attack loop runs at a
        // time.
        monsterState = MonsterState.Fighting;
        StopCoroutine("BeginAttack");
        StartCoroutine("BeginAttack");
    }

    /// <summary>
    /// Each cycle draws a skill from battleInfo.GetSkill, spawns its effects and plays its cast
    /// animation. It then waits one buffed attack interval, with an extra second for special
    /// skills. The loop continues while the state is Fighting and attackTarget exists with hp above
    /// 0.
    /// </summary>
    public override IEnumerator BeginAttack()
    {
        // The first attack starts one frame after the coroutine begins.
        yield return 0;
        // damageTarget is fixed to the target at loop start; later changes to attackTarget affect
        // the loop condition but not damageTarget within this loop.
        damageTarget = attackTarget;
        // isAttackEnd stays false for the whole loop; it is set back to true at the end of the
        // loop or by StopAttack.
        isAttackEnd = false;
        while (monsterState == MonsterState.Fighting && attackTarget != null && attackTarget.hp > 0)
        {
            //如果目标是玩家用防御建筑，地皮
            if (battleInfo.monsterTrigger.tag == "Hero" && BattleController.mIns.targetBattleInfo == null)
            {
                // When this unit's trigger is tagged Hero and the battle controller has no target
                // yet, the current moveTarget becomes the controller's targetBattleInfo.
                BattleController.mIns.targetBattleInfo = moveTarget;
            }
            // Cleared every cycle, so hitTargets holds only the targets of the current skill.
            hitTargets.Clear();
            monsterPath.CheckEndTurn(transform.localPosition, attackTarget.transform.localPosition);
            // GetSkill also reports through isSpecial which branch the chosen skill takes.
            skill = battleInfo.GetSkill(out isSpecial);
            // Special skills reset to idle, spawn cast effects, apply hit effects at once when
            // nothing is thrown, wait one second, then play the cast animation. Normal skills skip
            // the idle reset, the hit effects and the one-second wait.
            if (isSpecial)
            {
                //停止跑的动作
                mAnimation["wait"].time = 0;
                // Rewinding the idle clip to time 0 before Play restarts it from its first frame,
                // even if it was already playing.
                mAnimation.Play("wait");
                //释放技能
                if (skill.CastEffect1 != "-1")
                {
                    // An effect field of "-1" means no effect; each CastEffect slot is spawned
                    // with its own attachment type: Bound, NoBound, World or WorldAndFollow.
                    castPartical1 = AddEffect(skill.CastEffect1, ParticalType.Bound);
                }
                if (skill.CastEffect2 != "-1")
                {
                    castPartical2 = AddEffect(skill.CastEffect2, ParticalType.NoBound);
                }
                if (skill.CastEffect3 != "-1")
                {
                    castPartical3 = AddEffect(skill.CastEffect3, ParticalType.World);
                }
                if (skill.CastEffect5 != "-1")
                {
                    castPartical5 = AddEffect(skill.CastEffect5, ParticalType.WorldAndFollow);
                }
                //不是投掷武器，打到敌人头上
                if (skill.ThrowingEffect == "-1")
                {
                    // With no thrown effect, the hit lands at once: targets come from GetTargets,
                    // and each one that is not null and not dead gets the skill's HitEffect1, 2, 4
                    // and 5.
                    hitTargets = GetTargets(skill);
                    foreach (BattleInfo item in hitTargets)
                    {
                        if (item != null && !item.isDead)
                        {
                            if (skill.HitEffect1 != "-1")
                            {
                                item.baseAI.AddEffect(skill.HitEffect1, ParticalType.Bound);
                            }
                            if (skill.HitEffect2 != "-1")
                            {
                                item.baseAI.AddEffect(skill.HitEffect2, ParticalType.NoBound);
                            }
                            if (skill.HitEffect4 != "-1")
                            {
                                item.baseAI.AddEffect(skill.HitEffect4, ParticalType.World);
                            }
                            if (skill.HitEffect5 != "-1")
                            {
                                item.baseAI.AddEffect(skill.HitEffect5, ParticalType.WorldAndFollow);
                            }
                        }
                    }
                    // HitEffect3 is spawned once, on attackTarget only, not on every entry in
                    // hitTargets.
                    if (skill.HitEffect3 != "-1")
                    {
                        hitPartical3 = attackTarget.baseAI.AddEffect(skill.HitEffect3, ParticalType.World);
                    }
                }
                // A fixed one-second pause for the special cast, before the cast animation and the
                // attack-interval wait.
                yield return new WaitForSeconds(1);

                // The attack interval is the role's RoleAttackRate after active buffs adjust it.
                float finalAttackRate = battleInfo.BuffChangeProperty(PropertyTpye.AttackRate, battleInfo.role.RoleAttackRate);

                if (skill != null)
                {
                    if (!mAnimation.IsPlaying(skill.CastAnimation))
                    {
                        mAnimation.Play(skill.CastAnimation);
                    }
                    // Scales the clip so that one play lasts exactly one attack interval. For
                    // example, a 2-second clip with a 0.5-second interval gets speed 2 / 0.5 = 4.
                    mAnimation[skill.CastAnimation].speed = mAnimation[skill.CastAnimation].length / finalAttackRate;
                }
                // Waits one attack interval before the loop condition is checked again.
                yield return new WaitForSeconds(finalAttackRate);
            }
            else
            {
                //释放技能
                if (skill.CastEffect1 != "-1")
                {
                    // Normal skills spawn the same cast effect slots but apply no hit effects in
                    // this method and go straight to the cast animation.
                    castPartical1 = AddEffect(skill.CastEffect1, ParticalType.Bound);
                }
                if (skill.CastEffect2 != "-1")
                {
                    castPartical2 = AddEffect(skill.CastEffect2, ParticalType.NoBound);
                }
                if (skill.CastEffect3 != "-1")
                {
                    castPartical3 = AddEffect(skill.CastEffect3, ParticalType.World);
                }
                if (skill.CastEffect5 != "-1")
                {
                    castPartical5 = AddEffect(skill.CastEffect5, ParticalType.WorldAndFollow);
                }
                float finalAttackRate = battleInfo.BuffChangeProperty(PropertyTpye.AttackRate, battleInfo.role.RoleAttackRate);

                if (skill != null)
                {
                    if (!mAnimation.IsPlaying(skill.CastAnimation))
                    {
                        mAnimation.Play(skill.CastAnimation);
                    }
                    mAnimation[skill.CastAnimation].speed = mAnimation[skill.CastAnimation].length / finalAttackRate;
                }
                yield return new WaitForSeconds(finalAttackRate);
            }
        }
        // Reached only when the loop condition fails; stopping the coroutine by name skips these
        // lines, which is why StopAttack sets isAttackEnd itself.
        isAttackEnd = true;
        // Returning to Wait plays the idle clip once the target is gone or dead.
        monsterState = MonsterState.Wait;
    }
    /// <summary>
    /// Stops the attack loop without touching monsterState; callers such as the Dizzy setter and
    /// OnGameOver handle state and movement themselves.
    /// </summary>
    public void StopAttack()
    {
        StopCoroutine("BeginAttack");
        isAttackEnd = true;
    }
    #endregion

    #region 移动
    /// <summary>
    /// While an enemy collider stays in range, a unit with no attackTarget that is not fighting
    /// takes that enemy as its target, provided no wall blocks the line to it.
    /// </summary>
    public override void OnTriggerConsist(Collider other)
    {
        if (attackTarget == null && CheckIsEnemy(other.tag) && monsterState != MonsterState.Fighting)
        {
            // Both ends of the wall line cast are shifted by -0.5 on z; the far end is the
            // collider's parent, which also carries the BattleInfo used below.
            if (!Physics.Linecast(transform.position + new Vector3(0, 0, -0.5f), other.transform.parent.position + new Vector3(0, 0, -0.5f), wallLayerMask))
            {
                BattleInfo bi = other.transform.parent.gameObject.GetComponent<BattleInfo>();
                // Traps are never chosen as attack targets; choosing a target clears moveTarget so
                // the unit stops walking toward something else.
                if (bi.isTrap == false)
                {
                    attackTarget = bi;
                    moveTarget = null;
                }
            }
        }
    }

    /// <summary>
    /// When the current attackTarget's collider leaves range, the unit keeps following it: the
    /// target becomes moveTarget and attackTarget is cleared.
    /// </summary>
    public override void OnTriggerOut(Collider other)
    {
        //攻击目标到了攻击范围之外
        if (attackTarget != null && CheckIsEnemy(other.tag))
        {
            BattleInfo bi = other.transform.parent.gameObject.GetComponent<BattleInfo>();
            if (bi == attackTarget)
            {
                attackTarget = null;
                moveTarget = bi;
            }
        }
    }

    /// <summary>
    /// A living attacker whose trigger tag is an enemy is recorded through AddAttacker; the hit
    /// sound plays on every hit while the model exists.
    /// </summary>
    public override void OnHitted(BattleInfo bi)
    {
        if (bi != null && !bi.isDead && bi.monsterTrigger != null && CheckIsEnemy(bi.monsterTrigger.tag))
        {
            AddAttacker(bi);
        }
        if (monster != null)
        {
            monster.PlayOnHittedSount();
        }
    }

    /// <summary>
    /// After the base handling, a unit that was walking to the dead target pauses its iTween move
    /// and goes to Wait, so a new target can be picked.
    /// </summary>
    public override void OnMoveTargtDeath(BattleInfo bi)
    {
        base.OnMoveTargtDeath(bi);
        if (monsterState == MonsterState.Moving)
        {
            iTween.Pause(gameObject);
            //怪物就重新选怪物移动
            monsterState = MonsterState.Wait;
        }
    }
    /// <summary>
    /// 队友帮忙
    /// </summary>
    /// <returns></returns>
    public BattleInfo AssistTeam()
    {
        // Returns the target to help with: first the nearest living attackTarget of any hero,
        // otherwise the nearest living enemy moveTarget of any hero; the result is null if nothing
        // qualifies.
        BattleInfo assistTarget = null;
        // Help is sought only by an idle unit: one that is not Fighting, has no attackTarget, has
        // no attackers and is alive.
        if (monsterState != MonsterState.Fighting && attackTarget == null && attackers.Count == 0 && !isDead)
        {
            //1.帮忙英雄
            float distance = 0f;
            int index = 0;
            foreach (var item in BattleController.mIns.heros)
            {
                if (item.attackTarget != null && !item.attackTarget.isDead)
                {
                   float newDistance = Vector3.Distance(transform.localPosition, item.attackTarget.transform.localPosition);
                   // index counts only qualifying heroes, so the first match seeds the distance
                   // and later matches replace it only when strictly closer. Ties keep the earlier
                   // hero; for example, distances 5, 3, 3 pick the second hero.
                   if (index == 0)
                   {
                       distance = newDistance;
                       assistTarget = item.attackTarget;
    
                   }
                   else
                   {
                       if (newDistance < distance)
                       {
                           distance = newDistance;
                           assistTarget = item.attackTarget;
                       }
                   }
                    index++;
                }
            }
            //没有给英雄帮忙的目标，就找英雄的移动目标帮忙
            if (assistTarget == null)
            {
                 // distance and index are reset so the moveTarget pass runs its own nearest
                 // search.
                 distance = 0f;
                 index = 0;
                foreach (var item in BattleController.mIns.heros)
                {
                    // Unlike the first pass, this pass also requires the moveTarget's trigger tag
                    // to be an enemy.
                    if (item.moveTarget != null && !item.moveTarget.isDead && CheckIsEnemy(item.moveTarget.monsterTrigger.tag))
                    {
                        float newDistance = Vector3.Distance(transform.localPosition, item.moveTarget.transform.localPosition);
                        if (index == 0)
                        {
                            distance = newDistance;
                            assistTarget = item.moveTarget;
                        }
                        else
                        {
                            if (newDistance < distance)
                            {
                                distance = newDistance;
                                assistTarget = item.moveTarget;
                            }
                        }
                        index++;
                    }
                }

               
            }
        }
        return assistTarget;
    }

    /// <summary>
    /// 走到移动目标跟前
    /// </summary>
    public void MoveToMoveTarget()
    {
        // Any running iTween move is paused before a new walk is planned, even when moveTarget is
        // null.
        iTween.Pause(gameObject);
        if (moveTarget != null)
        {
            // Only the first walk passes position to WalkTo as a third argument; every later walk
            // uses the two-argument form.
            if (isFirstMove)
            {
                isFirstMove = false;
                monsterPath.WalkTo(transform.position, moveTarget.transform.position,position);
            }
            else
            {
                monsterPath.WalkTo(transform.position, moveTarget.transform.position);
            }
        }
    }
    #endregion
}
