/*
 * Sets up a concrete monster on top of MonsterAI. For the Monster tag, it takes the model from
 * BuildComponent and adds a FighterPath that shares the model's Animation, before the base Initial
 * wires model events. A frame later it subscribes to the build component's touch-state and
 * model-change events, and it starts patrolling when a position is given. When the battle
 * controller signals game begin, it enables the Behavior Designer behavior; OnDestroy removes all
 * three subscriptions.
 */
using UnityEngine;
using System.Collections;
public class MonsterController : MonsterAI
{
    public override void Initial(RoleValue rv, Role ro, int pos, string tag = "Monster")
    {
        // Only the Monster tag builds body and the path component here; other tags reach
        // base.Initial with body and monsterPath as already set.
        if (tag == "Monster")
        {
            body = gameObject.GetComponent<BuildComponent>().monsterModel;
            if (body)
            {
                monsterPath = gameObject.AddComponent<FighterPath>();
                monsterPath.body = body.transform;
                mAnimation = monsterPath.monsterAnimation = body.GetComponent<Animation>();
            }
        }
        base.Initial(rv, ro, pos, tag);
        // YieldInitial waits one frame before reading battleInfo.buildComponent to hook its
        // events.
        StartCoroutine(YieldInitial());
        // A pos of -1 skips the initial patrol.
        if (pos != -1)
        {
            StartCoroutine("YiledPatrol");
        }
        BattleController.mIns.onGameBegin += OnGameBegin;
    }
    private void OnGameBegin()
    {
        if (behavior == null)
        {
            behavior = gameObject.GetComponent<BehaviorDesigner.Runtime.Behavior>();
        }
        if (behavior != null)
        {
            behavior.EnableBehavior();
        }
    }
    private IEnumerator YieldInitial()
    {
        yield return 1;
        battleInfo.buildComponent.onTouchStateChange += OnTouchStateChange;
        battleInfo.buildComponent.onModelChange += OnModelChange;
    }
    /// <summary>
    /// Repoints body, the path's body and both animation references at the new model, so later
    /// animation and path calls reach it.
    /// </summary>
    private void OnModelChange(Monster monster)
    {
        body = monster.gameObject;
        monsterPath.body = monster.transform;
        mAnimation = monster.animation;
        monsterPath.monsterAnimation = monster.animation;
    }
    private void OnDestroy()
    {
        battleInfo.buildComponent.onTouchStateChange -= OnTouchStateChange;
        battleInfo.buildComponent.onModelChange -= OnModelChange;
        BattleController.mIns.onGameBegin -= OnGameBegin;
    }
    /// <summary>
    /// The Used state clears isOrigin and restarts patrol from scratch; any other state stops
    /// patrol.
    /// </summary>
    private void OnTouchStateChange(TouchState ts)
    {
        if (ts == TouchState.Used)
        {
            monsterPath.isOrigin = false;
            StopCoroutine("YiledPatrol");
            monsterPath.StopPatrol();
            StartCoroutine("YiledPatrol");
        }
        else
        {
            StopCoroutine("YiledPatrol");
            monsterPath.StopPatrol();
        }
    }
    /// <summary>
    /// 巡逻
    /// </summary>
    /// <returns></returns>
    private IEnumerator YiledPatrol()
    {
        // Enters Patrol at once, but waits a frame before passing the unit's map cell and
        // RolePatrol to the path's FindTarget.
        monsterState = MonsterState.Patrol;
        yield return 5;
        monsterPath.FindTarget(battleInfo.mapX, battleInfo.mapY, battleInfo.role.RolePatrol);

    }
    /// <summary>
    /// 塔找目标位置
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public Transform GetTarget(Skill s)
    {
        // Only EnemyAOE skills aim at this unit's transform; every other skill target type gives
        // null.
        if ((SkillTarget)s.SkillTarget == SkillTarget.EnemyAOE)
        {
            return transform;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Stops attacking, plays the death clip and enters Die before the base death handling runs.
    /// </summary>
    public override void OnDeath(BattleInfo bt)
    {
        StopCoroutine("BeginAttack");
        mAnimation.Play("die");
        monsterState = MonsterState.Die;
        iTween.Pause(gameObject);
        base.OnDeath(bt);
    }
    /// <summary>
    /// Runs from the model's onDead event and spawns a soul at the unit's position.
    /// </summary>
    public override void IDead()
    {
        BattleController.mIns.InstantiateSoul(transform.position);
    }
}
