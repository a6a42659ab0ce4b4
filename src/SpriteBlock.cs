/*
 * Places the blank-ground marker on map cell [0, currentGridCount - 1] at z -3. It shows the
 * sprite unless the building's BuildingRequire is -1, at Start with heartBuilding and on each
 * OnDungeonLevelChange call.
 */
using UnityEngine;
/// <summary>
/// 刚开始来到高地后 脚下一片空白 用此表示  通过六边形的位置设定
/// </summary>
public class SpriteBlock : MonoBehaviour
{
    public static SpriteBlock mIns;
    public UISprite sprite;
    void Awake()
    {
        mIns = this;
    }
    private void Start()
    {
        OnDungeonLevelChange(LocalValue.mIns.heartBuilding);
    }
    
    public void OnDungeonLevelChange(BuildingInfo b)
    {
		transform.localPosition = MapController.mIns.maps [0, LocalValue.mIns.currentGridCount - 1].transform.localPosition
			- new Vector3 (0, 0, -transform.localPosition.z);

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -3f);
        if(b != null && b.BuildingRequire==-1){
			sprite.enabled = false;
		}else{
            sprite.enabled = true;
		}
    }

}
