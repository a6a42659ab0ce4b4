/*
 * Builds and runs the popup menus shown when a map tile, a building, a hero or a monster-pub entry
 * is selected. There are two menus: a fixed grid of prefab buttons from compInfoButton, shown
 * through Show, GridMove and ItemBuildPopup for heroes and pub monsters, and a ring of round
 * buttons spawned per selection through ShowRoundButton, SetButtons, SetButtonStyle and
 * InitButtons. SetPostion then places the ring on an arc and adds a sector sprite behind it. The
 * selection fields mMap, mComp, mRv and mBi are shared state: the entry points set them and every
 * click handler reads them. Spawned ring objects are kept in roundButtonList, mapGridList and
 * sector until RoundButtonHide destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
///建造物操作菜单的管理脚本
/// </summary>
public class CompDetailGridContoller : BaseUI
{
	public UIGrid grid;//grid组件
	public MonsterPubManager monsterPubManager;//monsterPub界面脚本
	public MonsterInfoPanel monsterInfoPanel;//怪兽信息界面脚本
	public MonsterUpgradePanelManager monsterUpgradePanel;//怪兽升级界面脚本
	public MonsterCantUpgradePanel monsterCantUpgradePanel;//怪兽不可升级界面脚本
	public MonsterEvolutionPanel monsterEvolutionPanel;//怪兽进化界面脚本
	public SmithyManage smithyManage;//造兵界面脚本
	public MineralWorkManage mineralWorkManage;//资源生产界面脚本
	/// <summary>
	/// Indexed by fixed slots; InitEvent reads slots up to 16, so the array needs at least 17
	/// entries.
	/// </summary>
	public CompInfoButton[] compInfoButton;//菜单的预制
	public InfoPanel[] infoPanel;//信息界面集合
	public UpgradePanel[] upgradePanel;//升级界面集合
	public SummonMonsterManager summonMonsterManager;//召唤怪兽界面脚本
	public HatchController hatchController; //孵化界面脚本
	/// <summary>
	/// Selected ground tile; when mComp is null, the round-menu handlers act on this instead.
	/// </summary>
	public Map mMap;//选中建筑的Map脚本
	public BuildComponent mComp;//选中建筑的Buildcomp脚本
	/// <summary>
	/// Selected hero, read only by HeroUpgrade.
	/// </summary>
	private RoleValue mRv;
	/// <summary>
	/// Selected monster entry from the monster pub; used when no building component is selected.
	/// </summary>
	public BuildingInfo mBi;
	//计算弧度
	private float lAxle = 140;
	/// <summary>
	/// Vertical radius of that ellipse; SetPostion always sets it equal to lAxle.
	/// </summary>
	private float sAxle = 140;
	/// <summary>
	/// Gap between neighbouring round buttons, in degrees.
	/// </summary>
	private float angle = 30;
	/// <summary>
	/// The angle gap converted to radians.
	/// </summary>
	private float offAngle;
	/// <summary>
	/// Angle of the first button in radians; 1.5 * Pi points straight down.
	/// </summary>
	private float startAngle;
	private float Pi = 3.1415925f;
	/// <summary>
	/// 扇形的Gameobject
	/// </summary>
	[HideInInspector]
	public GameObject sector;
	/// <summary>
	/// Template cloned by InitButtons for each round button.
	/// </summary>
	public CompInfoButton mode;//菜单的预制
	public EventDelegate.Callback roundButtonCallBack; //快捷功能按钮事件回调函数
	public AnimationClip clip;//Map的动画文件
	/// <summary>
	/// Label template cloned above the tile menu in ShowMap.
	/// </summary>
	public UILabel labelMode;//菜单的预制
	[System.NonSerialized]
	private GameObject animationGo;//Map的animation
	/// <summary>
	/// Every spawned round button, sorted and laid out by SetPostion.
	/// </summary>
	private List<GameObject> roundButtonList = new List<GameObject>();//queue的集合
	/// <summary>
	/// Anchor objects created by ShowMap under the tile; InitButtons uses the last one.
	/// </summary>
	private List<GameObject> mapGridList = new List<GameObject>();//queue的集合
	//单例实例
	public static CompDetailGridContoller mIns = null;
	/// <summary>
	/// 单例实例化
	/// </summary>
	public void Awake()
	{
		// The static instance is set here, so other code must not use mIns before this object has
		// woken.
		mIns = this;
		GetChildsAlpha();
		// Wires the fixed grid buttons once. This needs compInfoButton to be filled in the
		// inspector.
		InitEvent();

	}


	/// <summary>
	/// 界面移动到中间位置
	/// </summary>
	/// <param name="isHeroCastle"> 是英雄堡垒</param>
	/// <param name="distanceFromCenter"> 离中间的距离</param>
	public void GridToCenter(bool isHeroCastle, int distanceFromCenter)
	{
		// Counts the children the grid will lay out: when hideInactive is set, inactive children
		// are skipped.
		int count = 0;

		for (int i = 0; i < this.transform.childCount; ++i)
		{
			Transform child = this.transform.GetChild(i);

			if (child)
			{
				if (!grid.hideInactive || NGUITools.GetActive(child.gameObject))
				{
					++count;
				}
			}
		}

		// Centres the row on x. For example, 3 buttons with cellWidth 100 give x = -(2 * 100 / 2)
		// = -100.
		this.transform.localPosition = new Vector3(-((count - 1) * grid.cellWidth / 2), 220, 0);
		// The slide tween always starts at y -65. It ends at 220, or, for the hero/pub case, at
		// half the UI root's manual height minus the given distance.
		tweenPosition.from = new Vector3(transform.localPosition.x, -65);

		if (!isHeroCastle)
			tweenPosition.to = new Vector3(transform.localPosition.x, 220);
		else
			tweenPosition.to = new Vector3(transform.localPosition.x, NGUITools.FindInParents<UIRoot>(transform).manualHeight / 2 - distanceFromCenter);

		// Asks the grid to lay itself out again, so it picks up the buttons just turned on.
		grid.repositionNow = true;
	}


	/// <summary>
	/// 展示floowMenu
	/// </summary>
	/// <param name="map"></param>Map
	/// <param name="bc"></param>BuildComponent
	/// <param name="rv"></param>RoleValue
	/// <param name="bi"></param>BuildingInfo
	public void Show(ref Map map, ref BuildComponent bc, ref RoleValue rv, ref BuildingInfo bi)
	{
		// Stores the selection first, so the click handlers see it even while the hide animation
		// is still running.
		mMap = map;
		mComp = bc;
		mRv = rv;
		mBi = bi;

		if (gameObject.activeSelf)
		{
			// Arguments without ref pick the IEnumerator overload, which plays the hide animation
			// before showing again.
			StartCoroutine(Show(map, bc, rv, bi));
		}
		else
		{
			// If the menu is already hidden, it is shown at once.
			GridMove(map, bc, rv, bi);
		}
	}

	/// <summary>
	/// 展示floowMenu
	/// </summary>
	/// <param name="map"></param>Map
	/// <param name="bc"></param>BuildComponent
	/// <param name="rv"></param>RoleValue
	/// <param name="bi"></param>BuildingInfo
	public IEnumerator Show(Map map = null, BuildComponent bc = null, RoleValue rv = null, BuildingInfo bi = null)
	{
		if (gameObject.activeSelf)
		{
			// Plays the exit tweens in reverse and clears any round buttons.
			MoveHide();
			// Waits one alpha fade before rebuilding, so the old content has faded out.
			yield return new WaitForSeconds(alphaduration);
			GridMove(map, bc, rv, bi);

		}
	}

	/// <summary>
	/// grid移动，进入展示阶段
	/// </summary>
	/// <param name="map"></param>Map
	/// <param name="bc"></param>BuildComponent
	/// <param name="rv"></param>RoleValue
	/// <param name="bi"></param>BuildingInfo
	public void GridMove(Map map, BuildComponent bc, RoleValue rv, BuildingInfo bi)
	{
		// A non-null hero or pub monster both switch to the raised position 382 units below the
		// top; otherwise the defaults keep y at 220.
		bool isHeroCastle = false;
		int distanceFromCenter = 0;

		if (rv != null)
		{
			isHeroCastle = true;
			distanceFromCenter = 382;
		}
		else if (bi != null)
		{
			isHeroCastle = true;
			distanceFromCenter = 382;
		}

		// Buttons are turned on before centring, because GridToCenter counts only the active
		// children.
		ItemBuildPopup(map, bc, rv, bi);

		GridToCenter(isHeroCastle, distanceFromCenter);
		// The base class call shows the panel.
		base.Show();
	}

	/// <summary>
	///  隐藏
	/// </summary>
	public override void Hide()
	{
		// Round buttons live under map objects, not under this panel, so they must be destroyed
		// separately.
		RoundButtonHide();
		base.Hide();
	}

	/// <summary>
	/// 退出界面
	/// </summary>
	public void MoveHide()
	{
		if (gameObject.activeSelf)
		{
			// Reverse tweens only run while the object is active; RoundButtonHide still runs
			// either way.
			PositionPlayReverse();
			ScalePlayReverse();
			AlphaPlayReverse();
		}

		RoundButtonHide();
	}

	/// <summary>
	/// 进入界面
	/// </summary>
	public void MoveShow()
	{
		if (gameObject.activeSelf)
		{
			PositionPlayForword();
			ScalePlayForword();
			AlphaPlayForward();
		}

	}

	/// <summary>
	///  关闭
	/// </summary>
	/// <param name="go"></param>
	public void Close(GameObject go)
	{
		Hide();
	}



	/// <summary>
	/// 弹出来的窗口信息（actice及icon的设置）
	/// </summary>
	/// <param name="map"></param>
	/// <param name="bc"></param>
	/// <param name="rv"></param>
	/// <param name="bi"></param>
	public void ItemBuildPopup(Map map, BuildComponent bc, RoleValue rv, BuildingInfo bi)
	{
		// Starts from a blank grid, so buttons from an earlier selection do not linger.
		DeAcitveAllGridButton();

		gameObject.SetActive(true);

		if (rv != null)
		{
			// Hero mode shows slots 13 and 16.
			compInfoButton[13].gameObject.SetActive(true);
			compInfoButton[16].gameObject.SetActive(true);
			
		}
		else if (bi != null)
		{
			// Pub monster mode shows slots 0 and 6, and slot 8 only when MonsterEvolutionLevel is
			// true for mBi.
			compInfoButton[0].gameObject.SetActive(true);
			compInfoButton[6].gameObject.SetActive(true);

			// Reads the field mBi rather than the bi argument. Show and ShowRoundButton set mBi
			// before this runs.
			if (mBi.MonsterEvolutionLevel())
			{
				compInfoButton[8].gameObject.SetActive(true);
			}
			else
			{ 
				compInfoButton[8].gameObject.SetActive(false);
			}

			// Frame depth 80 with label and icon at 60 is set on each of the three pub buttons.
			compInfoButton[0].uiWidget.depth = 80;
			compInfoButton[0].buttonName.depth = 60;
			compInfoButton[0].buttonSprite.depth = 60;

			compInfoButton[6].uiWidget.depth = 80;
			compInfoButton[6].buttonName.depth = 60;
			compInfoButton[6].buttonSprite.depth = 60;

			compInfoButton[8].uiWidget.depth = 80;
			compInfoButton[8].buttonName.depth = 60;
			compInfoButton[8].buttonSprite.depth = 60;
		}
	}


	/// <summary>
	/// 隐藏菜单按钮
	/// </summary>
	public void DeAcitveAllGridButton()
	{
		foreach (CompInfoButton item in compInfoButton)
		{
			if (item != null)
			{
				item.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	///初始化事件
	/// </summary>
	public void InitEvent()
	{
		// Slots 0, 1, 3, 4, 6, 8, 13, 14 and 16 get handlers here; the other slots get none.
		var infoButton = compInfoButton[0].button;
		var upgradeButton = compInfoButton[1].button;
		var speedUpButton = compInfoButton[3].button;
		var cancelButton = compInfoButton[4].button;
		var monsterUpgradeButton = compInfoButton[6].button;
        var evolutionButton = compInfoButton[8].button;
		var heroUpgradeButton = compInfoButton[13].button;
		var heroEvolutionButton = compInfoButton[14].button;
		var heroSkillButton = compInfoButton[16].button;

		//info函数
		EventDelegate.Add(infoButton.onClick, ShowInfo);
		//SpeedUp函数
		EventDelegate.Add(speedUpButton.onClick, SpeedUp);
		//升级函数
		EventDelegate.Add(upgradeButton.onClick, ShowUpgrade);
		//取消升级函数
		EventDelegate.Add(cancelButton.onClick, CancelUpgrade);
		//怪兽升级函数
		EventDelegate.Add(monsterUpgradeButton.onClick, MonsterUpgrade);
		//怪兽进化函数
        EventDelegate.Add(evolutionButton.onClick, MonsterEvolution);
		//英雄升级
		EventDelegate.Add(heroUpgradeButton.onClick, HeroUpgrade);
		//英雄进化
		EventDelegate.Add(heroEvolutionButton.onClick, HeroEvolution);
		//英雄技能升级
		EventDelegate.Add(heroSkillButton.onClick, HeroSkillUpgrade);
	}


	/// <summary>
	/// 展示信息
	/// </summary>
	public void ShowInfo()
	{
		//如果是Build，Component
		if (mComp != null)
		{
			//是怪兽
			if (mComp.mBuildingInfo.BuildingType == BuildType.Monster)
			{
				// A local copy is needed because a field reached through another object cannot be
				// passed by ref.
				BuildingInfo bi = mComp.mBuildingInfo;
				monsterInfoPanel.Show(ref bi);
			}
			else if (mComp.mBuildingInfo.BuildingType == BuildType.Defence)
			{
				// Defence buildings use info panel 1; other non-monster buildings use panel 0.
				infoPanel[1].Show(null, mComp);
			}
			else
			{
				infoPanel[0].Show(null, mComp);
			}
		}
		else if (mMap != null)//建筑地
		{
			// A bare tile uses info panel 0 with a null component.
			infoPanel[0].Show(mMap, null);
		}
		else if (mBi != null)
		{
			// A pub monster is used only when neither a component nor a tile is selected.
			monsterInfoPanel.ShowFromMonsterPub(ref mBi);
		}
	}

	/// <summary>
	///  展示升级界面
	/// </summary>
	public void ShowUpgrade()
	{
		// With no component selected, nothing happens.
		if (mComp != null)
		{
			if (mComp.mBuildingInfo.BuildingType == BuildType.Defence)
			{
				upgradePanel[1].Show(mComp);
			}
			else if (mComp.mBuildingInfo.BuildingType != BuildType.Defence)
			{
				upgradePanel[0].Show(mComp);
			}

			// Sends the building's tutorial type to the mission system as a string, after the
			// panel is shown.
			MissionManager.mIns.Trigger(ConditionType.ClickUpdateButton, mComp.mBuildingInfo.TutorialType.ToString());
		}
	}

	/// <summary>
	/// 加速
	/// </summary>
	public void SpeedUp()
	{
        BuildComponent bc = mComp;

        if (bc != null)
		{
			//如果正在升级
            if (bc.IsUpgrading==true)
			{
                // An upgrade takes priority over construction when both flags are set.
                bc.UpgradSpeedUp();
			}//如果正在建造
            else if (bc.isBuilding == true)
			{
                bc.BuildingSpeedUp();
			}
		}
		else if (mMap != null)// 地图
		{
            // Without a component, the action goes to the tile that is being opened.
            mMap.SpeedUp();
		}
	}

	/// <summary>
	/// 取消升级
	/// </summary>
	public void CancelUpgrade()
	{

        BuildComponent bc = mComp;

		if (bc != null)
		{
			// //如果正在升级
            if (bc.IsUpgrading == true)
			{
                // Upgrade is checked before construction here as well.
                bc.CancelUpgrade();
			} //如果正在建造
            else if (bc.isBuilding == true)
			{
                bc.CancelBuilt();
			}
		}
		else if (mMap != null)
		{
            // Cancels the tile opening when no component is selected.
            mMap.CancelOpen();
		}
	}

	/// <summary>
	/// 摧毁
	/// </summary>
	public void Destruction()
	{

        BuildComponent bc = mComp;
        //如果是陷阱
        if (bc != null && bc.mBuildingInfo.BuildingType == BuildType.Trap)
		{
            // Only traps can be destroyed; for any other type this does nothing.
            bc.Destruction();
		}
	}

	/// <summary>
	/// 召唤怪兽
	/// </summary>
	public void Summon()
	{
		// Reports the summon button id to the mission system before the panel opens.
		MissionManager.mIns.Trigger(ConditionType.HitButton, "1002");

		//显示召唤怪兽控制类
		summonMonsterManager.Show();
	}

	/// <summary>
	/// 怪兽升级
	/// </summary>
	public void MonsterUpgrade()
	{
        BuildComponent bc = mComp;
        if (bc != null && bc.mBuildingInfo.BuildingType == BuildType.Monster)
		{
            BuildingInfo bi = bc.mBuildingInfo;

			// Upgrading is allowed only below a 0.7 hunger rate. For example, 0.5 opens the
			// upgrade panel and 0.7 or more opens the refusal panel.
			if (bi.roleValue.HungerRate() < 0.7f)
			{
                monsterUpgradePanel.Show(ref mComp);
			}
			else
			{
				// The refusal panel gets the building-info copy, not the component.
				monsterCantUpgradePanel.ShowFromMapBuildComp(ref bi);
			}
		}
		else
		{
			// This branch runs when no monster component is selected, and it reads mBi without a
			// null check.
			BuildingInfo bi = mBi;

			if (bi.roleValue.HungerRate() < 0.7f)
			{
				monsterUpgradePanel.ShowFromMonsterPub(ref bi);
			}
			else
			{
				monsterCantUpgradePanel.ShowFromMonsterPub(ref bi);
			}
		}
	}

	/// <summary>
	/// 怪兽进化
	/// </summary>
	public void MonsterEvolution()
	{
        if (mComp != null)
		{
            // A map component takes precedence over the pub entry.
            monsterEvolutionPanel.ShowFromMap(ref mComp);
		}
		else
		{
			monsterEvolutionPanel.ShowFromMonsterPub(ref mBi);
		}
	}

	/// <summary>
	/// 怪兽召回
	/// </summary>
	public void MonsterRecall()
	{
		// Needs mComp to be set; there is no null check.
		mComp.MonsterRecall();
	}

	/// <summary>
	/// 孵化
	/// </summary>
	public void Hatch()
	{
        BuildComponent bc = mComp;
        LocalValue.mIns.HatchBuildComp = bc;   // the hatchery tapped, whose egg HatchController.LocalEgg keeps in step

		// The panel is opened with the component's childBuildIf.
		hatchController.Show(bc.childBuildIf);
	}
	/// <summary>
	/// 占卜
	/// </summary>
	public void DigMap()
	{
		// Opens the tile, then reports button id 1001 to the mission system.
		mMap.DigMap();
        MissionManager.mIns.Trigger(ConditionType.HitButton, "1001");
	}

	/// <summary>
	/// 道具商店
	/// </summary>
	public void PropStore()
	{
		PropController.mIns.Show();
	}

	/// <summary>
	/// 英雄升级
	/// </summary>
	public void HeroUpgrade()
	{
		// A hero that is in the array is blocked with dialog 10128.
		if (mRv.IsInArray)
		{
			DialogController.mIns.DialogControllerShow(10128);
		}
		else
		{
			// Hides the storage list before the hero info and upgrade panels are opened.
			HeroStorageListManage.mIns.HideForUpgradeEtc();

			HeroStorageListManage.mIns.heroInfo.Show(ref mRv);
			HeroUpgradeController.mIns.Show(mRv);
		}
	}

	/// <summary>
	/// 英雄进化
	/// </summary>
	public void HeroEvolution()
	{
		// This handler only shows dialog 10116, the same as HeroSkillUpgrade.
		DialogController.mIns.DialogControllerShow(10116);
	}

	/// <summary>
	/// 英雄技能升级
	/// </summary>
	public void HeroSkillUpgrade()
	{
		DialogController.mIns.DialogControllerShow(10116);
	}
	/// <summary>
	/// 炸地
	/// </summary>
	public void BombMap()
	{
		// Requires at least one of prop "1001". Without it the tile is left alone and dialog 10026
		// is shown.
		if (LocalValue.mIns.HasEnoughProp("1001", 1))
		{
			mMap.GemOpenSoil();
			// The menu closes only after a successful open.
			Hide();
		}
		else
		{
			DialogController.mIns.DialogControllerShow(10026);
		}
	}

	/// <summary>
	/// 怪兽补给站
	/// </summary>
	public void MonsterPub()
	{
		// The mission system is notified before the panel is shown.
		MissionManager.mIns.Trigger(ConditionType.HitButton, "1005"); // 点击Monster Supply按钮

		//显示monsterPub信息界面
		monsterPubManager.Show();
	}

	/// <summary>
	/// 操作怪兽
	/// </summary>
	public void OperationMonster()
	{
		// Mine and Defence open the resource work panel; every other type opens the smithy with
		// animation.
		if (mComp.mBuildingInfo.BuildingType == BuildType.Mine)
		{

			mineralWorkManage.Show(ref mComp);

		}
		else if (mComp.mBuildingInfo.BuildingType == BuildType.Defence)
		{
			mineralWorkManage.Show(ref mComp);
		}
		else
		{
			smithyManage.ShowWithAnimation(ref mComp);
		}

		// Reads mComp again after the panel opens, so it must still be set.
		MissionManager.mIns.Trigger(ConditionType.ClickProduceButton, mComp.mBuildingInfo.TutorialType.ToString());
	}


	/// <summary>
	/// 展示按钮
	/// </summary>
	/// <param name="map"></param>Map
	/// <param name="bc"></param>BuildComponent
	/// <param name="rv"></param>RoleValue
	/// <param name="bi"></param>BuildingInfo
	public void ShowRoundButton(ref Map map, ref BuildComponent bc, ref RoleValue rv, ref BuildingInfo bi)
	{
		mMap = map;
		mComp = bc;
		mRv = rv;
		mBi = bi;
		// Buttons must be spawned before SetPostion, because it lays out whatever is in
		// roundButtonList.
		SetButtons();
		SetPostion();
	}

	/// <summary>
	/// 重新展示菜单，修正选中的状态，
	/// </summary>
	public void RoundButtonReOpen()
	{
		// Rebuilds the ring for the current component alone; the tile, hero and pub selections are
		// cleared.
		Map map = null;
		BuildComponent bc = mComp;
		RoleValue rv = null;
		BuildingInfo bi = null;
		mIns.ShowRoundButton(ref map, ref bc, ref rv, ref bi);
	}

	/// <summary>
	/// 重新展示菜单
	/// </summary>
	public void RoundButtonReOpen(ref BuildComponent bc)
	{
		// Hides the whole panel first, then rebuilds the ring for the given component.
		Hide();
		Map map = null;
		BuildComponent selectedComp = bc;
		RoleValue rv = null;
		BuildingInfo bi = null;
		mIns.ShowRoundButton(ref map, ref selectedComp, ref rv, ref bi);
	}



	/// <summary>
	/// 隐藏按钮
	/// </summary>
	public void RoundButtonHide()
	{
		if (sector != null)
		{
			// Setting the field to null as well lets later checks see that the sector is gone.
			Destroy(sector);
			sector = null;
		}

		// Destroy is deferred to the end of the frame, but the lists are cleared at once, so new
		// spawns start from empty.
		roundButtonList.ForEach(p =>
			{
				Destroy(p);
			});

		roundButtonList.Clear();

		mapGridList.ForEach(p =>
			{
				Destroy(p);
			});

		mapGridList.Clear();
	}

	/// <summary>
	///设置按钮形状
	/// </summary>
	public void SetButtons()
	{
		// Clears the old ring first. A component is checked before a tile; with neither set, the
		// ring stays empty.
		RoundButtonHide();

		if (mComp != null)
		{
			ShowBuildCompButtons();
		}
		else if (mMap != null)
		{
			ShowMap();
		}
	}
	/// <summary>
	/// 显示地块按钮
	/// </summary>
	public void ShowMap()
	{
		// Temporary empty object used only as the template for AddChild; it is destroyed at the
		// end of this method.
		GameObject go = new GameObject();

		//新增一个锚点对象
		GameObject gridGo = NGUITools.AddChild(mMap.gameObject, go);

		//设置层级关系
		gridGo.gameObject.transform.localPosition = new Vector3(0, 0, -8100);
		gridGo.name = "roundGrid";

		//添加panel
		gridGo.AddComponent<UIPanel>().depth = 7;
		// InitButtons parents tile buttons under the first child of the last entry here. That
		// child is animationGo, because it is added before the label.
		mapGridList.Add(gridGo);

		animationGo = NGUITools.AddChild(gridGo, go);   // 动画对象
		animationGo.name = "Animation";

		// Sets the template label's text before cloning, so the clone carries the localised text.
		labelMode.text = MLocalization.instance.Get("ui_main_10005");
		GameObject lableGo = NGUITools.AddChild(gridGo, labelMode.gameObject);
		lableGo.gameObject.SetActive(true);
		lableGo.transform.localPosition = Vector3.up * 50;

		// A closed tile offers only digging; any other state offers speed-up and cancel.
		if (mMap.isOpen == GroundState.Close)
		{
			SetButtonStyle(CompPopupItem.DigMap);
		}
		else
		{
			SetButtonStyle(CompPopupItem.SpeedUp);
			SetButtonStyle(CompPopupItem.Cancel);
		}

		//获取动画
		Animation animation = animationGo.AddComponent<Animation>();
		// The clip is added under the name "pubPanel" and played by name, so that name must match.
		animation.playAutomatically = false;
		animation.AddClip(clip, "pubPanel");
		animationGo.GetComponent<Animation>().Play("pubPanel");
		//摧毁go
		Destroy(go);


	}

	/// <summary>
	/// 按钮信息配置
	/// </summary>
	public void ShowBuildCompButtons()
	{
		// Each branch adds Information first, except Reserve, which gets only Bomb. Order on
		// screen comes from sortPriority, not from call order.
		if (mComp.mBuildingInfo.BuildingType == BuildType.Defence) // 如果是防御塔
		{ 
			SetButtonStyle(CompPopupItem.Information);
			SetButtonStyle(CompPopupItem.Summon);
            SetButtonStyle(CompPopupItem.OperationMonster);
            // An idle defence offers Upgrade; a defence that is upgrading offers SpeedUp and
            // Cancel in its place.
            if (mComp.IsUpgrading==false)
			{

				SetButtonStyle(CompPopupItem.Upgrade);
				
			}
			else  // 如果正在升级
			{
				SetButtonStyle(CompPopupItem.SpeedUp);
				SetButtonStyle(CompPopupItem.Cancel);

			}
		}
		else if (mComp.mBuildingInfo.BuildingType == BuildType.EnemeyDefence ||
					mComp.mBuildingInfo.BuildingType == BuildType.Mine) // 如果是敌防 
		{

				// Enemy defence and mines share the upgrade/speed-up logic but have no Summon.
				SetButtonStyle(CompPopupItem.Information);
				if (mComp.IsUpgrading == false)
				{

					SetButtonStyle(CompPopupItem.Upgrade);

				}
				else  // 如果正在升级
				{
					SetButtonStyle(CompPopupItem.SpeedUp);
					SetButtonStyle(CompPopupItem.Cancel);

				}

		}
		else if (mComp.mBuildingInfo.BuildingType == BuildType.Trap) // 如果是陷阱
		{
            SetButtonStyle(CompPopupItem.Information);

            SetButtonStyle(CompPopupItem.Destruction);	
        }
		else if (mComp.mBuildingInfo.BuildingType == BuildType.Monster) // 如果是怪兽
		{
			SetButtonStyle(CompPopupItem.Information);
			SetButtonStyle(CompPopupItem.MonsterUpgrade);

	
			// Evolution appears only when MonsterEvolutionLevel returns true.
			if (mComp.mBuildingInfo.MonsterEvolutionLevel())
			{
                SetButtonStyle(CompPopupItem.MonsterEvolution);
				
			}

		}

		else if (mComp.mBuildingInfo.BuildingType == BuildType.Plunder) // 如果是抢夺建筑
		{
			SetButtonStyle(CompPopupItem.Information);
			SetButtonStyle(CompPopupItem.PropStore);
		}
		else if (mComp.mBuildingInfo.BuildingType == BuildType.Monster_Warehouse) // 如果是怪物仓库
		{
			SetButtonStyle(CompPopupItem.Information);
			SetButtonStyle(CompPopupItem.Hatch);
		}
		else if (mComp.mBuildingInfo.BuildingType == BuildType.Reserve)//驻扎中心
		{
			SetButtonStyle(CompPopupItem.Bomb);
		}
		else if(mComp.mBuildingInfo.BuildingType == BuildType.MosterPool)
		{
			SetButtonStyle(CompPopupItem.Information);
			SetButtonStyle(CompPopupItem.MonsterPub);
		}
		else
		{
			SetButtonStyle(CompPopupItem.Information);
		}

		// Any building for which IsOperateBuild is true gets the operate button as well, whatever
		// its type.
		if (mComp.IsOperateBuild()) // 如果是生产类的建筑物 
		{
			SetButtonStyle(CompPopupItem.OperationMonster);
		}
        // Needs the component's roundGrid to carry an Animation with a "pubPanel" clip.
        mComp.roundGrid.GetComponent<Animation>().Play("pubPanel");
	}

	/// <summary>
	/// 初始化按钮的信息
	/// </summary>
	/// <param name="sortPriority">菜单按钮的排序，越小越靠前</param>
	/// <param name="sprite">精灵名称</param>
	/// <param name="name">按钮上文字Multi的ID</param>
	/// <param name="roundButtonCallBack">按钮回调函数</param>
	public GameObject InitButtons(float sortPriority, string sprite, string name, EventDelegate.Callback roundButtonCallBack, string cost = null)
	{
		GameObject go = null;

		if (mComp != null)
		{
			// A component's buttons hang under its roundGrid; tile buttons hang under animationGo
			// from ShowMap, so ShowMap must run first.
			go = NGUITools.AddChild(mComp.roundGrid, mode.gameObject);
		}
		else
		{
			go = NGUITools.AddChild(mapGridList[mapGridList.Count - 1].transform.GetChild(0).gameObject, mode.gameObject);
		}

		// Placed on the tutorial layer, so the guide system can work with it.
		go.layer = MissionManager.mIns.tutorialLayer;

		CompInfoButton bg = go.GetComponent<CompInfoButton>();
		// Added before layout; SetPostion sorts and places all buttons in this list.
		roundButtonList.Add(go);
		bg.buttonSprite.spriteName = sprite;
		bg.buttonName.text = MLocalization.instance.Get(name);
		bg.sortPriority = sortPriority;
		// A null cost hides both cost widgets; any string, even empty, shows them.
		if (cost == null)
		{
			bg.cost.gameObject.SetActive(false);
			bg.costType.gameObject.SetActive(false);
		}
		else
		{
			bg.cost.gameObject.SetActive(true);
			bg.costType.gameObject.SetActive(true);
			bg.cost.text = cost;
		}
		// Each clone gets its own handler, and the handler goes away when RoundButtonHide destroys
		// the clone.
		EventDelegate.Add(bg.button.onClick, roundButtonCallBack);

		return go;
	}

	/// <summary>
	/// 配置按钮样式
	/// </summary>
	/// <param name="cpi">按钮对应enum类型</param>
	public void SetButtonStyle(CompPopupItem cpi)
	{
		GameObject go = null;

		switch (cpi)
		{
		// The first argument is the sort priority, and lower values come first in the fan.
		// Information (1) therefore leads and Cancel/Destruction (10) close it.
		case CompPopupItem.Information:
			InitButtons(1, "button_info", "ui_menu_10001", ShowInfo);
			break;
		case CompPopupItem.Upgrade:
			go = InitButtons(3, "button_partupgrade", "ui_menu_10002", ShowUpgrade);
			//引导
			MissionManager.mIns.GuideSet(go, "1027", (Guide val) =>
				{

				});
			break;
		case CompPopupItem.Summon:
			go = InitButtons(5, "button_summon", "ui_menu_10003", Summon);
			//引导 这个地方是按钮的绑定
			MissionManager.mIns.GuideSet(go, "1009", (Guide val) =>
				{

				});

			break;
		case CompPopupItem.SpeedUp:
			if (mComp != null)
			{
				// The label shows the diamond price of the remaining upgrade time. A tile uses its
				// cold-down time instead.
				go = InitButtons(9, "button_cdreduce", "ui_menu_10005", SpeedUp, LocalValue.mIns.DiamonCost(mComp.mBuildingInfo.UpgradeCountDown()).ToString());
			}
			else
			{
				go = InitButtons(9, "button_cdreduce", "ui_menu_10005", SpeedUp, LocalValue.mIns.DiamonCost(mMap.GetfarmingColdDownTime()).ToString());
			}
			//引导
			MissionManager.mIns.GuideSet(go, "1005", (Guide val) =>
				{

				});

			break;
		case CompPopupItem.Cancel:
			InitButtons(10, "button_cancel", "ui_menu_10004", CancelUpgrade);
			break;
		case CompPopupItem.Destruction:
			InitButtons(10, "button_destroy", "ui_menu_10006", Destruction);
			break;
		case CompPopupItem.MonsterUpgrade:
			InitButtons(3, "button_monsterupgrade", "ui_menu_10007", MonsterUpgrade);
			break;
		case CompPopupItem.MonsterEvolution:
			InitButtons(4, "button_evolution", "ui_menu_10008", MonsterEvolution);
			break;
		case CompPopupItem.Hatch:
			InitButtons(4, "button_evolution", "ui_menu_10011", Hatch);
			break;
		case CompPopupItem.DigMap:
			go = InitButtons(2, "button_dig0", "ui_menu_10012", DigMap);
			//引导
			MissionManager.mIns.GuideSet(go, "1003", (Guide val) =>
				{

				});
			break;
		case CompPopupItem.PropStore:
			InitButtons(7, "button_props", "ui_menu_10013", PropStore);
			break;
		case CompPopupItem.HeroUpgrade:
			InitButtons(3, "button_heroeupgrade", "ui_menu_10005", HeroUpgrade);
			break;
		case CompPopupItem.HeroEvo:
			InitButtons(4, "button_improvement", "ui_menu_10006", HeroEvolution);
			break;
		case CompPopupItem.HeroSkill:
			InitButtons(3, "button_skillupgrade", "ui_cityinfo_10008", HeroSkillUpgrade);
			break;

		case CompPopupItem.Bomb:
			InitButtons(2.5f, "button_bomb", "ui_menu_10021", BombMap);
			break;

		case CompPopupItem.MonsterPub:
			go = InitButtons(3, "button_management", "ui_menu_10014", MonsterPub);
			MissionManager.mIns.GuideSet(go, "1020", val =>
				{

				});
			break;
		case CompPopupItem.OperationMonster:
			// The icon and label depend on the building type. Only the mine version is linked to a
			// guide step (1014).
			if (mComp.mBuildingInfo.BuildingType == BuildType.Mine)
			{
				go = InitButtons(8, "button_craft", "ui_menu_10015", OperationMonster);
				//引导
				MissionManager.mIns.GuideSet(go, "1014", val =>
					{

					});
			}
			else if (mComp.mBuildingInfo.BuildingType == BuildType.Defence)
			{
				InitButtons(8, "button_defence", "ui_menu_10019", OperationMonster);
			}
			else if (mComp.mBuildingInfo.BuildingType == BuildType.Training)
			{
				InitButtons(8, "button_training", "ui_menu_10016", OperationMonster);
			}
			else if (mComp.mBuildingInfo.BuildingType == BuildType.Altar)
			{
				InitButtons(8, "button_reward", "ui_menu_10020", OperationMonster);
			}
			else if (mComp.mBuildingInfo.BuildingType == BuildType.MosterPool)
			{
				InitButtons(8, "button_management", "ui_menu_10015", OperationMonster);
			}
			else
			{
				InitButtons(8, "button_craft", "ui_menu_10018", OperationMonster);
			}
			break;
		}
	}

	/// <summary>
	/// 按钮位置设置
	/// </summary>
	public void SetPostion()
	{
		int count = roundButtonList.Count;

		//按照按钮的信息优先级进行升序排序
		roundButtonList.Sort((x,y) => x.GetComponent<CompInfoButton>().sortPriority -y.GetComponent<CompInfoButton>().sortPriority >= 0 ? 1 : -1);

		//获取建筑是否在区域中间
		int mapX = -1;

		if (mComp != null)
		{
			// Column used to choose the fan direction: 1 and 20 get a one-sided fan, any other
			// value a centred one.
			mapX = mComp.topLeftMapX;
		}
		else if (mMap != null)
		{
			mapX = mMap.column;
		}


		//计算菜单的弧度
		float offsetAngle = 0;

		//获取建筑对象
		if (mComp != null)
		{
			// The footprint string picks the radius and spacing: "1|1" uses 3 tile heights, "2|2"
			// uses 4, and anything else uses 5, each minus 40. Bigger footprints get wider rings
			// with tighter angles.
			if (mComp.mBuildingInfo.Place == "1|1")
			{
				lAxle = MapController.mIns.height * 3 - 40;
				sAxle = MapController.mIns.height * 3 - 40;
				angle = 48;
				offsetAngle = 20;
			}
			else if (mComp.mBuildingInfo.Place == "2|2")
			{
				lAxle = MapController.mIns.height * 4 - 40;
				sAxle = MapController.mIns.height * 4 - 40;
				angle = 33;
				offsetAngle = 10;
			}
			else
			{
				lAxle = MapController.mIns.height * 5 - 40;
				sAxle = MapController.mIns.height * 5 - 40;
				angle = 25;
				offsetAngle = 5;
			}
		}
		else
		{
			// A bare tile uses the same values as a 1x1 building.
			lAxle = MapController.mIns.height * 3 - 40;
			sAxle = MapController.mIns.height * 3 - 40;
			angle = 48;
			offsetAngle = 20;
		}


		offAngle = angle * Pi / 180;

		if (mapX == 1)
		{
			// Starts straight down and steps counter-clockwise. With 48 degrees, the buttons sit
			// at 270, 318, 366 and so on.
			startAngle = 1.5f * Pi;

			for (int i = 0; i < count; i++)
			{
				roundButtonList[i].transform.localPosition = new Vector3(Mathf.Cos(startAngle + i * offAngle) * lAxle, Mathf.Sin(startAngle + i * offAngle) * sAxle, 0);
				roundButtonList[i].SetActive(true);
			}

		}
		else if (mapX == 20)
		{
			startAngle = 1.5f * Pi;

			for (int i = 0; i < count; i++)
			{
				// Cosine uses minus while sine uses plus, which mirrors the column-1 fan across
				// the vertical axis, so the buttons open to the other side.
				roundButtonList[i].transform.localPosition = new Vector3(Mathf.Cos(startAngle - i * offAngle) * lAxle, Mathf.Sin(startAngle + i * offAngle) * sAxle, 0);
				roundButtonList[i].SetActive(true);
			}
		}
		else
		{
			if (count == 1)
			{
				// A single button sits straight below at (0, -sAxle).
				startAngle = 1.5f * Pi;

				for (int i = 0; i < count; i++)
				{
					roundButtonList[i].transform.localPosition = new Vector3(Mathf.Cos(startAngle - i * offAngle) * lAxle, Mathf.Sin(startAngle + i * offAngle) * sAxle, 0);
					roundButtonList[i].SetActive(true);
				}
			}
			else
			{
				if (MMtool.IsOddNumber(count))
				{
					// Centres an odd count on 270 degrees; (count - 1) / 2 is integer division.
					// For 3 buttons at 48 degrees the angles are 222, 270 and 318.
					startAngle = 1.5f * Pi - ((count - 1) / 2) * offAngle;
				}
				else
				{
					// Centres an even count between two slots. For 4 buttons the start is 1.5
					// steps back: 198, 246, 294 and 342 at 48 degrees.
					startAngle = 1.5f * Pi - ((count / 2) - 0.5f) * offAngle;
				}

				for (int i = 0; i < count; i++)
				{
					roundButtonList[i].transform.localPosition = new Vector3(Mathf.Cos(startAngle + i * offAngle) * lAxle, Mathf.Sin(startAngle + i * offAngle) * sAxle, 0);
					roundButtonList[i].SetActive(true);
				}
			}
		}

		if (mComp != null)
		{
			// The sector goes under the same parent as the buttons, so it moves with them.
			sector = NGUITools.AddChild(mComp.roundGrid, Resources.Load("Compnent/Sector") as GameObject);
		}
		else
		{
			sector = NGUITools.AddChild(animationGo, Resources.Load("Compnent/Sector") as GameObject);
		}

		UISprite uiSprite = sector.GetComponent<UISprite>();
		// Depth 49 keeps the sector at a fixed depth against the buttons.
		uiSprite.depth = 49;
		float offsetFill = offsetAngle * 2 / 360;
		// The radial fill covers the span of the arc plus a margin. For 3 buttons at 48 degrees
		// with offset 20: 96/360 + 0.065 + 40/360 ≈ 0.443.
		uiSprite.fillAmount = (count - 1) * angle / 360 + 0.065f + offsetFill; //0.065 校正补偿

		if (mapX == 20)
		{
			// For column 20 the fill is turned back by the whole span, so it covers the mirrored
			// fan.
			sector.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, startAngle / Pi * 180 - 90 - 11.7f - (count - 1) * angle - offsetAngle));
		}
		else
		{
			// For 3 buttons at 48 degrees and offset 20, the start of 222 degrees gives 222 - 90 -
			// 11.7 - 20 = 100.3 degrees.
			sector.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, startAngle / Pi * 180 - 90 - 11.7f - offsetAngle));
		}

		if (mComp != null)
		{
			if (mComp.mBuildingInfo.Place == "1|1")
			{
				// The sprite is the diameter of the button ring plus 100. Each footprint branch
				// uses the same tile multiple as the radius above.
				uiSprite.width = MapController.mIns.height * 3 * 2 + 100;
				uiSprite.height = MapController.mIns.height * 3 * 2 + 100;
				// Marks the sprite so NGUI rebuilds it with the new size.
				uiSprite.SetDirty();
			}
			else if (mComp.mBuildingInfo.Place == "2|2")
			{
				uiSprite.width = MapController.mIns.height * 4 * 2 + 100;
				uiSprite.height = MapController.mIns.height * 4 * 2 + 100;
				uiSprite.SetDirty();
			}
			else
			{
				uiSprite.width = MapController.mIns.height * 5 * 2 + 100;
				uiSprite.height = MapController.mIns.height * 5 * 2 + 100;
				uiSprite.SetDirty();
			}
		}
		else
		{
			uiSprite.width = MapController.mIns.height * 3 * 2 + 100;
			uiSprite.height = MapController.mIns.height * 3 * 2 + 100;
			uiSprite.SetDirty();
		}
	}

}
