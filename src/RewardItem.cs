/*
 * Holds the sprite and label references of one reward row and can destroy its own game object.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour
{

 
    public UISprite back;
    public UISprite littleBack;
    public UISprite icon;
    public UISprite monsterIcon;
    public UILabel tip;
    public UILabel num;
    public UISprite monsterback;
    public void AutoDestructMyself()
    {
        Destroy(this.gameObject);
    }
}
