/*
 * Sizes a sphere trigger under a unit from its role's RolePlace setting. Initial parents it to the
 * given transform with zero offset and unit scale, then sets the radius from the first
 * '|'-separated field of RolePlace times BattleManager's rang, halved. Hide disables the collider.
 */
using UnityEngine;

public class MonsterTrigger : MonoBehaviour
{
    public SphereCollider sphereColloder;

    void Awake()
    {
        sphereColloder = gameObject.GetComponent<SphereCollider>();
    }

    public void Initial(Transform _tr, Role ro)
    {
        transform.parent = _tr;
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(1, 1, 1);
        string[] mapRange = ro.RolePlace.Split('|');
        if (sphereColloder)
        {
            //除以2，因为缩放的比例是大于1的
            sphereColloder.radius = int.Parse(mapRange[0]) * BattleManager.mIns.rang / 2;
        }
    }
    public void Hide()
    {
        sphereColloder.enabled = false;
    }
}
