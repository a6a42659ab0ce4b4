/*
 * One draggable build item in the build menu, bound to a BuildingInfo whose icon and owned count
 * it shows. Checking its toggle sends that info to the ElementDescrip popup through a cached
 * callback, and unchecking it hides the popup. Ending a drag, or calling ClickBuiltNewWidget,
 * creates a BuildComponent under HudManage's move panel. Init must run first, since it sets
 * mBuildingInfo and puts the toggle in group 2.
 */
using UnityEngine;

public class CommodityBase : MyDragPanelContents
{
		public BuildingInfo mBuildingInfo;
	
		public ElementDescrip mElementDescrip;
		public UISprite typeSprite;
		public UISprite mLock;
		public UISprite buttomBack;

		public UIToggle toggle;
	
		public UILabel num;
		public UISprite[] ResRequired;
		
		private Callback
				mCachedCallback ;
		
		private delegate void Callback (BuildingInfo buildingInfo);
	
		public override void Start ()
		{
				base.Start();
				if (toggle) {
						EventDelegate.Add(toggle.onChange, Toggle);
						//可以为空
						toggle.optionCanBeNone = true;
				}
				// Paired with the removal in OnDestroy so the popup keeps no handler from a
				// destroyed item.
				mCachedCallback += mElementDescrip.Show;
		}
	
		private bool
				mStart;

		public void Toggle ()
		{
				// The first change event only sets mStart, so the state reported at startup
				// neither shows nor hides the popup.
				if (mStart && !toggle.value) {
                     bool canHide = false;
                    
						//下面是点击其他按钮，就应该把commodity收回来
						UIToggle activeToggle = UIToggle.GetActiveToggle(2);
						if (activeToggle != null) {
								activeToggle.value = true;
						}

						if (!canHide) {
								mElementDescrip.Hide();
						}
				} else if (mStart && toggle.value) {
						mCachedCallback(mBuildingInfo);
				} else {
						mStart = true;
				}
		}
	
		protected override void DragEnd ()
		{
				BuiltNewWidget(mBuildingInfo);
				ReSetItem();
		}
	
		protected override bool canDrag ()
		{
				return true;
		}
	
		public override void OnDestroy ()
		{
				base.OnDestroy();
				mCachedCallback -= mElementDescrip.Show;
		}
	
		public void Init (BuildingInfo buildingInfo)
		{
				base.Init();
				
				typeSprite.spriteName = buildingInfo.Icon; 
				mLock.gameObject.SetActive(false);
				typeSprite.MakePixelPerfect();
				
				toggle.group = 2;
				gameObject.SetActive(true);
				mBuildingInfo = buildingInfo;

				UpdateNum();
		}

		public void UpdateNum ()
		{
				num.text = LocalValue.mIns.dictPropItemValue [mBuildingInfo.ItemID].ItemCount.ToString();

		}

		public void BuiltNewWidget (BuildingInfo buildingInfo)
		{
               
				// A count of 1 means this build uses the last owned piece, so the menu item is
				// hidden; the count itself is not changed here.
				if (LocalValue.mIns.dictPropItemValue [mBuildingInfo.ItemID].ItemCount == 1) {
						gameObject.SetActive(false);
				}
		
				GameObject buildComponent = NGUITools.AddChild(HudManage.mIns.moveCompPanel, HudManage.mIns.ComponentBuild);

				NGUITools.MarkParentAsChanged(buildComponent);

				BuildComponent bc = buildComponent.GetComponent<BuildComponent>();
				bc.Built(buildingInfo);
		}
	
		public void ClickBuiltNewWidget (BuildingInfo buildingInfo)
		{
               
				if (LocalValue.mIns.dictPropItemValue [mBuildingInfo.ItemID].ItemCount == 1) {
						gameObject.SetActive(false);
				}
		
				GameObject buildComponent = NGUITools.AddChild(HudManage.mIns.moveCompPanel, HudManage.mIns.ComponentBuild);
				NGUITools.MarkParentAsChanged(buildComponent);
				BuildComponent bc = buildComponent.GetComponent<BuildComponent>();
				bc.Built(buildingInfo);
				bc.ClickSetAttachState();
		}

}
