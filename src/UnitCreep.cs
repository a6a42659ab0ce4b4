/*
 * Drives a creep unit through a state property whose setter starts the coroutine for each state.
 * FindTarget polls every FindTargetInterval seconds while the unit has no targets. It picks the
 * nearest collider on layerMask within alertRange, then attacks it if it is within attackRange and
 * moves toward it otherwise; with nothing found, the unit patrols. MoveToTarget switches to Attack
 * once in range. StartAttack runs ten one-second ticks, destroys the target and clears both
 * targets so polling resumes. Patrol walks back and forth between two points set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

/// <summary>
/// 小兵士脚本
/// </summary>
public class UnitCreep : MonoBehaviour
{
    public int roleID;

    public LayerMask layerMask = 22;      //需要搜索的层
    public float FindTargetInterval = 1;  //搜索间隔

    private float attackRange = 2.5f;     //攻击范围
    private float alertRange = 5;         //警戒距离
    private float moveSpeed = 1f;
    private float rotateSpeed = 1f;

    private GameObject moveTarget = null;
    private GameObject attackTarget = null;

    private Vector3[] patrolTargets = null;
    private int patrolTargetIndex = 0;

    private RoleState _roleState;
    /// <summary>
    /// Handlers fire only on a real state change, except Attack, which fires every time so that
    /// each new attack restarts StartAttack.
    /// </summary>
    private RoleState roleState
    {
        get
        {
            return _roleState;
        }

        set
        {
            if (value != _roleState || value == RoleState.Attack)
            {
                _roleState = value;
                if (_roleState == RoleState.Dead)
                {
                    OnDead();
                }
                else if (_roleState == RoleState.Idle)
                {
                    OnIdle();
                }
                else if (_roleState == RoleState.Move)
                {
                    OnMove();
                }
                else if (_roleState == RoleState.Attack)
                {
                    OnAttack();
                }
                else if (_roleState == RoleState.Patrol)
                {
                    OnPatrol();
                }
            }
        }
    }

    void Start()
    {
        // The two patrol points mirror each other around the spawn point. Offsets of 0.6 and 1.2
        // give points at (+0.6, +1.2) and (-0.6, -1.2) from the start.
        float offsetX = Random.Range(0.5f, 0.7f);
        float offsetY = Random.Range(1f, 1.5f);
        patrolTargets = new Vector3[2];
        patrolTargets[0] = this.transform.position + new Vector3(offsetX, offsetY, 0);
        patrolTargets[1] = this.transform.position + new Vector3(-offsetX, -offsetY, 0); ;

        StartCoroutine(FindTarget());
    }

    //刷新角色数据
    private Role role;
    private RoleValue roleValue;
    private Skill skill;
    void InitRole()
    {
        // roleID is used as an index into the roleValue list, and an index past its end leaves the
        // role data unset.
        if (roleID >= LocalValue.mIns.roleValue.Count)
            return;
        roleValue = LocalValue.mIns.roleValue[roleID];
        role = LocalData.mIns.role.Find(p => p.RoleID == roleValue.TypeID).getCopy();
        skill = LocalData.mIns.skill.Find(p => p.SkillID == roleValue.specialSkilllv).getCopy();  
    }

    void OnDead()
    {

    }
    void OnIdle()
    {

    }
    void OnMove()
    {
        Debug.Log(gameObject.name + " is moving to target:" + moveTarget.name);
        // Started by name so that it can also be stopped by name.
        StartCoroutine("MoveToTarget");
    }
    void OnAttack()
    {
        // Stopping first keeps a single attack loop running when Attack is set again.
        StopCoroutine("StartAttack");
        StartCoroutine("StartAttack");
    }
    void OnPatrol()
    {
        StartCoroutine("Patrol");
    }


    IEnumerator StartAttack()
    {
        int count = 0;
        // The post-increment makes this run ten times, about ten seconds in total.
        while (count++ < 10)
        {
            Debug.Log(gameObject.name + " is attacking target:" + attackTarget.name);
            yield return new WaitForSeconds(1f);
        }
        // Clearing both targets lets FindTarget search again; roleState itself stays Attack.
        GameObject.DestroyObject(attackTarget);
        attackTarget = null;
        moveTarget = null;
    }
    IEnumerator Attack()
    {
        while (attackTarget != null)
        {
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator FindTarget()
    {
        while (true)
        {
            yield return new WaitForSeconds(FindTargetInterval);
            Debug.Log(gameObject.name + " begin to find target......");
            // The unit searches only while it is alive and has neither target, so a unit that is
            // moving or attacking never retargets.
            if (this.roleState != RoleState.Dead
                && this.attackTarget == null
                && this.moveTarget == null)
            {
                Collider[] colliders = Physics.OverlapSphere(this.transform.position, alertRange, layerMask);
                if (colliders != null && colliders.Length > 0)
                {
                    // Keeps the closest collider so far. Distances of 4, 3 and 6 leave the second
                    // collider as moveTarget with minDistance 3.
                    float minDistance = float.MaxValue;
                    float curDistance = float.MaxValue;
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        curDistance = Vector3.Distance(this.transform.position, colliders[i].transform.position);
                        if (curDistance < minDistance)
                        {
                            moveTarget = colliders[i].gameObject;
                            minDistance = curDistance;
                        }
                    }
                    Debug.Log(gameObject.name + " finded target:" + moveTarget.name);
                    // A nearest target within 2.5 units is attacked directly; anything farther is
                    // approached first.
                    if (minDistance <= attackRange)
                    {
                        attackTarget = moveTarget;
                        roleState = RoleState.Attack;
                    }
                    else
                    {
                        roleState = RoleState.Move;
                    }
                }
                else if (this.roleState != RoleState.Dead && this.roleState != RoleState.Patrol)
                {
                    this.roleState = RoleState.Patrol;
                }
            }
        }
    }

    IEnumerator MoveToTarget()
    {
        while (true)
        {
            // Yielding a value waits one frame.
            yield return 1;
            if (moveTarget == null)
            {
                yield break;
            }

            if (Vector3.Distance(moveTarget.transform.position, this.transform.position) <= attackRange)
            {
                attackTarget = moveTarget;
                roleState = RoleState.Attack;
                yield break;
            }

            Vector3 direction = moveTarget.transform.position - this.transform.position;
            // The direction is not normalised, so each step scales with the remaining distance. At
            // distance 4, speed 1 and a frame time of 0.02, the unit moves 0.08, and it slows as
            // it closes in.
            transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);

            //旋转
            Quaternion targetQuaternion = Quaternion.LookRotation(direction);
            // With rotateSpeed 1, Slerp returns the full target rotation, so the unit turns at
            // once.
            targetQuaternion = Quaternion.Slerp(this.transform.rotation, targetQuaternion, rotateSpeed);
            this.transform.rotation = targetQuaternion;
        }
    }
    IEnumerator Patrol()
    {
        // The loop ends as soon as the state changes away from Patrol.
        while (roleState == RoleState.Patrol)
        {
            // Within 0.2 units of the current point, the index flips between 0 and 1 and the unit
            // pauses 0.3 s.
            if (Vector3.Distance(this.transform.position, patrolTargets[patrolTargetIndex]) < 0.2)
            {
                patrolTargetIndex = (patrolTargetIndex + 1) % 2;
                Debug.Log("roleState:RoleState.Idle");
                yield return new WaitForSeconds(0.3f);
                continue;
            }

            Debug.Log("roleState:RoleState.Patrol");
            Vector3 direction = patrolTargets[patrolTargetIndex] - this.transform.position;
            transform.Translate(direction * moveSpeed * Time.deltaTime, Space.World);

            //旋转
            Quaternion targetQuaternion = Quaternion.LookRotation(direction);
            targetQuaternion = Quaternion.Slerp(this.transform.rotation, targetQuaternion, rotateSpeed);
            this.transform.rotation = targetQuaternion;


            yield return 1;
        }
    }
}
