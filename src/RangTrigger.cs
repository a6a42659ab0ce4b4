/*
 * Attack-range sphere trigger that forwards Unity's enter, stay and exit callbacks to its three
 * events, skipping any event with no subscribers. Initial parents it under a unit with zero offset
 * and unit scale and sets its radius from the unit's range; Hide disables the collider.
 */
using UnityEngine;

public class RangTrigger : MonoBehaviour
{
    private SphereCollider sphereColloder;
    public delegate void TriggerHandler(Collider other);
    public event TriggerHandler onTriggerIn;
    public event TriggerHandler onTriggerConsist;
    public event TriggerHandler onTriggerOut;

    void Awake()
    {
        sphereColloder = gameObject.GetComponent<SphereCollider>();
    }

    /// <summary>
    /// 进入触发器事件
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerEnter(Collider other)
    {
        if (onTriggerIn != null)
        {
            onTriggerIn(other);
        }
    }
    /// <summary>
    /// 持续触发器事件
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerStay(Collider other)
    {
        if (onTriggerConsist != null)
        {
            onTriggerConsist(other);
        }
    }

    /// <summary>
    /// 退出触发器事件
    /// </summary>
    /// <param name="other"></param>
    public void OnTriggerExit(Collider other)
    {
        if (onTriggerOut != null)
        {
            onTriggerOut(other);
        }
    }


    /// <summary>
    /// 范围触发器初始化
    /// </summary>
    /// <param name="_tr"></param>
    /// <param name="bi"></param>
    public void Initial(Transform _tr, BattleInfo bi)
    {
        transform.parent = _tr;
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(1, 1, 1);
        if (sphereColloder)
        {
            // The radius is the buffed RoleRange times BattleManager's rang, not halved, and it
            // reflects only the buffs present when Initial runs.
            sphereColloder.radius = bi.BuffChangeProperty(PropertyTpye.AttackRang, bi.role.RoleRange) * BattleManager.mIns.rang;
        }
    }

    public void Hide()
    {
        sphereColloder.enabled = false;
    }
}
