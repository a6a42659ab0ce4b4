/*
 * A popup describing one build item. Show fills the title, description, owned count and built
 * count from a BuildingInfo, then fades the TrapDescrip alpha tweens in. Hide fades them out,
 * resets the bar's selected item through a cached callback and deactivates the object 0.2 s later.
 * Hide(GameObject) skips build items and the DescripPanel.
 */
using UnityEngine;
using System.Linq;

public class ElementDescrip : MonoBehaviour
{
		public UILabel Title;
		public UILabel Detail;
		public UILabel RequiredDungeonLevel;
		public UILabel HadBuilt;
		public UILabel totalNum;
		public UILabel CDtime;
		public ConsumableRequired[]
				Required;
		public TrapBarController
				mTrapBarController;

		public GameObject LevelLower;
	
		private BuildingInfo Trap;
	
		private Callback mCachedCallback ;
		
		private delegate void Callback ();
	
		void Start ()
		{
				// Cached so OnDestroy can remove the same handler; Hide calls it to uncheck the
				// bar's current item.
				mCachedCallback += mTrapBarController.RestCurrentTrapBarItemToggle;
		}
	
		public void Hide (GameObject go)
		{
				if (CanHideDescrip(go)) {
						Hide();
				}
		}
	
		//判断是否隐藏详细描述的条件
		private bool CanHideDescrip (GameObject container)
		{
				if (container != null) {
						CommodityBase commodityBase = container.GetComponent<CommodityBase>();
						if (commodityBase != null || container.name == "DescripPanel")
								return false;
						else
								return true;
				} else {
						return true;
				}
		}
	
		public void Show (BuildingInfo buildingInfo)
		{
				Trap = buildingInfo;
				gameObject.SetActive(true);
				if (Trap != null) {
						Title.text = MLocalization.instance.Get(Trap.BuildingName);
						//不显示等级需求
						LevelLower.SetActive(false);
						RequiredDungeonLevel.
				gameObject.
				SetActive(false);
						HadBuilt.gameObject.SetActive(true);
				
						// The owned count comes from the item store by ItemID; the built count is
						// the number of placed buildings sharing this BuildingID.
						totalNum.text = MLocalization.instance.Get("tips_10002") + ":" + LocalValue.mIns.dictPropItemValue [Trap.ItemID].ItemCount.ToString();
				
						var sameTrapCount = from item in LocalValue.mIns.buildingInfo
                                    where item.BuildingID == Trap.BuildingID
                                    select item;
                  
						HadBuilt.text = MLocalization.instance.
				Get("tips_10003") + ":" + sameTrapCount.ToList().Count + "/" + Trap.BuildingCount;

						// Reaching the limit turns the text red. For example, 3 built with a
						// BuildingCount of 3 shows "3/3" in red, and 2 shows "2/3" in white.
						if (sameTrapCount.ToList().Count == Trap.BuildingCount) {
								HadBuilt.color = Color.red;
						} else {
								HadBuilt.color = Color.white;
						}
						foreach (var  item in sameTrapCount) {
								print("============================" + item.buildID);
						}
						Detail.text = MLocalization.instance.
				Get(Trap.Description);
						
						CDtime.gameObject.SetActive(false);
				}
				TrapAlpha(true);

				// Cancels a deactivate left pending by an earlier Hide, which would otherwise
				// switch the popup off right after it shows.
				CancelInvoke("MySetActiveFalse");
		}
	
		public void Hide ()
		{
				TrapAlpha(false);
				if (mCachedCallback != null) {
						mCachedCallback();   
				}
				Invoke("MySetActiveFalse", 0.2f);
		}
	
	
		public void MySetActiveFalse ()
		{
				gameObject.SetActive(false);
		}
	
		public void TrapAlpha (bool state)
		{
				foreach (var item in GetComponentsInChildren <TweenAlpha>()) {
						if (item.tweenGroup == (byte)TweenerToggleGroup.TrapDescrip) {
								if (state) {
										item.PlayForward();
								} else {
										item.PlayReverse();
								}
						}
				}
		}
	
		void OnDestroy ()
		{
				mCachedCallback -= mTrapBarController.RestCurrentTrapBarItemToggle;
		}
	
		public void Update ()
		{
				// Any key or mouse button held during a frame calls Hide, which runs the callback
				// and schedules another deactivate on every such frame.
				if (Input.anyKey) {
						Hide();
				}
		}
}
