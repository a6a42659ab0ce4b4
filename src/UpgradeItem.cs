/*
 * Holds the icon, name label, left and right value labels, and arrow of one upgrade row.
 */
using UnityEngine;

public class UpgradeItem : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Propert;
    public UILabel LeftVlaue;
    public UILabel RightVlaue;
    public GameObject ArrowHead;
    void Awake()
    {
        // Fields left unset in the inspector are looked up by child name, so each named child must
        // exist whenever its field is empty.
        if (Icon == null)
        {
            Icon = transform.Find("Sprite").GetComponent<UISprite>();
        }
        if (Propert == null)
        {
            Propert = transform.Find("Name").GetComponent<UILabel>();
        }

        if (LeftVlaue == null)
        {
            LeftVlaue = transform.Find("Left").GetComponent<UILabel>();
        }
        if (RightVlaue == null)
        {
            RightVlaue = transform.Find("Right").GetComponent<UILabel>();
        }
        if (ArrowHead == null)
        {
            ArrowHead = transform.Find("ArrowHead").gameObject;
        }

    }
}
