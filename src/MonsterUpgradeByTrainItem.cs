/*
 * Fills one row with the left monster's icon and both levels as "Lv." text, then shows it.
 */
using UnityEngine;

public class MonsterUpgradeByTrainItem : MonoBehaviour {
    public UISprite icon;
    public UILabel leftLv;
    public UILabel rightLv;

    public void Init(BuildingInfo left,BuildingInfo right){
        icon.spriteName = left.Icon;
        leftLv.text = "Lv." + left.Level;
        rightLv.text = "Lv." + right.Level;
        gameObject.SetActive (true);
    }
}
