/*
 * A UI slot that holds one monster's BuildingInfo and moves it between a scrolling storage list
 * and fixed team slots, by dragging or by clicking. Each instance is either a Storage entry or an
 * InTeam slot. Init(ref) draws the held data, or hides everything when it is null, and
 * RefreshAddition shows a badge when the monster's passive buff matches the recipe highlighted in
 * smithManage. Moves work by swapping mBuildingInfo between instances, often through a temporary
 * clone, then reporting the change through the owner-supplied ListADD, ListRemove and GridRefresh
 * callbacks. Those callbacks, storageTransform, storageScrollView and m_list are copied onto every
 * clone so it can finish the move on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeMonsterItem : UIDragDropItem, IBuildingInfo
{
	/// <summary>
	/// Panel opened by Info and PubUpgradeInfo to show details of the held monster.
	/// </summary>
	public MonsterInfoPanel monsterInfoPanel;

	/// <summary>
	/// Decides almost every branch below. Storage entries live in the scroll list and are destroyed
	/// when disabled; InTeam slots stay in place and are emptied instead.
	/// </summary>
	public HeroItemType heroItemType = HeroItemType.Storage;

	public GameObject infoButton;

	public UISprite monsterAddtionBack;

	public UISprite monsterAddtionType;

	public UILabel monsterState;

	/// <summary>
	/// Team slot index. Init writes it into the monster's roleValue when rememberPlace is set, and
	/// OnClick does so before a storage monster joins this slot.
	/// </summary>
	public int mPlace;

	/// <summary>
	/// When true, a disabled InTeam slot clears itself through Init().
	/// </summary>
	public bool TeamOnEnableSet = true;

	public bool rememberPlace = true;

	[NonSerialized]
	public BuildingInfo mBuildingInfo;

	[HideInInspector]
	public UpgradeMonsterItem recordHeroItem;

	/// <summary>
	/// Parent under which storage entries are created and to which dropped items return.
	/// </summary>
	public Transform storageTransform;

	public UIScrollView storageScrollView;

	/// <summary>
	/// ListADD is passed data placed into a team slot. ListRemove is passed data leaving one, and
	/// also a storage entry's own data when it is dropped elsewhere. Most calls to ListADD,
	/// ListRemove and GridRefresh have no null check, so they must be set before those paths run.
	/// </summary>
	public UpgradeMonsterItem.CallBack ListADD;

	public UpgradeMonsterItem.CallBack ListRemove;

	public UpgradeMonsterItem.GridRefreshCall GridRefresh;

	/// <summary>
	/// The team slots searched by OnClick for the first empty one.
	/// </summary>
	public List<UpgradeMonsterItem> m_list;

	/// <summary>
	/// Supplies the highlighted recipe and current building read by RefreshAddition. When its item
	/// is set, that prefab is used for clones.
	/// </summary>
	public OperateBase smithManage;

	public TweenColor tweenColor;

	public UILabel lv;

	public UISprite icon;

	public UISprite lvBack;

	public UIToggle toggle;

	public delegate void CallBack(ref BuildingInfo bi);

	public delegate void GridRefreshCall();

	/// <summary>
	/// Dereferences mBuildingInfo directly, so it is only valid while the slot holds data.
	/// </summary>
	public Role role
	{
		get
		{
			return this.mBuildingInfo.role;
		}
	}

	public BuildingInfo IGetBuildingInfo
	{
		get
		{
			return this.mBuildingInfo;
		}
	}

	/// <summary>
	/// Registers Toggle on the toggle's change event; clones call this again through HeroOnStart.
	/// </summary>
	private void Start()
	{
		base.Start();
		EventDelegate.Add(this.toggle.onChange, new EventDelegate.Callback(this.Toggle));
	}

	public void InsideInit()
	{
		this.Init(ref this.mBuildingInfo);
	}

	/// <summary>
	/// Stores the reference and rebuilds every visual from it. With data, the level, icon, rank
	/// frame, state label, badge and info button are shown and the object is activated. With null,
	/// the same widgets are hidden; lv, icon and lvBack are not null-checked on that path, so they
	/// must be assigned.
	/// </summary>
	public virtual void Init(ref BuildingInfo r)
	{
		this.mBuildingInfo = r;
		if (this.mBuildingInfo != null)
		{
			if (this.lv != null)
			{
				this.lv.gameObject.SetActive(true);
				this.lv.text = "Lv." + this.mBuildingInfo.Level.ToString();
			}
			if (this.icon != null)
			{
				this.icon.gameObject.SetActive(true);
				this.icon.spriteName = this.mBuildingInfo.role.RoleIconRes;
				this.icon.MakePixelPerfect();
				// Scales the native sprite size by 0.8. A 100x96 sprite becomes 80x76, because the
				// cast truncates 76.8 to 76.
				this.icon.width = (int)(this.icon.width * 0.8f);
				this.icon.height = (int)(this.icon.height * 0.8f);
			}
			if (this.lvBack != null)
			{
				this.lvBack.gameObject.SetActive(true);
				// The rank sprite name is built by concatenation, so rank 3 gives
				// "icon_herorank3".
				this.lvBack.spriteName = "icon_herorank" + this.mBuildingInfo.role.RoleRank;
			}
			if (this.heroItemType == HeroItemType.InTeam && this.rememberPlace)
			{
				// Keeps the monster's stored position in step with the slot it is drawn in.
				this.mBuildingInfo.roleValue.Position = this.mPlace;
			}
			if (this.monsterState)
			{
				if (this.heroItemType == HeroItemType.Storage)
				{
					this.monsterState.gameObject.SetActive(true);
					// A homeID of zero selects one localized label. For a nonzero homeID, a
					// monster that passes MonsterCanEaten shows the localized name of its home
					// building in yellow; otherwise another label is shown in white. The lookup
					// expects a BuildComponent whose buildID equals homeID to exist in
					// BuildComponentList.
					if (r.roleValue.homeID == 0)
					{
						this.monsterState.text = MLocalization.instance.Get("ui_product_10013");
					}
					else if (r.roleValue.homeID != 0)
					{
						if (MMtool.MonsterCanEaten(this.mBuildingInfo))
						{
							this.monsterState.text = MLocalization.instance.Get(BuildComponent.BuildComponentList.Find((BuildComponent p) => p.mBuildingInfo.buildID == this.mBuildingInfo.roleValue.homeID).mBuildingInfo.BuildingName);
							this.monsterState.color = new Color(1f, 1f, 0.003921569f);
						}
						else
						{
							this.monsterState.text = MLocalization.instance.Get("ui_product_10014");
							this.monsterState.color = Color.white;
						}
					}
				}
				else
				{
					this.monsterState.gameObject.SetActive(false);
				}
			}
			if (this.heroItemType == HeroItemType.Storage)
			{
				if (this.monsterAddtionBack != null)
				{
					this.monsterAddtionBack.gameObject.SetActive(false);
				}
				if (this.monsterAddtionType != null)
				{
					this.monsterAddtionType.gameObject.SetActive(false);
				}
				if (this.infoButton != null)
				{
					this.infoButton.SetActive(true);
					UIButton button = this.infoButton.GetComponent<UIButton>();
					if (button != null)
					{
						// Clearing first keeps repeated Init calls from stacking handlers. The
						// target is chosen once, from whether MonsterPubManager reports inPub at
						// this moment.
						button.onClick.Clear();
						if (MonsterPubManager.mIns != null && MonsterPubManager.mIns.inPub)
						{
							EventDelegate.Add(button.onClick, new EventDelegate.Callback(this.PubUpgradeInfo));
						}
						else
						{
							EventDelegate.Add(button.onClick, new EventDelegate.Callback(this.Info));
						}
					}
				}
				this.RefreshAddition();
			}
			else
			{
				// Team slots get no click handler from Init; PerformanceOnClickToTeam binds one
				// after a click move.
				this.RefreshAddition();
				if (this.infoButton != null)
				{
					this.infoButton.SetActive(true);
				}
			}
			if (this.heroItemType == HeroItemType.InTeam)
			{
				this.toggle.enabled = true;
			}
			// Activated last, after all widgets are set.
			base.gameObject.SetActive(true);
		}
		else
		{
			this.lv.gameObject.SetActive(false);
			this.icon.gameObject.SetActive(false);
			this.lvBack.gameObject.SetActive(false);
			if (this.infoButton != null)
			{
				this.infoButton.SetActive(false);
			}
			if (this.monsterState)
			{
				this.monsterState.gameObject.SetActive(false);
			}
			if (this.monsterAddtionBack != null)
			{
				this.monsterAddtionBack.gameObject.SetActive(false);
			}
			if (this.monsterAddtionType != null)
			{
				this.monsterAddtionType.gameObject.SetActive(false);
			}
			if (this.heroItemType == HeroItemType.InTeam)
			{
				this.toggle.enabled = false;
				if (this.mDragScrollView != null)
				{
					this.mDragScrollView.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the two badge sprites for the held monster. It finds the BuffInfo whose
	/// BuffID equals the monster's passiveSkill, and a buff whose BuffBuildingtpye is -1 and
	/// BuffListID is "-1" hides the badge. Otherwise the first matching case wins: the produce,
	/// research or creation tests against the highlighted recipe's ProductID, with the Gold, Iron
	/// and Spring research-lab cases checked first. With no buff, or any other item type, the badge
	/// is hidden.
	/// </summary>
	public void RefreshAddition()
	{
		if (this.mBuildingInfo == null || this.smithManage == null)
		{
			return;
		}
		if (this.heroItemType == HeroItemType.InTeam)
		{
			// With no highlighted recipe, a team slot leaves its badge as it was, while a storage
			// entry below hides it.
			if (this.smithManage.highLightOperateRecipe != null)
			{
				BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.mBuildingInfo.roleValue.passiveSkill);
				if (buffInfo != null)
				{
					if (buffInfo.BuffBuildingtpye == -1 && buffInfo.BuffListID == "-1")
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(false);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(false);
						}
						return;
					}
					// A produce buff in a research lab whose ResType is Iron shows icon_research,
					// not icon_produce, because the lab checks come before the plain produce case.
					if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Gold)
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_produce";
						}
					}
					else if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Iron)
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_research";
						}
					}
					else if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Spring)
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_creation";
						}
					}
					else if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID))
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_produce";
						}
					}
					else if (this.mBuildingInfo.TestBuffAddToCompResearch(this.smithManage.highLightOperateRecipe.ProductID))
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_research";
						}
					}
					else if (this.mBuildingInfo.TestBuffAddToCompCreation(this.smithManage.highLightOperateRecipe.ProductID))
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(true);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(true);
							this.monsterAddtionType.spriteName = "icon_creation";
						}
					}
					else
					{
						if (this.monsterAddtionBack != null)
						{
							this.monsterAddtionBack.gameObject.SetActive(false);
						}
						if (this.monsterAddtionType != null)
						{
							this.monsterAddtionType.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(false);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(false);
					}
				}
			}
		}
		else if (this.heroItemType == HeroItemType.Storage)
		{
			BuffInfo buffInfo = LocalData.mIns.buff.Find((BuffInfo p) => p.BuffID == this.mBuildingInfo.roleValue.passiveSkill);
			if (buffInfo != null && this.smithManage.highLightOperateRecipe != null)
			{
				if (buffInfo.BuffBuildingtpye == -1 && buffInfo.BuffListID == "-1")
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(false);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(false);
					}
					return;
				}
				// Unlike the team branch, the Iron case here requires the research test and the
				// Spring case requires the creation test. A produce-only buff in an Iron lab
				// therefore falls through to icon_produce.
				if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Gold)
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_produce";
					}
				}
				else if (this.mBuildingInfo.TestBuffAddToCompResearch(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Iron)
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_research";
					}
				}
				else if (this.mBuildingInfo.TestBuffAddToCompCreation(this.smithManage.highLightOperateRecipe.ProductID) && this.smithManage.mbc != null && this.smithManage.mbc.mBuildingInfo != null && this.smithManage.mbc.mBuildingInfo.BuildingType == BuildType.ResearchLabBuilding && this.smithManage.mbc.mBuildingInfo.ResType == (int)ResType.Spring)
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_creation";
					}
				}
				else if (this.mBuildingInfo.TestBuffAddToCompProduce(this.smithManage.highLightOperateRecipe.ProductID))
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_produce";
					}
				}
				else if (this.mBuildingInfo.TestBuffAddToCompResearch(this.smithManage.highLightOperateRecipe.ProductID))
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_research";
					}
				}
				else if (this.mBuildingInfo.TestBuffAddToCompCreation(this.smithManage.highLightOperateRecipe.ProductID))
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(true);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(true);
						this.monsterAddtionType.spriteName = "icon_creation";
					}
				}
				else
				{
					if (this.monsterAddtionBack != null)
					{
						this.monsterAddtionBack.gameObject.SetActive(false);
					}
					if (this.monsterAddtionType != null)
					{
						this.monsterAddtionType.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				if (this.monsterAddtionBack != null)
				{
					this.monsterAddtionBack.gameObject.SetActive(false);
				}
				if (this.monsterAddtionType != null)
				{
					this.monsterAddtionType.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			if (this.monsterAddtionBack != null)
			{
				this.monsterAddtionBack.gameObject.SetActive(false);
			}
			if (this.monsterAddtionType != null)
			{
				this.monsterAddtionType.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Empties the slot: it drops the data reference and hides all widgets. Team slots are also
	/// unpressed, lose toggle interaction and stop forwarding drags to a scroll view.
	/// </summary>
	public virtual void Init()
	{
		this.mBuildingInfo = null;
		this.lv.gameObject.SetActive(false);
		this.icon.gameObject.SetActive(false);
		this.lvBack.gameObject.SetActive(false);
		if (this.monsterState)
		{
			this.monsterState.gameObject.SetActive(false);
		}
		if (this.monsterAddtionBack != null)
		{
			this.monsterAddtionBack.gameObject.SetActive(false);
		}
		if (this.monsterAddtionType != null)
		{
			this.monsterAddtionType.gameObject.SetActive(false);
		}
		if (this.heroItemType == HeroItemType.InTeam)
		{
			this.RestDeafult();
			this.toggle.enabled = false;
			if (this.mDragScrollView != null)
			{
				this.mDragScrollView.enabled = false;
			}
		}
		if (this.infoButton != null)
		{
			this.infoButton.SetActive(false);
		}
	}

	/// <summary>
	/// Returns this object's toggle and press-scale to their idle state. OnPress(false) is sent
	/// with DontRequireReceiver, so a missing handler is not an error.
	/// </summary>
	public void RestDeafult()
	{
		UIToggle uiToggle = base.GetComponent<UIToggle>();
		if (uiToggle != null)
		{
			uiToggle.value = false;
		}
		UIButtonScale buttonScale = base.GetComponent<UIButtonScale>();
		if (buttonScale != null)
		{
			buttonScale.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Entry point for a drag. An empty slot, a disabled item, a drag already in progress (mTouchID
	/// not int.MinValue) or a drag against the configured restriction is ignored. Monsters that
	/// fail MonsterCanEaten show dialog 10029 instead. A storage entry drags itself; a team slot
	/// stays in place and hands its monster to a clone, which is dragged instead.
	/// </summary>
	public virtual void OnDragStart()
	{
		if (this.mBuildingInfo == null)
		{
			return;
		}
		if (!base.enabled || this.mTouchID != int.MinValue)
		{
			return;
		}
		if (this.restriction != UIDragDropItem.Restriction.None)
		{
			if (this.restriction == UIDragDropItem.Restriction.Horizontal)
			{
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				// Horizontal needs |x| >= |y|: a total delta of (3, 5) is rejected, while (5, 3)
				// starts the drag.
				if (Mathf.Abs(totalDelta.x) < Mathf.Abs(totalDelta.y))
				{
					return;
				}
			}
			else if (this.restriction == UIDragDropItem.Restriction.Vertical)
			{
				Vector2 totalDelta = UICamera.currentTouch.totalDelta;
				if (Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y))
				{
					return;
				}
			}
			else if (this.restriction == UIDragDropItem.Restriction.PressAndHold && this.mPressTime + 1f > RealTime.time)
			{
				return;
			}
		}
		if (MMtool.MonsterCanEaten(this.mBuildingInfo))
		{
			if (this.heroItemType == HeroItemType.InTeam)
			{
				GameObject clone = null;
				if (this.smithManage != null && this.smithManage.item != null)
				{
					// The clone is created beside this slot, from smithManage.item when set and
					// otherwise from this object.
					clone = NGUITools.AddChild(base.transform.parent.gameObject, this.smithManage.item);
				}
				else
				{
					clone = NGUITools.AddChild(base.transform.parent.gameObject, base.gameObject);
				}
				clone.transform.localPosition = base.transform.localPosition;
				clone.transform.localRotation = base.transform.localRotation;
				clone.transform.localScale = base.transform.localScale;
				UIButtonColor buttonColor = clone.GetComponent<UIButtonColor>();
				if (buttonColor != null)
				{
					buttonColor.defaultColor = base.GetComponent<UIButtonColor>().defaultColor;
				}
				// Releases the press on the original object and points the current touch's pressed
				// and dragged targets at the clone, so NGUI keeps delivering this touch to the
				// clone.
				UICamera.Notify(UICamera.currentTouch.pressed, "OnPress", false);
				UICamera.currentTouch.pressed = clone;
				UICamera.currentTouch.dragged = clone;
				UpgradeMonsterItem item = clone.GetComponent<UpgradeMonsterItem>();
				item.recordHeroItem = this;
				// The clone starts with a null mBuildingInfo. After the swap it holds the monster
				// and this slot holds null, so Init() below draws this slot as empty.
				MMtool.Swap<BuildingInfo>(ref item.mBuildingInfo, ref this.mBuildingInfo);
				item.ListADD = this.ListADD;
				item.ListRemove = this.ListRemove;
				item.GridRefresh = this.GridRefresh;
				item.storageTransform = this.storageTransform;
				item.storageScrollView = this.storageScrollView;
				item.m_list = this.m_list;
				// Order matters: the clone is drawn and its Start run before its drag begins, and
				// this slot is emptied only afterwards.
				item.Init(ref item.mBuildingInfo);
				item.HeroOnStart();
				if (item.infoButton != null)
				{
					item.infoButton.SetActive(true);
				}
				item.HeroOnDragDropStart();
				this.Init();
			}
			else
			{
				this.OnDragDropStart();
			}
		}
		else
		{
			DialogController.mIns.DialogControllerShow(10029, null, null, null, 0, ItemType.Gem);
		}
	}

	/// <summary>
	/// Detaches the dragged object from its grid. The collider is turned off, and the touch ID is
	/// recorded so OnDragStart refuses a second drag. The old parent, root and MMUIGrid are
	/// remembered, and the object moves under HeroDragDropRoot.root when that exists. Position
	/// tweens and springs are stopped so they do not fight the drag.
	/// </summary>
	protected override void OnDragDropStart()
	{
		if (this.mDragScrollView != null)
		{
			this.mDragScrollView.enabled = false;
		}
		if (this.mCollider != null)
		{
			this.mCollider.enabled = false;
		}
		this.mTouchID = UICamera.currentTouchID;
		this.mParent = this.mTrans.parent;
		this.mRoot = NGUITools.FindInParents<UIRoot>(this.mParent);
		this.mGrid = NGUITools.FindInParents<MMUIGrid>(this.mParent);
		if (HeroDragDropRoot.root != null)
		{
			this.mTrans.parent = HeroDragDropRoot.root;
		}
		Vector3 localPosition = this.mTrans.localPosition;
		localPosition.z = 0f;
		this.mTrans.localPosition = localPosition;
		TweenPosition tweenPosition = base.GetComponent<TweenPosition>();
		if (tweenPosition != null)
		{
			tweenPosition.enabled = false;
		}
		SpringPosition springPosition = base.GetComponent<SpringPosition>();
		if (springPosition != null)
		{
			springPosition.enabled = false;
		}
		NGUITools.MarkParentAsChanged(base.gameObject);
		// Called without a null check, so GridRefresh must be set on any item that starts a drag.
		this.GridRefresh();
	}

	public void HeroOnStart()
	{
		this.Start();
	}

	public void HeroOnDragDropStart()
	{
		this.OnDragDropStart();
	}

	/// <summary>
	/// Turns this item into a storage entry. It then drags itself vertically and returns to
	/// storageTransform. Scrolling is forwarded to storageScrollView through a UIDragScrollView
	/// that is found or added on first use.
	/// </summary>
	public void SetToStorageGrid()
	{
		this.cloneOnDrag = false;
		this.mParent = this.storageTransform;
		this.heroItemType = HeroItemType.Storage;
		this.restriction = UIDragDropItem.Restriction.Vertical;
		if (this.mDragScrollView == null)
		{
			if (base.gameObject.GetComponent<UIDragScrollView>() == null)
			{
				this.mDragScrollView = (base.gameObject.AddComponent("UIDragScrollView") as UIDragScrollView);
			}
			else
			{
				this.mDragScrollView = base.gameObject.GetComponent<UIDragScrollView>();
			}
			// Bound only when the scroll view component is first obtained; later calls keep the
			// existing binding.
			this.mDragScrollView.scrollView = this.storageScrollView;
		}
		if (this.mDragScrollView != null)
		{
			this.mDragScrollView.enabled = true;
		}
	}

	/// <summary>
	/// Finishes a drop in one of three ways, depending on what lies under the pointer. Storage onto
	/// a team slot puts the dragged monster in the slot and sends the slot's previous monster, if
	/// any, back to storage. Team onto a team slot exchanges the two slots' monsters. Anything else
	/// returns the monster to storage and reports it through ListRemove.
	/// </summary>
	protected override void OnDragDropRelease(GameObject surface)
	{
		this.mTouchID = int.MinValue;
		if (this.mCollider != null)
		{
			this.mCollider.enabled = true;
		}
		UpgradeMonsterItem item = (!surface) ? null : surface.GetComponent<UpgradeMonsterItem>();
		if (item != null && item.heroItemType == HeroItemType.InTeam && this.heroItemType == HeroItemType.Storage)
		{
			// After the swap, the slot holds the dragged monster and this entry holds the slot's
			// old one or null; ListRemove and ListADD report those two changes.
			MMtool.Swap<BuildingInfo>(ref this.mBuildingInfo, ref item.mBuildingInfo);
			this.ListRemove(ref this.mBuildingInfo);
			this.ListADD(ref item.mBuildingInfo);
			item.Init(ref item.mBuildingInfo);
			if (this.mBuildingInfo == null)
			{
				// An empty slot was filled, so this entry has nothing left to show. Destroy is
				// deferred to the end of the frame, so the lines after this still run on it.
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				this.SetToStorageGrid();
				this.Init(ref this.mBuildingInfo);
				this.mTrans.parent = this.mParent;
				this.RestDeafult();
			}
		}
		else if (item != null && item.heroItemType == HeroItemType.InTeam && this.heroItemType == HeroItemType.InTeam)
		{
			// Worked case: slot A held X and slot B held Y, and dragging from A left A empty with
			// this clone holding X. This swap gives B X and the clone Y; the swap with
			// recordHeroItem then gives A Y and the clone null. If B was empty, the clone ends
			// with null and is destroyed, leaving X in B and A empty. Team membership is
			// unchanged, so neither list callback runs here.
			MMtool.Swap<BuildingInfo>(ref this.mBuildingInfo, ref item.mBuildingInfo);
			item.Init(ref item.mBuildingInfo);
			this.Init(ref this.mBuildingInfo);
			if (this.mBuildingInfo == null)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				MMtool.Swap<BuildingInfo>(ref this.mBuildingInfo, ref this.recordHeroItem.mBuildingInfo);
				// The clone glides back to the original slot in 0.2 seconds; RecordHeroItemInit
				// then redraws that slot and removes the clone.
				iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
				{
					"position",
					this.recordHeroItem.gameObject.transform.position,
					"time",
					0.2f,
					"Oncomplete",
					"RecordHeroItemInit"
				}));
			}
		}
		else
		{
			// Null-checked only on this path.
			if (this.ListRemove != null)
			{
				this.ListRemove(ref this.mBuildingInfo);
			}
			this.SetToStorageGrid();
			this.Init(ref this.mBuildingInfo);
			this.mTrans.parent = this.mParent;
			this.RestDeafult();
		}
		// Re-reads the parent, since the branch above may have reparented the object. It then
		// finds a UIGrid above it and asks it to lay out again.
		this.mParent = this.mTrans.parent;
		this.mGrid = NGUITools.FindInParents<UIGrid>(this.mParent);
		if (this.mDragScrollView != null)
		{
			this.mDragScrollView.enabled = true;
		}
		NGUITools.MarkParentAsChanged(base.gameObject);
		if (this.mGrid != null)
		{
			this.mGrid.repositionNow = true;
		}
	}

	/// <summary>
	/// iTween completion handler for the team-to-team return. It redraws the original slot with the
	/// data it just received, then destroys this clone.
	/// </summary>
	public void RecordHeroItemInit()
	{
		this.recordHeroItem.Init(ref this.recordHeroItem.mBuildingInfo);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Storage entries are destroyed whenever they are disabled, including when a parent is
	/// deactivated. Team slots are emptied instead when TeamOnEnableSet is true.
	/// </summary>
	private void OnDisable()
	{
		if (this.heroItemType == HeroItemType.Storage)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else if (this.TeamOnEnableSet)
		{
			this.Init();
		}
	}

	/// <summary>
	/// While the toggle is on, its colour tween runs; turning it off resets the colour to white and
	/// stops the tween.
	/// </summary>
	public void Toggle()
	{
		if (this.toggle.value)
		{
			this.tweenColor.enabled = true;
		}
		else
		{
			this.tweenColor.value = Color.white;
			this.tweenColor.enabled = false;
		}
	}

	/// <summary>
	/// A click performs the same moves as a drag, without one. A storage monster moves into the
	/// first empty team slot in m_list, with a one-second animated copy; if every slot is full,
	/// nothing happens. A team monster moves back into storage at once.
	/// </summary>
	public virtual void OnClick()
	{
		if (this.mBuildingInfo == null)
		{
			return;
		}
		if (this.heroItemType == HeroItemType.Storage)
		{
			if (MMtool.MonsterCanEaten(this.mBuildingInfo))
			{
				UpgradeMonsterItem upgradeMonsterItem = this.m_list.Find((UpgradeMonsterItem p) => p.mBuildingInfo == null);
				if (upgradeMonsterItem != null)
				{
					// The position is set before the swap, while this entry still holds the
					// monster.
					this.mBuildingInfo.roleValue.SetPos(upgradeMonsterItem.mPlace);
					MMtool.Swap<BuildingInfo>(ref this.mBuildingInfo, ref upgradeMonsterItem.mBuildingInfo);
					this.ListADD(ref upgradeMonsterItem.mBuildingInfo);
					// The copy is taken after the swap but before any redraw, so it still looks
					// like the monster while this entry's data is already null. The team slot is
					// not redrawn until the copy arrives.
					GameObject clone = UnityEngine.Object.Instantiate(base.gameObject) as GameObject;
					clone.transform.position = base.transform.position;
					clone.transform.parent = HeroDragDropRoot.root;
					clone.transform.localRotation = Quaternion.identity;
					clone.transform.localScale = Vector3.one;
					GameObject[] param = new GameObject[]
					{
						upgradeMonsterItem.gameObject,
						clone
					};
					// The oncomplete message goes to the copy, which receives the team slot and
					// the copy, in that order.
					iTween.MoveTo(clone, iTween.Hash(new object[]
					{
						"position",
						upgradeMonsterItem.transform.position,
						"islocal",
						false,
						"time",
						1,
						"oncomplete",
						"PerformanceOnClickToTeam",
						"oncompleteparams",
						param
					}));
					// Destruction is deferred, so GridRefresh below still runs from this entry.
					UnityEngine.Object.Destroy(base.gameObject);
					this.GridRefresh();
				}
			}
			else
			{
				DialogController.mIns.DialogControllerShow(10029, null, null, null, 0, ItemType.Gem);
			}
		}
		else if (this.heroItemType == HeroItemType.InTeam)
		{
			// The clone is created under storageTransform so it lands directly in the storage
			// list.
			GameObject clone = null;
			if (this.smithManage != null && this.smithManage.item != null)
			{
				clone = NGUITools.AddChild(this.storageTransform.gameObject, this.smithManage.item);
			}
			else
			{
				clone = NGUITools.AddChild(this.storageTransform.gameObject, base.gameObject);
			}
			clone.transform.position = base.transform.position;
			clone.transform.localRotation = base.transform.localRotation;
			clone.transform.localScale = base.transform.localScale;
			UpgradeMonsterItem item = clone.GetComponent<UpgradeMonsterItem>();
			item.recordHeroItem = this;
			// The clone starts empty, so the swap moves the monster to it and leaves this slot
			// null.
			MMtool.Swap<BuildingInfo>(ref item.mBuildingInfo, ref this.mBuildingInfo);
			item.SetToStorageGrid();
			this.RestDeafult();
			item.ListADD = this.ListADD;
			item.ListRemove = this.ListRemove;
			item.GridRefresh = this.GridRefresh;
			item.storageTransform = this.storageTransform;
			item.storageScrollView = this.storageScrollView;
			item.m_list = this.m_list;
			if (base.gameObject.GetComponent<UIDragScrollView>() == null)
			{
				this.mDragScrollView = (base.gameObject.AddComponent("UIDragScrollView") as UIDragScrollView);
				this.mDragScrollView.scrollView = this.storageScrollView;
			}
			if (this.mDragScrollView != null)
			{
				this.mDragScrollView.enabled = true;
			}
			item.HeroOnStart();
			item.heroItemType = HeroItemType.Storage;
			NGUITools.MarkParentAsChanged(clone);
			if (item.infoButton != null)
			{
				item.infoButton.SetActive(true);
			}
			// InsideInit draws the clone with its data, now that it is a storage entry with
			// callbacks copied. this.Init then empties the slot, and ListRemove reports the
			// monster that left the team.
			item.InsideInit();
			this.Init();
			this.ListRemove(ref item.mBuildingInfo);
			this.GridRefresh();
		}
	}

	/// <summary>
	/// item[0] is the team slot that received the monster and item[1] is the animated copy. The
	/// slot is drawn and its info button bound, since Init binds clicks only for storage entries;
	/// then the copy is destroyed.
	/// </summary>
	public void PerformanceOnClickToTeam(GameObject[] item)
	{
		UpgradeMonsterItem teamItem = item[0].GetComponent<UpgradeMonsterItem>();
		teamItem.Init(ref teamItem.mBuildingInfo);
		if (teamItem.infoButton != null)
		{
			teamItem.infoButton.SetActive(true);
			UIButton button = teamItem.infoButton.GetComponent<UIButton>();
			if (button != null)
			{
				button.onClick.Clear();
				if (MonsterPubManager.mIns != null && MonsterPubManager.mIns.inPub)
				{
					EventDelegate.Add(button.onClick, new EventDelegate.Callback(teamItem.PubUpgradeInfo));
				}
				else
				{
					EventDelegate.Add(button.onClick, new EventDelegate.Callback(teamItem.Info));
				}
			}
		}
		UnityEngine.Object.Destroy(item[1]);
	}

	/// <summary>
	/// Hides the upgrade panel and opens the info panel for the held monster, passing the upgrade
	/// panel as its caller.
	/// </summary>
	public virtual void Info()
	{
		MonsterUpgradePanelManager.mIns.Hide();
		this.monsterInfoPanel.ShowFromMonsterUpGradePanel(ref this.mBuildingInfo, MonsterUpgradePanelManager.mIns);
	}

	/// <summary>
	/// Opens the info panel from whichever of the two panels is active, checking the upgrade panel
	/// first; with neither active, nothing happens.
	/// </summary>
	public void PubUpgradeInfo()
	{
		if (MonsterUpgradePanelManager.mIns != null && MonsterUpgradePanelManager.mIns.gameObject.activeSelf)
		{
			MonsterUpgradePanelManager.mIns.PubUpgradeHide();
			this.monsterInfoPanel.ShowFromPubMonsterUpGradePanel(ref this.mBuildingInfo, MonsterUpgradePanelManager.mIns);
		}
		else if (MonsterEvolutionPanel.mIns != null && MonsterEvolutionPanel.mIns.gameObject.activeSelf)
		{
			MonsterEvolutionPanel.mIns.PubUpgradeHide();
			this.monsterInfoPanel.ShowFromPubMonsterEvolutionPanel(ref this.mBuildingInfo, MonsterEvolutionPanel.mIns);
		}
	}
}
