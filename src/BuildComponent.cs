/*
 * Ties one building on the grid map to its NGUI widgets, the map cells it occupies and the server
 * calls that change it. A building enters through BeginBuilt (an existing one, placed at a given
 * cell) or Built (a new one, which starts out following the pointer). Both assign mBuildingInfo,
 * whose setter runs OnBuildingInfoChange; InitLayout then sizes the footprint and InitEvent wires
 * clicks, drags and the shared CoverSceneMange delegates. The touch state moves between Moving,
 * Attach and Used: Update tracks the map cell under the pointer while moving, CanDrop tests the
 * footprint, and AffirmCanDrop or ClearMaps write or clear each covered cell's buildingInfo.
 * Build, move, harvest, upgrade, cancel, delete, box and production requests go through
 * WebServer.LoadDBCode, and their callbacks update the shared LocalValue state. The static
 * BuildComponentList holds every enabled instance, so an upgrade of a type-4 building can reach
 * all the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Pathfinding.Serialization.JsonFx;
using PathologicalGames;

/// <summary>
/// Sits on a building GameObject. Most members read mBuildingInfo, WidthNum and HightNum, so they
/// expect BeginBuilt or Built to have run InitLayout first.
/// </summary>
public class BuildComponent : MonoBehaviour
{
    /// <summary>
    /// Filled from HudManage by InitWorldOB.
    /// </summary>
    public GameObject cangku;
    /// <summary>
    /// ClickSetAttachState turns a screen point into a world point with this camera before
    /// raycasting for map cells.
    /// </summary>
    public Camera mapCam;
    /// <summary>
    /// Shown while the child building's BuildingRequire is -1. InitEvent routes its click to Click,
    /// which sends the openBox request for the child.
    /// </summary>
    public GameObject HatchFull;
    public GameObject roundGrid;

    /// <summary>
    /// Backing field for childBuildIf. Only type-10 buildings fill it, in InitLayout, with the
    /// first type-11 building in LocalValue.
    /// </summary>
    private BuildingInfo _childBuildIf;
    /// <summary>
    /// Played every 4 seconds by PlayDandanShake once a child building is set.
    /// </summary>
    public Animation dandanAnimation;
    public UISprite childBuildIcon;
    //拆建或升级的倒计时
    public ComponentBuildTimer componentBuildTimer;
    /// <summary>
    /// Countdown widget for upgrades. It calls UpgradeEnd when it reaches zero.
    /// </summary>
    public ComponentUpgrade componentUpgrade;
    //建造完后特效
    public GameObject BuiltVFX;
    //碰撞区域 用于检测点击 拖拽
    public BoxCollider collider;
    //建筑Icon
    public UISprite Icon;
    //升级Icon
    public UISprite evolution;
    //特效挂载
    public GameObject Vfx;
    //建筑特效Gameobject
    private GameObject vfxGo;
    //孵化器建筑特效Gameobject
    private GameObject hatchVfxGo;
    //建筑名称
    public UILabel name;
    //建筑等级
    public UILabel lv;
    //建造时显示的灰框 显示对齐的地方 一般是3X2或2X3
    public UISprite BackGround;
    //攻击范围
    public UISprite AttackBackGround;
    //建筑信息 这个是组件和建筑对应的窗口数据，有某建筑ID只证明建筑被实例了
    private BuildingInfo _mBuildingInfo;
    //对应的唯一ID
    public int soleID;
    //放置的地图对象
    public Map mapContainer;
    /// <summary>
    /// Current interaction state. Write it through SetTouchState or BegainSetTouchState so that
    /// purchased buildings refresh their widgets and onTouchStateChange listeners are told.
    /// </summary>
    public TouchState mTouchState;
    public delegate void OnTouchStateChange(TouchState ts);
    /// <summary>
    /// Raised after every touch-state change with the new state.
    /// </summary>
    public event OnTouchStateChange onTouchStateChange;
    public delegate void OnModelChange(Monster monster);
    /// <summary>
    /// Raised by MonsterEvolution with the Monster component of the newly loaded model, which may
    /// be null.
    /// </summary>
    public event OnModelChange onModelChange;
    /// <summary>
    /// Run by OperatingClick only after the server reports that the production finished
    /// successfully.
    /// </summary>
    public delegate void OperatingClickCall();
    /// <summary>
    /// PlayVfx and SlectPlayVfx call it with their sprite once the effect's lifetime has passed.
    /// </summary>
    public delegate void VfxCall(UISprite sprite);
    //建筑的占地范围
    protected int WidthNum;
    /// <summary>
    /// WidthNum and HightNum are the footprint in cells. They come from the characters at index 0
    /// and 2 of Place, so "2|3" gives a width of 2 and a height of 3, and only single digits are
    /// read.
    /// </summary>
    protected int HightNum;
    /// <summary>
    /// Visible only while moving a building that has not been paid for yet.
    /// </summary>
    public GameObject Button;
    public GameObject Arrow;
    /// <summary>
    /// Extra distance by which the direction arrows sit outside the grey footprint frame.
    /// </summary>
    public float offSet;
    /// <summary>
    /// 提供移动时判定是否能放下
    /// </summary>
    private bool canDrop;
    /// <summary>
    /// NotPaid until the server confirms a build or the building was loaded as existing. CancelMove
    /// destroys a NotPaid building but returns a Purchased one to its recorded cell.
    /// </summary>
    private PaidState mPaidState;
    // 建造建筑时地图对应的坐标
    public int topLeftMapX;
    /// <summary>
    /// topLeftMapX and topLeftMapY are the cell indices of the footprint's top-left corner. CanDrop
    /// writes them as a side effect, even on calls that fail later, and AffirmCanDrop and ClearMaps
    /// iterate from them.
    /// </summary>
    public int topLeftMapY;
    // 确定按钮
    private UISprite OkButtonSprite;
    //记录原先的位置
    [HideInInspector]
    public Map recordMapContainer;
    //获取金币动画
    public Animation animation;
    /// <summary>
    /// Moved to the bottom edge of the icon for type-5 buildings in InitLayout.
    /// </summary>
    public GameObject animationPrefab;
    public Animation Monsteranimation;
    //表示一个建筑正在被移动或者>建造中
    [HideInInspector]
    public bool isBuilding;
    ////挂Tranform
    public GameObject prefabRoot;
    //建筑正在升级
    private bool isUpgrading;
    /// <summary>
    //记录模型Tranform 开始为空 有模型了之后会赋值一次
    /// </summary>
    private GameObject HeadTransform;
    //防止连续点击
    private bool buildNeting;
    /// <summary>
    /// Set on the first click of a type-5 box so a second click cannot send another openBox
    /// request. It is not reset when the server returns an error.
    /// </summary>
    private bool boxOpen;
    /// <summary>
    /// Index 0 is the cancel button (NotAffirmBuild) and index 1 the confirm button (AffirmBuild),
    /// as wired in InitEvent.
    /// </summary>
    public GameObject[] affirm = new GameObject[2];
    /// <summary>
    /// Vertical gap between the top edge of the footprint frame and the two affirm buttons.
    /// </summary>
    public float affirmOffSet = 40f;
    /// <summary>
    /// Colliders of the two affirm buttons. setAffirmColliderEable refills them lazily if they are
    /// still null.
    /// </summary>
    private Collider[] affirmCollider = new Collider[2];
    /// <summary>
    /// One floating icon above the building. It is reused for stored resources, finished production
    /// and the new-monster marker, so whichever method creates it first decides its prefab.
    /// </summary>
    private GameObject spriteResType;
    /// <summary>
    /// Set only for type-2 buildings in the Home state. It selects which resource a harvest pays
    /// out and which Rob field the resCount setter writes.
    /// </summary>
    private ResType resType = ResType.None;
    /// <summary>
    /// Upper limit for stored resources, set by OnBuildingInfoChange. It stays 0 for other
    /// buildings, so the resCount setter clamps any positive value to 0 for them.
    /// </summary>
    private int resMaxCount;
    private Role roleInfo;
    public GameObject monsterModel;
    /// <summary>
    /// Local offset of the monster model under prefabRoot. InitLayout and MonsterEvolution both
    /// apply it.
    /// </summary>
    public Vector3 monsterModelOffset = new Vector3(-0.008058342f, -8.5f, 27.4f);
    private Transform farmer;
    /// <summary>
    /// Bobbing arrows around the footprint: 0 above, 1 below, 2 left and 3 right. InitLayout sets
    /// their tween ranges and Intro uses arrow[0].to to place the name label.
    /// </summary>
    public TweenPosition[] arrow = new TweenPosition[4];
    /// <summary>
    /// Registry kept by OnEnable and OnDisable. UpgradeEnd searches it to auto-upgrade the other
    /// buildings.
    /// </summary>
    public static List<BuildComponent> BuildComponentList = new List<BuildComponent>();
    /// <summary>
    /// Progress bar for running production. PopWorkingBar creates it on first use as a child of
    /// this object.
    /// </summary>
    public ProduceTimer produceTimer;

    /// <summary>
    /// Assigning a building shows its icon, toggles HatchFull on BuildingRequire == -1 and starts
    /// the repeating egg shake. Assigning null hides both. Either way HatchVfx rebuilds the egg
    /// effect from the icon sprite just set.
    /// </summary>
    public  BuildingInfo childBuildIf
    {
        get
        {
            return _childBuildIf;
        }
        set
        {
            _childBuildIf = value;
            if (_childBuildIf != null)
            {

                childBuildIcon.gameObject.SetActive(true);
                childBuildIcon.spriteName = value.Icon;
                childBuildIcon.MakePixelPerfect();
                if (_childBuildIf.BuildingRequire == -1)
                {
                    HatchFull.SetActive(true);
                }
                else
                {
                    HatchFull.SetActive(false);
                }

                // The shake is scheduled only while the egg animation is not already playing.
                if (!dandanAnimation.isPlaying)
                {
                    InvokeRepeating("PlayDandanShake", 0, 4f);
                }
            }
            else
            {
                childBuildIcon.gameObject.SetActive(false);
                HatchFull.SetActive(false);
            }

            HatchVfx();
        }
    }
    /// <summary>
    /// The setter keeps soleID and the info's buildID in step. A nonzero buildID becomes soleID. A
    /// zero buildID receives the current soleID, which is also appended to the object's name.
    /// Assigning null only clears the field.
    /// </summary>
    public BuildingInfo mBuildingInfo
    {
        get { return _mBuildingInfo; }
        set
        {
            if (value != null)
            {
                if (value.buildID != 0)
                {
                    soleID = value.buildID;
                }

                _mBuildingInfo = value;

                if (_mBuildingInfo != null)
                {
                    if (_mBuildingInfo.buildID == 0)
                    {
                        gameObject.name = gameObject.name + soleID;
                        _mBuildingInfo.buildID = soleID;
                    }
                }

                // Runs collider, guide and resource setup on every non-null assignment, including
                // UpdateBuilding and the upgrade paths.
                OnBuildingInfoChange(_mBuildingInfo);
                // Type-4 buildings, or BuildingID 2001, become the shared heartBuilding.
                // AffirmBuild reads its BuildingLevel and AutoUpdateBuilding matches levels
                // against it.
                if (_mBuildingInfo.BuildingType == 4 || _mBuildingInfo.BuildingID == 2001)
                {
                    LocalValue.mIns.heartBuilding = _mBuildingInfo;
                }
            }
            else
            {
                _mBuildingInfo = null;
            }
        }
    }

    public PaidState paidState { get { return mPaidState; } set { mPaidState = value; } }
    public bool IsUpgrading { get { return isUpgrading; } set { isUpgrading = value; } }

    /// <summary>
    /// The getter reads the stored count. The setter also manages the floating resource icon, so
    /// assigning 0 hides it.
    /// </summary>
    public int resCount
    {
        get
        {
            return mBuildingInfo.ResourceCount;
        }
        set
        {

            // Clamps to resMaxCount, but the Rob field below receives the unclamped value. For
            // example, with a maximum of 1200, assigning 1500 stores 1200 while GoldRob becomes
            // 1500.
            if (value > resMaxCount)
            {
                mBuildingInfo.ResourceCount = resMaxCount;
            }
            else
            {
                mBuildingInfo.ResourceCount = value;
            }

            if (resType == ResType.Gold)
            {
                mBuildingInfo.GoldRob = value;//只显示用 实际工资计算方式
            }
            else if (resType == ResType.Iron)
            {
                mBuildingInfo.MineRob = value;
            }
            else if (resType == ResType.Spring)
            {
                mBuildingInfo.SpringRob = value;
            }

            // The icon appears only in the Home state and outside the guide. In any other state a
            // positive count is stored without any icon.
            if (mBuildingInfo.ResourceCount > 0 && LocalValue.mIns.gameState == GameState.Home && LocalValue.mIns.guideState != GuideState.Guide)
            {
                if (spriteResType == null)
                {
                    // The icon is created once from the SpriteResType prefab. Its click goes to
                    // Click, which harvests, and its sprite is chosen by resType.
                    spriteResType = Instantiate(Resources.Load("Compnent/SpriteResType")) as GameObject;
                    UIEventListener.Get(spriteResType).onClick += Click;
                    UISprite sprite = spriteResType.GetComponent<UISprite>();
                    spriteResType.transform.parent = this.transform;
                    spriteResType.transform.localPosition = this.gameObject.transform.localPosition + new UnityEngine.Vector3(0, 85, GameController.mIns.forefront);
                    spriteResType.transform.localEulerAngles = UnityEngine.Vector3.zero;
                    spriteResType.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                    switch (resType)
                    {
                        case ResType.Gold:
                            sprite.spriteName = "icon_boxgold";
                            sprite.MakePixelPerfect();
                            break;
                        case ResType.Iron:
                            sprite.spriteName = "icon_boxiron";
                            sprite.MakePixelPerfect();
                            break;
                        case ResType.Spring:
                            sprite.spriteName = "icon_boxmagic";
                            sprite.MakePixelPerfect();
                            break;
                    }
                }
                else if (LocalValue.mIns.gameState == GameState.Home)
                {
                    spriteResType.SetActive(true);
                }
            }
            else if (mBuildingInfo.ResourceCount == 0 && spriteResType)
            {
                spriteResType.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills roleValue.role lazily with a copy of the role table entry whose RoleID equals
    /// MonsterID. A MonsterID of -1 skips the lookup, and a missing roleValue yields null.
    /// </summary>
    public Role RoleInfo
    {
        get
        {
            if (mBuildingInfo.roleValue != null)
            {
                if (mBuildingInfo.roleValue.role == null && mBuildingInfo.MonsterID != -1)
                {
                    mBuildingInfo.roleValue.role = LocalData.mIns.role.Find(p => p.RoleID == mBuildingInfo.MonsterID).getCopy();
                }
                return mBuildingInfo.roleValue.role;
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps BuildComponentList limited to active components without duplicates.
    /// </summary>
    public void OnEnable()
    {
        if (!BuildComponentList.Contains(this))
        {
            BuildComponentList.Add(this);
        }
    }

    public void OnDisable()
    {
        if (BuildComponentList.Contains(this))
        {
            BuildComponentList.Remove(this);
        }
    }

    /// <summary>
    /// 开始建造,
    /// </summary>
    /// <param name="buildingInfo"></param>
    public void BeginBuilt(ref BuildingInfo buildingInfo, Map map, int placeX, int placeY)
    {
        if (buildingInfo != null)
        {
            InitWorldOB();
            mBuildingInfo = buildingInfo;
            map.SetBuildComponent(this);
            gameObject.SetActive(true);
            InitLayout();
            InitEvent();
            gameObject.name = map.name + "/" + MLocalization.instance.Get(buildingInfo.BuildingName);
            mapContainer = TransformFromTopLeftMap(map);
            recordMapContainer = mapContainer;
            topLeftMapY = map.row;
            topLeftMapX = map.column;

            // Without a centre cell the method stops before occupying cells or setting up combat.
            if (mapContainer == null)
            {
                return;
            }

            AffirmCanDrop(mapContainer);
            // Shifts the building from the top-left cell by half of the footprint's extra cells.
            // With placeX 3 it moves one cell width right; with placeY 2 it moves half a cell
            // height down.
            transform.localPosition = new Vector3(map.transform.localPosition.x + MapController.mIns.widthy * (placeX - 1) / 2, map.transform.localPosition.y - MapController.mIns.height * (placeY - 1) / 2, 0);
            // Must be Purchased before BeginGameSetAttachgState so that BegainSetTouchState
            // refreshes the widgets.
            paidState = PaidState.Purchased;
            BeginGameSetAttachgState();
            InitVfx();


            // Type 6 always gets a MonsterController. Other types with a role get a
            // TowerController only outside the Home state, and are added to the battle list only
            // when their type is in the config's BuildingFight list.
            if (RoleInfo != null)
            {
                if (mBuildingInfo.BuildingType == 6) //这里是将  怪物  战斗单位  建筑物让其继续攻击
                {
                    MonsterController mc = gameObject.AddComponent<MonsterController>();
                    mc.Initial(mBuildingInfo.roleValue, RoleInfo, 0, "Monster");
                    mc.battleInfo.buildComponent = this;
                }
                else if(LocalValue.mIns.gameState != GameState.Home)
                {
                    TowerController tc = gameObject.AddComponent<TowerController>();
                    tc.Initial(mBuildingInfo.roleValue, RoleInfo, 0, "Tower");
                    tc.battleInfo.buildComponent = this;
                    if (LocalData.mIns.config.BuildingFight.Contains(buildingInfo.BuildingType))
                    {
                        BattleController.mIns.AddMineToList(tc.battleInfo);//------------这是将战斗塔添加到.battleController的list中
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// 建造完成
    /// </summary>
    /// <param name="buildingInfo"></param>
    public void Built(BuildingInfo buildingInfo)
    {
        if (buildingInfo != null)
        {
            InitWorldOB();
            mBuildingInfo = buildingInfo.getCopy();
            if (mBuildingInfo.BuildingType != 6)
            {
                AttackBackGround.gameObject.SetActive(false);
            }
            else
            {
                AttackBackGround.gameObject.SetActive(true);
            }
            InitLayout();
            InitEvent();
            Intro(false);
            mapContainer = null;
            recordMapContainer = null;
            SetMovingState();
            InitVfx();
            // Adding the entry here means AffirmBuild's trap and per-type counts already include
            // this pending building.
            LocalValue.mIns.buildingInfo.Add(mBuildingInfo); // 放在建造队列中

            // A fresh RoleValue that carries only the level is used, with -1 as the index instead
            // of the 0 used in BeginBuilt.
            if (RoleInfo != null && mBuildingInfo.BuildingType == 6)
            {
                MonsterController mc = gameObject.AddComponent<MonsterController>();
                RoleValue rv = new RoleValue();
                rv.Level = mBuildingInfo.Level;
                mc.Initial(rv, RoleInfo, -1, "Monster");
                mc.battleInfo.buildComponent = this;
            }
        }
    }

    public void InitWorldOB()
    {
        cangku = HudManage.mIns.cangKu;
        mapCam = HudManage.mIns.mapCam;
    }
    //特效和其他效果
    public void InitVfx()
    {
        if (mBuildingInfo.BuildingType == 1)
        {
            //未放置-矿点
            if (mBuildingInfo.ResType == 1)
            {
                StartCoroutine(PlayVfxUnfinde(Vfx.transform, PathString.Component_GoldUnfind, UnityEngine.Vector3.zero));
            }
            //未放置-黑铁矿
            else if (mBuildingInfo.ResType == 2)
            {
                StartCoroutine(PlayVfxUnfinde(Vfx.transform, PathString.Component_OreUnfind, UnityEngine.Vector3.zero));
            }
            //未放置-魔力花
            else if (mBuildingInfo.ResType == 3)
            {
                StartCoroutine(PlayVfxUnfinde(Vfx.transform, PathString.Component_MagicmineUnfind, UnityEngine.Vector3.zero));
            }
        }
        //采集建筑物
        else if (mBuildingInfo.BuildingType == 2)
        {
            //工作中-矿点
            if (mBuildingInfo.ResType == 1)
            {
                // PlayVfx with a parent transform does not store its effect in vfxGo, so this
                // Destroy removes the unplaced effect that PlayVfxUnfinde stored before the
                // working one is added.
                if (vfxGo != null)
                {
                    Destroy(vfxGo);
                }

                StartCoroutine(PlayVfx(Vfx.transform, PathString.Component_GoldWorking, UnityEngine.Vector3.zero));
            }
            //工作中-黑铁矿
            else if (mBuildingInfo.ResType == 2)
            {
                if (vfxGo != null)
                {
                    Destroy(vfxGo);
                }

                StartCoroutine(PlayVfx(Vfx.transform, PathString.Component_OreWorking, UnityEngine.Vector3.zero));
            }
            //工作中-魔力花
            else if (mBuildingInfo.ResType == 3)
            {
                if (vfxGo != null)
                {
                    Destroy(vfxGo);
                }

                StartCoroutine(PlayVfx(Vfx.transform, PathString.Component_MagicmineWorking, UnityEngine.Vector3.zero));
            }
        }
        //核心
        else if (mBuildingInfo.BuildingType == 4)
        {
            // Registers this component as the shared heart component before its effect starts.
            LocalValue.mIns.HeartBuildComp = this;
            StartCoroutine(PlayVfx(Vfx.transform, PathString.Component_Chuansong, new Vector3(0, 20, 0)));
        }
        else if (mBuildingInfo.BuildingType == 10)
        {
            // Registers this component as the shared hatch component. HatchVfx then shows an
            // effect only if childBuildIcon already has one of the egg sprites.
            LocalValue.mIns.HatchBuildComp = this;
            HatchVfx();
        }
        else if (IsOperateBuild())
        {
            SetOperatingSprite();
        }
    }

    public void HatchVfx()
    {
        StartCoroutine(PlayHatchVfx(Vfx.transform, UnityEngine.Vector3.zero));
    }

    /// <summary>
    /// Only types 3 and 4 or type 6 have a placement sound. Other types stay silent when
    /// SetUseState calls this.
    /// </summary>
    public void PlaceSound()
    {
        if (mBuildingInfo.BuildingType == 3 || mBuildingInfo.BuildingType == 4)
        {
            AudioManager.mIns.PlaySound(ESoundName.sound_part010);
        }
        else if (mBuildingInfo.BuildingType == 6)
        {
            AudioManager.mIns.PlaySound(ESoundName.sound_monster003);
        }
    }

    /// <summary>
    /// 都是以建筑物left为x轴 bottom为y轴 进行坐标转化
    /// </summary>
    public void InitLayout()
    {
        gameObject.transform.localPosition = new UnityEngine.Vector3(9999, 99999, 0);
        gameObject.SetActive(true);
        // A positive remaining build time restarts the build timer with BuildEnd as its callback
        // and marks the building as under construction.
        if (mBuildingInfo.BuiltCountDown() > 0)
        {
            componentBuildTimer.GameBuildBeginTimer(mBuildingInfo, "finish", BuildEnd);
            isBuilding = true;
        }
        if (mBuildingInfo.UpgradeCountDown() > 0)
        {
            componentUpgrade.GameUpgradeBeginTimer(mBuildingInfo, "finish", UpgradeEnd);
            IsUpgrading = true;
        }
        if (RoleInfo != null)
        {
            EvolutionIcon();
        }
        // Single-character parse, so a Place of "2|2" gives 2 by 2 and a two-digit size would not
        // parse as such.
        WidthNum = int.Parse(mBuildingInfo.Place[0].ToString());
        HightNum = int.Parse(mBuildingInfo.Place[2].ToString());
        // The frame size is the number of cells times MapController's cell width and height.
        BackGround.width = WidthNum * MapController.mIns.widthy;
        BackGround.height = HightNum * MapController.mIns.height;
        ResizeBoxCollider();

        // The up and down arrows bob 5 units and the side arrows 10 units, starting offSet beyond
        // half the frame. With a frame height of 128 the top arrow moves from 64+offSet to
        // 69+offSet.
        arrow[0].from = new Vector3(0, (BackGround.height >> 1) + offSet, GameController.mIns.forefront);
        arrow[0].to = new Vector3(0, (BackGround.height >> 1) + offSet + 5, GameController.mIns.forefront);
        arrow[1].from = new Vector3(0, -((BackGround.height >> 1) + offSet), GameController.mIns.forefront);
        arrow[1].to = new Vector3(0, -((BackGround.height >> 1) + offSet + 5), GameController.mIns.forefront);
        arrow[2].from = new Vector3(-((BackGround.width >> 1) + offSet), 0, GameController.mIns.forefront);
        arrow[2].to = new Vector3(-((BackGround.width >> 1) + 10 + offSet), 0, GameController.mIns.forefront);
        arrow[3].from = new Vector3((BackGround.width >> 1) + offSet, 0, GameController.mIns.forefront);
        arrow[3].to = new Vector3((BackGround.width >> 1) + offSet + 10, 0, GameController.mIns.forefront);

        // Immovable buildings hide their arrows.
        if (!BuildingMove())
        {
            HideArrows();
        }
        else
        {
            ShowArrows();
        }

        // The cancel and confirm buttons sit 90 units left and right, affirmOffSet above the
        // frame's top edge.
        affirm[0].transform.localPosition = new Vector3(-90, (BackGround.height >> 1) + affirmOffSet, 0);
        affirm[1].transform.localPosition = new Vector3(90, (BackGround.height >> 1) + affirmOffSet, 0);
        // Reset to NotPaid here. BeginBuilt sets Purchased again afterwards, while Built leaves it
        // NotPaid until AffirmBuild succeeds.
        paidState = PaidState.NotPaid;


        if (mBuildingInfo.BuildingType != 6)
        {
            Icon.spriteName = mBuildingInfo.Icon;
            Icon.MakePixelPerfect();
        }
        else
        {
            Icon.gameObject.SetActive(false);
            Button.SetActive(false);

            // Loads the model from Resources "Monster/" plus RoleRes under prefabRoot, which
            // requires RoleInfo to be non-null for type 6.
            monsterModel = NGUITools.AddChild(prefabRoot, Resources.Load("Monster/" + RoleInfo.RoleRes) as GameObject);
            monsterModel.transform.localPosition = monsterModelOffset;
            Monster monster = monsterModel.GetComponent<Monster>();
            if (monster != null)
            {
                monster.SetShadow(this.transform, monsterModel.transform.position);
            }
            HeadTransform = MMtool.FindInChilds(gameObject, "HeadTransform");
            // The range circle's diameter is twice RoleRange times BattleManager's rang, truncated
            // to an int before doubling. For example, 3 × 50 gives 150 and a width of 300.
            AttackBackGround.width = (int)(RoleInfo.RoleRange * BattleManager.mIns.rang) << 1;
            AttackBackGround.height = AttackBackGround.width;
        }
        //这里只是暂时的方法 ，实际需要的应该是流程数据
        if (mBuildingInfo.BuildingType == 10)
        {
            // A type-10 building takes the first type-11 building in the player's list as its
            // child. If none exists, childBuildIf is set to null and the egg icon is hidden.
            BuildingInfo bi = LocalValue.mIns.buildingInfo.Find(p => p.BuildingType == 11);
            childBuildIf = bi;
        }
        // The build timer is pinned to the frame's bottom edge, slightly in front.
        componentBuildTimer.transform.localPosition = new Vector3(0, -(BackGround.height >> 1), -10);

        // The completion effect rises with the footprint: level with the top edge for 1|1, 14
        // higher for 2|2 and 54 higher for 3|3 and 4|4. Other sizes keep their prefab position.
        if (mBuildingInfo.Place == "1|1")
        {
            BuiltVFX.transform.localPosition = new Vector3(0, (BackGround.height >> 1), -200);
        }
        else if (mBuildingInfo.Place == "2|2")
        {
            BuiltVFX.transform.localPosition = new Vector3(0, (BackGround.height >> 1) + 14, -200);
        }
        else if (mBuildingInfo.Place == "3|3")
        {
            BuiltVFX.transform.localPosition = new Vector3(0, (BackGround.height >> 1) + 54, -200);
        }
        else if (mBuildingInfo.Place == "4|4")
        {
            BuiltVFX.transform.localPosition = new Vector3(0, (BackGround.height >> 1) + 54, -200);
        }

        componentUpgrade.transform.localPosition = new Vector3(0, -(BackGround.height >> 1), -10);

        // Type-5 buildings shake every 4 seconds and are drawn from the bottom edge so the shake
        // pivots there.
        if (mBuildingInfo.BuildingType == 5)
        {
            InvokeRepeating("PlayBaoXiangShake", 0, 4f);
            Icon.pivot = UIWidget.Pivot.Bottom;
            animationPrefab.transform.localPosition = new Vector3(0, -Icon.height >> 1, 0);
        }

        // Publishes a type-10 building as the shared Hatch info.
        if (mBuildingInfo.BuildingType == 10)
        {
            LocalValue.mIns.Hatch = mBuildingInfo;
        }
    }


    /// <summary>
    /// Handlers are added with +=, and this method is called by both BeginBuilt and Built. The four
    /// CoverSceneMange delegates let other components cancel or disable this one, and HideMyself
    /// and OnDestroy remove them again.
    /// </summary>
    public void InitEvent()
    {
        UIEventListener greenUIEvent = UIEventListener.Get(affirm[1]);
        greenUIEvent.onClick += AffirmBuild;
        UIEventListener redUIEvent = UIEventListener.Get(affirm[0]);
        redUIEvent.onClick += NotAffirmBuild;
        UIEventListener moveComponetEvent = UIEventListener.Get(BackGround.gameObject);
        UIEventListener hatchOpenEvent = UIEventListener.Get(HatchFull);
        hatchOpenEvent.onClick += Click;
        moveComponetEvent.onPress += OnPress;
        moveComponetEvent.onClick += Click;
        moveComponetEvent.onDrag += Drag;
        OkButtonSprite = affirm[1].GetComponent<UISprite>();
        affirmCollider[0] = affirm[0].GetComponent<Collider>();
        affirmCollider[1] = affirm[1].GetComponent<Collider>();

        CoverSceneMange.mIns.AddOppositeDelegate(DelegateOnClick);
        CoverSceneMange.mIns.AddMoveDelegate(ColliderMove);
        CoverSceneMange.mIns.AddNotMoveDelegate(ColliderNotMove);
        CoverSceneMange.mIns.AddBuildCompCancelDelegate(CancelMove);
    }

    /// <summary>
    /// The static MyTBPan.isCompMove flag is set only while the pointer presses a movable building
    /// that is not in the Used state. Any release or other press clears it.
    /// </summary>
    public void OnPress(GameObject go, bool isDown)
    {
        if (isDown && BuildingMove() && GetTouchState() != TouchState.Used)
        {
            MyTBPan.isCompMove = true;
        }
        else
        {
            MyTBPan.isCompMove = false;
        }
    }

    /// <summary>
    /// Does the same mission trigger and toggle reset as Click but goes straight to the select and
    /// drop toggle, without type-specific handling.
    /// </summary>
    public void BombClick()
    {
        UIToggle selectTuggle = UIToggle.GetActiveToggle(13);
        MissionManager.mIns.Trigger(ConditionType.ClickComponent, mBuildingInfo.TutorialType.ToString());
        if (selectTuggle != null)
        {
            selectTuggle.value = false;
        }
        SwapAttachUseState();
    }

    /// <summary>
    /// Main tap handler. It forwards to a Guide in guide mode, fires the ClickComponent mission
    /// trigger and clears the active group-13 toggle. It then branches on BuildingType: open the
    /// hatched egg, hide the detail grid, open a box, harvest resources, collect finished
    /// production, or toggle selection.
    /// </summary>
    public void Click(GameObject go)
    {
        if (LocalValue.mIns.guideState == GuideState.Guide)
        {
            Guide guide = this.gameObject.GetComponent<Guide>();
            if (guide != null)
            {
                guide.OnClick();
            }
        }

        UIToggle selectTuggle = UIToggle.GetActiveToggle(13);
        MissionManager.mIns.Trigger(ConditionType.ClickComponent, mBuildingInfo.TutorialType.ToString());
        if (selectTuggle != null)
        {
            selectTuggle.value = false;
        }

        // A hatchery whose child has BuildingRequire -1 opens that child through openBox. The
        // returned monster is spawned at the map cell reported by the server.
        if (mBuildingInfo.BuildingType == 10 && childBuildIf != null && childBuildIf.BuildingRequire == -1)
        {
            Hashtable ht = new Hashtable();
            ht.Add("userid", LocalValue.mIns.playerID);
            ht.Add("id", childBuildIf.buildID);
            WebServer.mIns.LoadDBCode("build", "openBox", ht, (string val) =>
            {
                Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                if (output.ContainsKey("msgid"))
                {
                    string msgid = output["msgid"].ToString();
                    DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                }
                else
                {
                    if (output.ContainsKey("monsters"))
                    {
                        int i = 0;
                        int j = 0;
                        // GainFirstMonsters returns the new monster's info and writes its map
                        // indices into i and j.
                        BuildingInfo bi = MMtool.GainFirstMonsters(output, ref i, ref j);
                        string[] sp = bi.Place.Split('|');
                        MapController.mIns.maps[i, j].InstialCompent(ref bi, int.Parse(sp[0]), int.Parse(sp[1]));
                    }

                    // Clearing the child hides the egg icon and HatchFull and rebuilds the hatch
                    // effect through the setter.
                    childBuildIf = null;
                }
            });
        }
        else if (mBuildingInfo.BuildingType == 7)
        {
            CompDetailGridContoller.mIns.Hide();
        }
        else if (mBuildingInfo.BuildingType == 5)
        {
            if (!boxOpen)
            {
                boxOpen = true;
                // The local map tile is cleared before the request is sent, so the tile no longer
                // records the box even if the server returns an error.
                MapTile mt = LocalValue.mIns.listMapTile.Find(p => p.PosX == topLeftMapX && p.PosY == topLeftMapY);
                if (mt != null)
                {
                    mt.Compnent = 0;
                }
                Hashtable ht = new Hashtable();
                ht.Add("userid", LocalValue.mIns.playerID);
                ht.Add("id", mBuildingInfo.buildID);
                WebServer.mIns.LoadDBCode("build", "openBox", ht, (string val) =>
              {
                  Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                  if (output.ContainsKey("msgid"))
                  {
                      string msgid = output["msgid"].ToString();
                      DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                  }
                  else
                  {
                      AudioManager.mIns.PlaySound(ESoundName.sound_part015);
                      MMtool.Bonus(output, 0, true);
                      // The box is removed after its opening animation, without waiting for player
                      // input.
                      StartCoroutine(BoxDestructionAfterVfx(PathString.Component_Destruct, 2));
                  }
              });
            }
        }
        else if (mBuildingInfo.BuildingType != 5)
        {
            //当该组件为资源建筑的时候 而且有产出的时候
            if (resCount > 0 && LocalValue.mIns.guideState != GuideState.Guide)
            {
                // If the matching storage is already at its maximum, the tap shows dialog 10020
                // and selects the building instead of harvesting.
                if ((LocalValue.mIns.gold >= LocalValue.mIns.GoldMax && resType == ResType.Gold)
                    || (LocalValue.mIns.ore >= LocalValue.mIns.OreMax && resType == ResType.Iron) || (LocalValue.mIns.spring >= LocalValue.mIns.SpringMax && resType == ResType.Spring))
                {
                    DialogController.mIns.DialogControllerShow(10020, null, null, null, 0, ItemType.Gem);
                    CoverSceneMange.mIns.ExecuteOppositeDelegate(this.gameObject);
                    MenuController.mIns.PlayReverse();
                    SwapAttachUseState();
                }
                else//表示通过点击就获得金币
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("userid", LocalValue.mIns.playerID);
                    ht.Add("buildid", mBuildingInfo.buildID);
                    WebServer.mIns.LoadDBCode("res", "harvest", ht, (string val) =>
                   {
                       Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                       if (output.ContainsKey("once"))
                       {
                           // When the server sends "once", that amount replaces the local count
                           // and "time" restarts the single production timer. Without it the local
                           // count is paid out.
                           resCount = int.Parse(output["once"].ToString());
                           BeginOrder(int.Parse(output["time"].ToString()));
                       }
                       if (resType == ResType.Gold)
                       {
                           AudioManager.mIns.PlaySound(ESoundName.sound_collect001);
                           // ReapAndPay takes gold, iron, spring and gem amounts in that order, so
                           // only the slot for this building's resource receives resCount.
                           StartCoroutine(LocalValue.mIns.ReapAndPay(false, this.gameObject.transform.localPosition, resCount, 0, 0, 0));
                           StartCoroutine(PlayVfx(PathString.Component_ShouGold, 2f));
                       }
                       else if (resType == ResType.Iron)
                       {
                           AudioManager.mIns.PlaySound(ESoundName.sound_collect002);
                           StartCoroutine(LocalValue.mIns.ReapAndPay(false, this.gameObject.transform.localPosition, 0, resCount, 0, 0));
                           StartCoroutine(PlayVfx(PathString.Component_ShouIron, 2f));
                       }
                       else if (resType == ResType.Spring)
                       {
                           AudioManager.mIns.PlaySound(ESoundName.sound_collect003);
                           StartCoroutine(LocalValue.mIns.ReapAndPay(false, this.gameObject.transform.localPosition, 0, 0, resCount, 0));
                           StartCoroutine(PlayVfx(PathString.Component_ShouMagic, 2f));
                       }
                       // Zeroing through the setter also hides the floating icon.
                       resCount = 0;
                   });
                }
            }
            else if (IsOperateBuild() && LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.buildID) && LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].IsWorkingEnd() && LocalValue.mIns.guideState != GuideState.Guide)
            {
                OperatingClick(null);
            }
            else
            {
                // Tells every registered component that this object was clicked, so the others
                // cancel their pending moves before this one toggles.
                CoverSceneMange.mIns.ExecuteOppositeDelegate(this.gameObject);
                if (mBuildingInfo.BuildingType != 1)
                {
                    MenuController.mIns.PlayReverse();
                }
                SwapAttachUseState();
            }
        }
    }

    /// <summary>
    /// Lists the cells covered by the footprint, starting at the top-left map cell. The first Place
    /// number sets the count along x and the second along y. For Place "2|3" with a top-left at
    /// column 5, row 4, it returns (5,4), (6,4), (5,5), (6,5), (5,6), (6,6).
    /// </summary>
    public List<Vector2P> Expection()
    {
        Map topLeftMap = TransformToTopLeftMap();
        string[] sp = mBuildingInfo.Place.Split('|');
        int row = int.Parse(sp[0]);
        int column = int.Parse(sp[1]);
        Vector2P topLeft = new Vector2P(topLeftMap.column, topLeftMap.row);
        List<Vector2P> vlist = new List<Vector2P>();

        for (int i = 0; i < column; i++)
        {
            for (int j = 0; j < row; j++)
            {
                Vector2P v = new Vector2P(topLeft.x + j, topLeft.y + i);
                vlist.Add(v);
            }
        }
        return vlist;
    }

    /// <summary>
    /// Receives the click broadcast: a click on any other object cancels this building's move
    /// unless it is in the Used state.
    /// </summary>
    private void DelegateOnClick(GameObject go)
    {
        if (go != gameObject && mTouchState != TouchState.Used)
        {
            CancelMove(gameObject);
        }
    }

    private void Drag(GameObject go, Vector2 delta)
    {
        TouchDrag();
    }
    /// <summary>
    /// For a trap (type 3), returns it to the trap bar before the pending building destroys itself.
    /// </summary>
    public void NotAffirmBuild(GameObject go = null)
    {
        if (mBuildingInfo.BuildingType == 3 && TrapBarController.mIns)
        {
            TrapBarController.mIns.TrapBuiltCancel(mBuildingInfo);
        }

        HideMyself(go);
    }

    /// <summary>
    /// Confirms a pending purchase. It checks that the trap total stays within the heart level's
    /// Trapcount and that this BuildingID stays within BuildingCount, then checks the footprint and
    /// sends the build request. A heart at level 2 reads dungeonCore[1].
    /// </summary>
    public void AffirmBuild(GameObject go = null)
    {
        IEnumerable<BuildingInfo> trapList = from item in LocalValue.mIns.buildingInfo where item.TrapType > 0 select item;
        IEnumerable<BuildingInfo> trapList2 = from item in LocalValue.mIns.buildingInfo where item.BuildingID == mBuildingInfo.BuildingID select item;

        if (trapList.ToList().Count <= LocalData.mIns.dungeonCore[LocalValue.mIns.heartBuilding.BuildingLevel - 1].Trapcount)
        {
            if (trapList2.ToList().Count <= mBuildingInfo.BuildingCount)
            {
                if (mapContainer != null && CanDrop(mapContainer))
                {
                    Hashtable ht = new Hashtable();
                    ht.Add("x", topLeftMapX);
                    ht.Add("y", topLeftMapY);
                    ht.Add("userid", LocalValue.mIns.playerID);
                    ht.Add("typeID", mBuildingInfo.BuildingID);
                    // Set during the request so that CancelMove cannot destroy the building while
                    // the response is pending.
                    buildNeting = true;
                    WebServer.mIns.LoadDBCode("build", "build", ht, (string val) =>
                  {
                      buildNeting = false;
                      Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                      if (output.ContainsKey("msgid"))
                      {
                          string msgid = output["msgid"].ToString();
                          DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                      }
                      else
                      {
                          if (output.ContainsKey("buildID"))
                          {
                              // Only a reply that carries a buildID commits the building. It takes
                              // that ID, enters the Used state, occupies its cells and uses up one
                              // of its item.
                              mBuildingInfo.buildID = int.Parse(output["buildID"].ToString());
                              SetUseState();
                              AffirmCanDrop(mapContainer);
                              LocalValue.mIns.PropCost(mBuildingInfo.ItemID, 1);

                              //关键就在这里 当购买成功的时候就这样产生一个陷阱剩余栏 只有点击该陷阱UI的时候才会有out方法发生
                              //此时就会毁掉销毁自己  而不是急着建造
                              //TrapBarController 是常驻中显示出来的

                              if (TrapBarController.mIns && LocalValue.mIns.dictPropItemValue[mBuildingInfo.ItemID].ItemCount > 0)
                              {
                                  //这里重新构建陷阱记量条数据，
                                  TrapBarController.mIns.TrapBuilAffirm(mBuildingInfo);
                              }

                              if (TrapBarController.mIns)
                              {
                                  TrapBarController.mIns.GridReposition();
                              }

                              MissionManager.mIns.Trigger(ConditionType.HasTrap, mBuildingInfo.BuildingID.ToString());

                          }
                      }
                  });
                }
                else
                {
                    // If the footprint does not fit, the building stays attached with the confirm
                    // button available instead of being sent to the server.
                    SetAttachState();
                }
            }
            else
            {
                // Dialog 10003 is shown when this BuildingID's count exceeds BuildingCount, and
                // 10012 when the trap total exceeds the heart level's limit.
                DialogController.mIns.DialogControllerShow(10003, null, null, null, 0, ItemType.Gem);
            }
        }
        else
        {
            DialogController.mIns.DialogControllerShow(10012, null, null, null, 0, ItemType.Gem);
        }
    }

    /// <summary>
    /// Callback of the build countdown. It refreshes the round-button grid only while the footprint
    /// frame is visible, that is while the building is selected.
    /// </summary>
    private void BuildEnd(GameObject go)
    {
        isBuilding = false;
        if (BackGround.enabled)
        {
            UpdateCompDetailGridContoller();
        }
    }

    /// <summary>
    /// 需要计算价格
    /// </summary>
    /// <param name="go"></param>
    public void PaidDrop(GameObject go = null)
    {
        if (mapContainer != null && CanDrop(mapContainer))
        {
            SetTouchState(TouchState.Used);
            if (mapContainer == recordMapContainer)
            {
                //不会扣钱
                AffirmCanDrop(mapContainer);
                SetUseState();
            }
            else if (paidState == PaidState.Purchased) //扣钱并移动
            {
                Hashtable ht = new Hashtable();
                ht.Add("x", topLeftMapX);
                ht.Add("y", topLeftMapY);
                ht.Add("userid", LocalValue.mIns.playerID);
                ht.Add("id", mBuildingInfo.buildID);
                WebServer.mIns.LoadDBCode("build", "move", ht, (string val) =>
                {
                    Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                    if (output.ContainsKey("msgid"))
                    {
                        string msgid = output["msgid"].ToString();
                        // Only msgid "200" occupies the new cells. Any other msgid shows its
                        // dialog and leaves the building attached at the new spot, with its cells
                        // not written.
                        if (msgid != "200")
                        {
                            DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                            SetAttachState();
                        }
                        else
                        {
                            AffirmCanDrop(mapContainer);
                            SetUseState();
                        }
                    }
                });
            }
        }
        else//如果没有碰到Map就回到记录位置还原 使用状态
        {
            SetAttachState();
        }
    }
    //取消移动操作，如果可以落下就回到 记录点 还原状态 attach状态
    public void CancelMove(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        if (go.GetComponent<CompInfoButton>() != null)
        {
            return;
        }

        if (mTouchState == TouchState.Attach && go != BackGround.gameObject)
        {
            if (paidState == PaidState.Purchased)
            {
                if (recordMapContainer != null)
                {
                    // If the recorded cell is no longer free, a movable building stays attached
                    // where it is.
                    if (CanDrop(recordMapContainer) && BuildingMove())
                    {
                        AffirmCanDrop(recordMapContainer);
                        CancelToRecordPosition();
                        SetUseState();
                    }
                    else if (!BuildingMove())
                    {
                        SetUseState();
                    }
                }
            }
            else if (paidState == PaidState.NotPaid && !buildNeting)
            {
                if (mBuildingInfo.BuildingType == 3 && TrapBarController.mIns)
                {
                    TrapBarController.mIns.TrapBuiltCancel(mBuildingInfo);
                }

                HideMyself();
            }
        }
    }
    /// <summary>
    /// 设置回自己记录地图地方 
    /// </summary>
    public void CancelToRecordPosition()
    {
        if (recordMapContainer == null)
        {
            return;
        }

        if (MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
        {
            transform.localPosition = recordMapContainer.transform.localPosition;
        }
        else if (!MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
        {
            transform.localPosition = new UnityEngine.Vector3(recordMapContainer.transform.localPosition.x + 46f, recordMapContainer.transform.localPosition.y + 32f, 0); //右上
        }
        else if (MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
        {
            transform.localPosition = new UnityEngine.Vector3(recordMapContainer.transform.localPosition.x, recordMapContainer.transform.localPosition.y + 32f, 0); //上
        }
        else if (!MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
        {
            transform.localPosition = new UnityEngine.Vector3(recordMapContainer.transform.localPosition.x + 46f, recordMapContainer.transform.localPosition.y, 0); //右
        }
    }
    /// <summary>
    /// 由Touchmove唯一触发 告知原先父类已经无法放下它了或者up地时候不应该扣钱 但如果有空间就能下降
    /// </summary>
    public void UpdateObvious()
    {
        if (CanDrop(mapContainer))
        {
            OkButtonSprite.spriteName = "button_yes";//能放改成对的绿

            if (BuildingMove())
            {
                BackGround.color = Color.green;
                ShowArrows();
            }
            else
            {
                BackGround.color = Color.white;
                HideArrows();
            }

            canDrop = true;
        }
        else
        {
            if (mBuildingInfo.BuildingType == 8)
            {
                HideArrows();
            }
            OkButtonSprite.spriteName = "button_yes1";//变成对的灰

            BackGround.color = Color.red;

            canDrop = false;
        }
    }

    /// <summary>
    /// Immovable buildings skip the footprint test and always count as droppable.
    /// </summary>
    public void UpdateObviousNotMove()
    {
        canDrop = true;
        BackGround.color = Color.white;
    }

    public void HideArrows()
    {
        foreach (TweenPosition tween in arrow)
        {
            tween.gameObject.SetActive(false);
        }
    }

    public void ShowArrows()
    {
        foreach (TweenPosition tween in arrow)
        {
            tween.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 与Touch状态无关 只是设置过来
    /// </summary>
    public void OnUseBuilt()
    {
        ClearMaps();
        UpdateObvious(); //绿色update regetio
        if (mBuildingInfo.BuildingType != 6)
        {
            if (mBuildingInfo.Place == "1|1")
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale1));
            }
            else if (mBuildingInfo.Place == "2|2" || mBuildingInfo.Place == "3|3")
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale2));
            }
            else
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale3));
            }
        }
        else
        {
            StartCoroutine(MonsterPlayLevelUp(PathString.Component_scale1));
        }
        SetAttachState();
    }

    /// <summary>
    /// Selects an immovable building without freeing its cells. Type 8 only gets the footprint
    /// check and no scale animation.
    /// </summary>
    public void OnUseBuiltNotMove()
    {
        if (mBuildingInfo.BuildingType != 8)
        {
            UpdateObviousNotMove(); //绿色update regetio
            if (mBuildingInfo.Place == "1|1")
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale1));
            }
            else if (mBuildingInfo.Place == "2|2" || mBuildingInfo.Place == "3|3")
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale2));
            }
            else
            {
                StartCoroutine(PlayLevelUp(PathString.Component_scale3));
            }
        }
        else
        {
            UpdateObvious();
        }

        SetAttachState();
    }

    /// <summary>
    /// Finishes a placement. Sound and the drop effect play only if the cell changed. The current
    /// cell becomes the recorded one, and the not-move broadcast re-enables the colliders of all
    /// registered buildings.
    /// </summary>
    public void SetUseState()
    {
        paidState = PaidState.Purchased;
        SetTouchState(TouchState.Used);
        if (mapContainer != recordMapContainer)
        {
            PlaceSound();
            StartCoroutine(PlayVfx(PathString.Component_down, 2f));
        }
        recordMapContainer = mapContainer; //宣布父类已经被占 重置原先位置为该位置
        CoverSceneMange.mIns.ExecuteNotMoveDelegate(this.gameObject);
    }

    /// <summary>
    /// Starts carrying the building. Affirm buttons show only for unpaid buildings and their
    /// colliders are disabled. The state is set to Moving before the three broadcasts, so this
    /// component's own CancelMove and DelegateOnClick do nothing, while the other components
    /// cancel, drop back and disable their colliders through ColliderMove.
    /// </summary>
    private void SetMovingState()
    {
        if (paidState == PaidState.Purchased)
        {
            affirm[0].SetActive(false);
            affirm[1].SetActive(false);
        }
        else//为了隐藏button时候删除多余的碰撞容器的碰撞消息
        {

            affirm[0].SetActive(true);
            affirm[1].SetActive(true);
        }
        SetTouchState(TouchState.Moving);
        setAffirmColliderEable(false);
        CoverSceneMange.mIns.ExecuteOppositeDelegate(this.gameObject);
        CoverSceneMange.mIns.ExecuteMoveDelegate(this.gameObject);
        CoverSceneMange.mIns.ExecuteCompCancelDelegate(this.gameObject);
    }

    /// <summary>
    /// Used by BeginBuilt. It passes false so that the round-button grid is not touched while
    /// buildings are loaded.
    /// </summary>
    private void BeginGameSetAttachgState()
    {
        BegainSetTouchState(TouchState.Used);
        setAffirmColliderEable(false);
    }

    /// <summary>
    /// Attaches the building to its current cell, with affirm buttons only if unpaid. The object is
    /// renamed after the cell, and the not-move broadcast re-enables the colliders.
    /// </summary>
    public void SetAttachState()
    {
        if (paidState == PaidState.Purchased)
        {
            affirm[0].SetActive(false);
            affirm[1].SetActive(false);
        }
        else//尤其是在construction level的时候
        {
            affirm[0].SetActive(true);
            affirm[1].SetActive(true);
        }

        SetTouchState(TouchState.Attach);
        setAffirmColliderEable(true);

        if (mapContainer)
        {
            gameObject.name = mapContainer.name;
        }
        else
        {
            Debug.LogWarning("cross the border");
        }
        CoverSceneMange.mIns.ExecuteNotMoveDelegate(this.gameObject);
    }

    /// <summary>
    /// 该方法自行根据屏幕位置设置建筑位置,并且通知coverscenemanager调用other点击事件
    /// </summary>
    public void ClickSetAttachState()
    {
        if (paidState == PaidState.Purchased)
        {
            affirm[0].SetActive(false);
            affirm[1].SetActive(false);
        }
        else//尤其是在construction level的时候
        {
            affirm[0].SetActive(true);
            affirm[1].SetActive(true);
        }
        Vector3 point = new Vector3(Screen.width >> 1, (Screen.height >> 1) + 120, 0);
        Vector3 target = mapCam.ScreenToWorldPoint(point);
        RaycastHit[] hits = Physics.RaycastAll(target, Vector3.forward);
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                Map hitMap = hit.collider.gameObject.GetComponent<Map>();
                if (hitMap != null)
                {
                    mapContainer = hitMap;
                    if (mapContainer == null)
                    {
                        return;
                    }

                    if (MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
                    {
                        transform.localPosition = mapContainer.transform.localPosition;
                    }
                    else if (!MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
                    {
                        transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x + 46f, mapContainer.transform.localPosition.y + 32f, 0); //右上
                    }
                    else if (MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
                    {
                        transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x, mapContainer.transform.localPosition.y + 32f, 0); //上
                    }
                    else if (!MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
                    {
                        transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x + 46f, mapContainer.transform.localPosition.y, 0); //右
                    }
                    UpdateObvious();
                    break;
                }
            }
        }
        else
        {
            print("cant find map");
        }

        SetTouchState(TouchState.Attach);
        setAffirmColliderEable(true);
        CoverSceneMange.mIns.ExecuteNotMoveDelegate(this.gameObject);
    }

    /// <summary>
    /// 根据地图位置判断能否放下(其他逻辑都是从这个方法来的)
    /// </summary>
    /// <param name="container"></param>
    public bool CanDrop(Map container)
    {
        int sY = HightNum >> 1; //牺牲一个是为了创造等大的效果 而不是中更小
        int sX = WidthNum >> 1;
        int x = 0;
        if (container.column == 0 && WidthNum >= 1 || container.row == 0 && HightNum >= 1)
        {
            return false;
        }

        // An odd width centres exactly: width 3 at column 6 gives a left column of 5. An even
        // width leans right: width 2 at column 6 gives 6−1+1 = 6.
        if (MMtool.IsOddNumber(WidthNum))
        {
            x = container.column - sX;
        }
        else
        {
            x = (container.column - sX) + 1;
        }

        if (x < 0)
        {
            return false;
        }

        topLeftMapX = x;

        // The y side has no even-size adjustment: height 2 at row 5 gives a top row of 4, and
        // height 3 gives 4 as well.
        x = container.row - sY;
        if (x < 0)
        {
            return false;
        }

        topLeftMapY = x;

        for (int i = 0; i < WidthNum; i++)
        {
            int mapX = topLeftMapX + i;
            for (int j = 0; j < HightNum; j++)
            {
                int mapY = topLeftMapY + j;

                if (mapY + 1 > MapController.mIns.row || mapY < 0)
                {
                    print("失败");
                    return false;
                }

                if (mapX + 1 > MapController.mIns.column || mapX < 0)
                {
                    print("失败");
                    return false;
                }

                // A cell that holds any buildingInfo blocks the drop, including this building's
                // own, which is why a building's cells are cleared before it moves.
                if (MapController.mIns.maps[mapX, mapY].isOpen != GroundState.Open || MapController.mIns.maps[mapX, mapY].buildingInfo != null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 确定下落
    /// </summary>
    public void AffirmCanDrop(Map container)
    {
        for (int i = 0; i < WidthNum; i++)
        {
            int mapX = topLeftMapX + i;
            for (int j = 0; j < HightNum; j++)
            {
                int mapY = topLeftMapY + j;
                if (mapX <= (MapController.mIns.column - 1) && mapY <= (MapController.mIns.row - 1))
                {
                    MapController.mIns.maps[mapX, mapY].buildingInfo = mBuildingInfo;
                }
                else
                {
                    Debug.LogWarning("小明,越界了!" + mapX + "+" + mapY);
                }
            }
        }

        mapContainer = container;
    }

    /// <summary>
    /// 拿开的时候
    /// </summary>
    public void ClearMaps()
    {
        for (int i = 0; i < WidthNum; i++)
        {
            int mapX = topLeftMapX + i;
            for (int j = 0; j < HightNum; j++)
            {
                int mapY = topLeftMapY + j;
                MapController.mIns.maps[mapX, mapY].buildingInfo = null;
            }
        }
    }

    /// <summary>
    /// The colliders are looked up again if they were not cached yet, for example when this runs
    /// before InitEvent.
    /// </summary>
    private void setAffirmColliderEable(bool eable)
    {
        if (affirmCollider[0] == null)
        {
            affirmCollider[0] = affirm[0].GetComponent<Collider>();
        }
        if (affirmCollider[1] == null)
        {
            affirmCollider[1] = affirm[1].GetComponent<Collider>();
        }
        affirmCollider[0].enabled = eable;
        affirmCollider[1].enabled = eable;
    }
    //只要是立马要消失的东西 GameObject.destory就不行 不会立马没有 所以必须要Hide让它失去状态 才让coverSenceManager  remove 再进行立马Destroy
    public void HideMyself(GameObject go = null)
    {
        CoverSceneMange.mIns.RemoveOppositeDelegate(DelegateOnClick);
        CoverSceneMange.mIns.RemoveMoveDelegate(ColliderMove);
        CoverSceneMange.mIns.RemoveNotMoveDelegate(ColliderNotMove);
        CoverSceneMange.mIns.RemoveBuildCompCancelDelegate(CancelMove);
        LocalValue.mIns.buildingInfo.Remove(mBuildingInfo);
        DestroyObject(this.gameObject);
    }

    /// <summary>
    /// Repeats the delegate removal for objects destroyed without HideMyself. Of the click
    /// handlers, only the confirm handler is removed here.
    /// </summary>
    public void OnDestroy()
    {
        UIEventListener greenUIEvent = UIEventListener.Get(affirm[1]);
        greenUIEvent.onClick -= AffirmBuild;
        CoverSceneMange.mIns.RemoveOppositeDelegate(DelegateOnClick);
        CoverSceneMange.mIns.RemoveMoveDelegate(ColliderMove);
        CoverSceneMange.mIns.RemoveNotMoveDelegate(ColliderNotMove);
        CoverSceneMange.mIns.RemoveBuildCompCancelDelegate(CancelMove);
    }

    /// <summary>
    /// 移动的时候关闭碰撞体 不能关闭 否则不能判断多选问题 50为超出地图对其移动的空间 太小可能导致无法弹回
    /// </summary>
    public void ColliderMove(GameObject go)
    {
        collider.enabled = false;
    }

    /// <summary>
    /// Types 0, 7 and 8 keep their collider disabled. OnBuildingInfoChange also starts them
    /// disabled.
    /// </summary>
    public void ColliderNotMove(GameObject go)
    {
        if (mBuildingInfo.BuildingType != 0 && mBuildingInfo.BuildingType != 7 && mBuildingInfo.BuildingType != 8)
        {
            collider.enabled = true;
        }
    }

    /// <summary>
    /// 更新组件
    /// </summary>
    public void Update()
    {
        UpdateComponent();
    }

    /// <summary>
    /// 建造可移动建筑的时候才能发生抑制双击
    /// </summary>
    public void UpdateComponent()
    {
        if (GetTouchState() == TouchState.Moving && BuildingMove())
        {
            Collider hitCollider = UICamera.lastHit.collider;
            Map map = hitCollider != null ? hitCollider.gameObject.GetComponent<Map>() : null;
            if (mapContainer != map && map != null)
            {
                mapContainer = map;
                if (mapContainer == null)
                {
                    return;
                }

                if (MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
                {
                    transform.localPosition = mapContainer.transform.localPosition;
                }
                else if (!MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
                {
                    transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x + 46f, mapContainer.transform.localPosition.y + 32f, 0); //右上
                }
                else if (MMtool.IsOddNumber(WidthNum) && !MMtool.IsOddNumber(HightNum))
                {
                    transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x, mapContainer.transform.localPosition.y + 32f, 0); //上
                }
                else if (!MMtool.IsOddNumber(WidthNum) && MMtool.IsOddNumber(HightNum))
                {
                    transform.localPosition = new UnityEngine.Vector3(mapContainer.transform.localPosition.x + 46f, mapContainer.transform.localPosition.y, 0); //右
                }
                UpdateObvious();
            }

            if (Input.GetMouseButtonUp(0))
            {
                // Clearing the NGUI selection on release keeps the carried building from staying
                // selected.
                UICamera.selectedObject = null;

                if (mBuildingInfo.BuildingType == 6)
                {
                    PaidDrop();
                }
                else if (paidState == PaidState.Purchased) //建筑且已购买(moving中)
                {
                    PaidDrop();
                }
                else
                {
                    SetAttachState();
                }
            }
        }
    }

    /// <summary>
    /// 这个方法相当于改变某些状态 
    /// </summary>
    public void SwapAttachUseState()
    {
        if (paidState != PaidState.NotPaid && MMtool.BuildingDeveloped(mBuildingInfo)) //不会开启未购买并且未建造的
        {
            if (GetTouchState() == TouchState.Attach)
            {
                if (BuildingMove())
                {
                    PaidDrop();
                }
                else
                {
                    SetUseState();
                }
            }
            else if (GetTouchState() == TouchState.Used)
            {
                AudioManager.mIns.PlaySound(mBuildingInfo.Sound);
                if (BuildingMove())
                {
                    OnUseBuilt();
                }
                else
                {
                    OnUseBuiltNotMove();
                }
            }
        }
    }

    /// <summary>
    /// 移动时候一定要检查是否碰上的东西
    /// </summary>
    public void TouchDrag()
    {
        if (GetTouchState() == TouchState.Attach && BuildingMove())
        {
            SetMovingState();
        }
    }
    /// <summary>
    /// 开始设置 ？？？？没有怎么区分 使用状态 和attach状态 过滤下 这种移动的情况
    /// </summary>
    /// <param name="touchState"></param>
    public void BegainSetTouchState(TouchState touchState)
    {
        mTouchState = touchState;
        if (mPaidState == PaidState.Purchased)
        {
            WidgetStateUpdate(false);
        }

        if (onTouchStateChange != null)
        {
            onTouchStateChange(mTouchState);
        }
    }
    /// <summary>
    /// 设置状态并且显状态所应该产中的特效
    /// </summary>
    /// <param name="touchState"></param>
    public void SetTouchState(TouchState touchState)
    {
        mTouchState = touchState;
        if (mPaidState == PaidState.Purchased)
        {
            WidgetStateUpdate();
        }

        if (onTouchStateChange != null)
        {
            onTouchStateChange(mTouchState);
        }
    }

    public TouchState GetTouchState()
    {
        return mTouchState;
    }
    /// <summary>
    /// 判定 1表示能移动
    /// </summary>
    /// <returns></returns>
    public bool BuildingMove()
    {
        return mBuildingInfo.BuildingMove == 1;
    }

    //是否升级建筑 不同于updateBuilding,
    public void UpdateBuilding(BuildingInfo _b)
    {
        mBuildingInfo = _b;
        if (mBuildingInfo.BuildingType == 10)
        {
            LocalValue.mIns.Hatch = _b;
        }
        BuildingInfo tempBuilding = LocalValue.mIns.buildingInfo.Find(p => p.buildID == mBuildingInfo.buildID);
        LocalValue.mIns.buildingInfo.Remove(tempBuilding);
        LocalValue.mIns.buildingInfo.Add(mBuildingInfo);
        if (mBuildingInfo.BuildingType == 12)
        {
            LocalValue.mIns.UpdateTopBar();
        }
        Icon.spriteName = mBuildingInfo.Icon; //这个key取自这个建筑的keyID 从config取json数据
        Icon.MakePixelPerfect();
    }

    /// <summary>
    /// Advances to the config entry whose BuildingID equals the current BuildingRequire. For
    /// example, a BuildingRequire of 1002 loads config entry 1002 as the next level. The level-up
    /// effect is sized by the new entry's Place and the building keeps its buildID through
    /// GetUpgradeBuildingInfo. When no entry matches, only the labels refresh.
    /// </summary>
    public void UpdateBuilding()
    {
        BuildingInfo buildingInfo = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == mBuildingInfo.BuildingRequire && p.BuildingID != -1);
        if (buildingInfo != null)
        {
            if (buildingInfo.Place == "1|1")
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp, Vector3.zero, 2f));
            }
            else if (buildingInfo.Place == "2|2")
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp2, Vector3.zero, 2f));
            }
            else
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp3, Vector3.zero, 2f));
            }

            // A second effect floats 100 units up, waits 0.5 seconds and lasts 4 seconds.
            StartCoroutine(SlectPlayVfx(PathString.Component_Levelup_UI, Vector3.up * 100, 4.0f, 0.5f));

            mBuildingInfo = GetUpgradeBuildingInfo(buildingInfo);
            if (mBuildingInfo.BuildingType == 10)
            {
                LocalValue.mIns.Hatch = mBuildingInfo;
            }

            if (mBuildingInfo.BuildingType == 12)
            {
                LocalValue.mIns.UpdateTopBar();
            }
            Icon.spriteName = mBuildingInfo.Icon; //这个key取自这个建筑的keyID 从config取json数据
            Icon.MakePixelPerfect();
        }

        if (BackGround.enabled)
        {
            Intro(true);
        }
    }

    /// <summary>
    /// Jumps to the config entry of the same BuildingType whose level equals the current
    /// heartBuilding's level. UpgradeEnd calls it on every registered component whose
    /// IsBuildingLevelnot is true after a type-4 upgrade.
    /// </summary>
    public void AutoUpdateBuilding()
    {
        BuildingInfo buildingInfo = LocalData.mIns.buildingInfoList.Find(p => p.BuildingType == mBuildingInfo.BuildingType && p.BuildingLevel == LocalValue.mIns.heartBuilding.BuildingLevel);
        if (buildingInfo != null)
        {

            if (buildingInfo.Place == "1|1")
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp, Vector3.zero, 2f));
            }
            else if (buildingInfo.Place == "2|2")
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp2, Vector3.zero, 2f));
            }
            else
            {
                StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp3, Vector3.zero, 2f));
            }

            StartCoroutine(SlectPlayVfx(PathString.Component_Levelup_UI, Vector3.up * 100f, 4f, 0.5f));

            mBuildingInfo = GetUpgradeBuildingInfo(buildingInfo);
            if (mBuildingInfo.BuildingType == 10)
            {
                LocalValue.mIns.Hatch = mBuildingInfo;
            }

            if (mBuildingInfo.BuildingType == 12)
            {
                LocalValue.mIns.UpdateTopBar();
            }
            Icon.spriteName = mBuildingInfo.Icon; //这个key取自这个建筑的keyID 从config取json数据
            Icon.MakePixelPerfect();
        }

        if (BackGround.enabled)
        {
            Intro(true);
        }
    }

    /// <summary>
    /// Turns a config entry into this building's new info: a copy of the entry with this buildID, a
    /// new RoleValue carrying the old TypeID and the buildID as its string ID, and a copy of the
    /// role matching the new MonsterID if there is one.
    /// </summary>
    public BuildingInfo GetUpgradeBuildingInfo(BuildingInfo current)
    {
        BuildingInfo bi = current.getCopy();
        bi.buildID = mBuildingInfo.buildID;
        bi.roleValue = new RoleValue();
        bi.roleValue.ID = mBuildingInfo.buildID.ToString();
        bi.roleValue.TypeID = mBuildingInfo.roleValue.TypeID;
        Role role = LocalData.mIns.role.Find(p => p.RoleID == bi.MonsterID);
        if (role != null)
        {
            bi.roleValue.role = role.getCopy();
        }
        return bi;
    }

    /// <summary>
    /// 通过建筑物景象执行的左下角去转化对应的坐标系中的地图比例 这个topLeftMap
    /// </summary>
    /// <returns>The from top left map.</returns>
    /// <param name="topLeftMap">Top left map.</param>
    private Map TransformFromTopLeftMap(Map topLeftMap)
    {
        WidthNum = int.Parse(mBuildingInfo.Place[0].ToString());
        HightNum = int.Parse(mBuildingInfo.Place[2].ToString());

        int iColumn = 0;
        int iRow = 0;
        if (MMtool.IsOddNumber(WidthNum))
        {
            if ((WidthNum >> 1) > 0)
            {
                iColumn = (WidthNum >> 1);
            }
        }
        else
        {
            if ((WidthNum >> 1) > 0)
            {
                iColumn = (WidthNum >> 1) - 1;
            }
        }

        if (MMtool.IsOddNumber(HightNum))
        {
            if ((HightNum >> 1) > 0)
            {
                iRow = (HightNum >> 1);
            }
        }
        else
        {
            if ((HightNum >> 1) > 0)
            {
                iRow = (HightNum >> 1);
            }
        }

        return MapController.mIns.maps[topLeftMap.column + iColumn, topLeftMap.row + iRow];
    }

    /// <summary>
    /// Map cell at the stored top-left indices. Expection starts its footprint list there.
    /// </summary>
    private Map TransformToTopLeftMap()
    {
        return MapController.mIns.maps[topLeftMapX, topLeftMapY];
    }


    /// <summary>
    /// Runs on every non-null info assignment. It registers the guide hook, sets the starting
    /// collider state by type, and for type-2 buildings at home sets resType, the storage cap, the
    /// stored amount and the production timer.
    /// </summary>
    private void OnBuildingInfoChange(BuildingInfo bi)
    {
        if (bi != null)
        {
            MissionManager.mIns.AddGuideForBuildComponent(this, collider, (Guide val) =>
            {
                return;
            });

            if (bi.BuildingType == 0 || bi.BuildingType == 7 || bi.BuildingType == 8)
            {
                ColliderMove(gameObject);
            }
            else
            {
                ColliderNotMove(gameObject);
            }

            // 矿点
            if (bi.BuildingType == 2 && LocalValue.mIns.gameState == GameState.Home)
            {
                resType = (ResType)bi.ResType;
                OperateRecipe oper = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == bi.BuildinglistID);
                if (oper != null)
                {
                    if (bi.ResType == 1)
                    {
                        // The cap is 1200 times the recipe's gain per tick: a GoldGain of 5 allows
                        // 6000 stored. It must be set before resCount below, because the setter
                        // clamps to it.
                        resMaxCount = oper.GoldGain * 1200;
                    }
                    else if (bi.ResType == 2)
                    {
                        resMaxCount = oper.IronGain * 1200;
                    }
                    else if (bi.ResType == 3)
                    {
                        resMaxCount = oper.MagicGain * 1200;
                    }

                    resCount = bi.ResourceCount;

                    // A NextTime of 0 is replaced by the config value RecOutPutTime, so the timer
                    // is always scheduled with a value from the config or the saved info.
                    int t = (int)LocalData.mIns.configTransform["RecOutPutTime"];
                    if (bi.NextTime == 0)
                    {
                        bi.NextTime = t;
                    }
                    BeginOrder(bi.NextTime);
                }
            }
        }
    }

    /// <summary>
    /// 升级动画
    /// </summary>
    /// <returns>The level up.</returns>
    public IEnumerator PlayLevelUp(string animationName, float delay = 0)
    {
        if (!animation.isPlaying)
        {
            yield return new WaitForSeconds(delay);
            UnityEngine.Vector3 lastPosition = Icon.transform.localPosition;
            Icon.pivot = UIWidget.Pivot.Bottom;
            Icon.transform.localPosition = new UnityEngine.Vector3(lastPosition.x, lastPosition.y - Icon.height / 2, lastPosition.z);
            animation.Play(animationName);
            yield return new WaitForSeconds(animation[animationName].length);
            Icon.pivot = UIWidget.Pivot.Center;
            Icon.transform.localPosition = lastPosition;
        }
    }

    public IEnumerator MonsterPlayLevelUp(string animationName)
    {
        if (!Monsteranimation.isPlaying)
        {
            Monsteranimation.Play(animationName);
            yield return new WaitForSeconds(Monsteranimation[animationName].length);
        }
    }

    /// <summary>
    /// Shortcut without offset. The caller can yield on it, because it waits for the inner
    /// coroutine and its lifetime to end.
    /// </summary>
    public IEnumerator PlayVfx(string path, float life = 0.0f)
    {
        yield return StartCoroutine(PlayVfx(path, Vector3.zero, life));
    }

    /// <summary>
    /// Plaies the vfx.
    /// 建造时特殊调用方法了 因为建造的时候有可能不是加在父体而是在某个地方
    /// </summary>
    /// <returns>The vfx.</returns>
    /// <param name="path">Path.</param>
    public IEnumerator PlayVfx(string path, UnityEngine.Vector3 offSet, float life = 0.0f, float delay = 0, VfxCall vfxCall = null, UISprite sprite = null)
    {
        yield return new WaitForSeconds(delay);
        GameObject vfx = Instantiate(Resources.Load(path)) as GameObject;
        vfx.transform.parent = HudManage.mIns.VfxScene.transform;
        vfx.transform.localPosition = transform.localPosition + offSet;
        vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
        vfx.transform.localScale = UnityEngine.Vector3.one;
        yield return new WaitForSeconds(life);

        if (life != 0)
        {
            Destroy(vfx);
        }
        if (vfxCall != null && sprite)
        {
            vfxCall(sprite);
        }
    }

    /// <summary>
    /// Same as PlayVfx with an offset, but the effect's z is flattened to 0 before the offset is
    /// added.
    /// </summary>
    public IEnumerator SlectPlayVfx(string path, UnityEngine.Vector3 offSet, float life = 0.0f, float delay = 0, VfxCall vfxCall = null, UISprite sprite = null)
    {
        yield return new WaitForSeconds(delay);
        GameObject vfx = Instantiate(Resources.Load(path)) as GameObject;
        vfx.transform.parent = HudManage.mIns.VfxScene.transform;
        vfx.transform.localPosition = new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y, 0) + offSet;
        vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
        vfx.transform.localScale = UnityEngine.Vector3.one;
        yield return new WaitForSeconds(life);

        if (life != 0)
        {
            Destroy(vfx);
        }
        if (vfxCall != null && sprite)
        {
            vfxCall(sprite);
        }
    }

    /// <summary>
    /// Effect attached to the given parent at a local offset, so it follows the building. A life of
    /// 0 keeps it until something else destroys it.
    /// </summary>
    public IEnumerator PlayVfx(Transform ParentTransform, string path, UnityEngine.Vector3 offSet, float life = 0.0f)
    {
        GameObject vfx = Instantiate(Resources.Load(path)) as GameObject;
        vfx.transform.parent = ParentTransform;
        vfx.transform.localPosition = offSet;
        vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
        vfx.transform.localScale = UnityEngine.Vector3.one;

        yield return new WaitForSeconds(life);

        if (life != 0)
        {
            Destroy(vfx);
        }
    }

    /// <summary>
    /// Replaces the egg effect. The old one is destroyed first, and a new one appears only while
    /// childBuildIcon is active with sprite dragonegg5, 6 or 7, each with its own effect. Any other
    /// state leaves no egg effect.
    /// </summary>
    public IEnumerator PlayHatchVfx(Transform ParentTransform, UnityEngine.Vector3 offSet, float life = 0.0f)
    {
        string path = null;
        if (hatchVfxGo != null)
        {
            Destroy(hatchVfxGo);
        }

        if (childBuildIcon.spriteName == "dragonegg5" && childBuildIcon.gameObject.activeSelf)
        {
            path = PathString.Component_longxue_1;
        }
        else if (childBuildIcon.spriteName == "dragonegg6" && childBuildIcon.gameObject.activeSelf)
        {
            path = PathString.Component_longxue_2;
        }
        else if (childBuildIcon.spriteName == "dragonegg7" && childBuildIcon.gameObject.activeSelf)
        {
            path = PathString.Component_longxue_3;
        }

        if (path != null)
        {
            GameObject vfx = Instantiate(Resources.Load(path)) as GameObject;
            vfx.transform.parent = ParentTransform;
            vfx.transform.localPosition = offSet;
            vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
            vfx.transform.localScale = UnityEngine.Vector3.one;
            hatchVfxGo = vfx;

            yield return new WaitForSeconds(life);

            if (life != 0)
            {
                Destroy(vfx);
            }
        }
    }

    /// <summary>
    /// Like the parented PlayVfx, but the effect is remembered in vfxGo so that InitVfx can remove
    /// it when the building starts working.
    /// </summary>
    public IEnumerator PlayVfxUnfinde(Transform ParentTransform, string path, UnityEngine.Vector3 offSet, float life = 0.0f)
    {
        GameObject vfx = Instantiate(Resources.Load(path)) as GameObject;
        vfx.transform.parent = ParentTransform;
        vfx.transform.localPosition = offSet;
        vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
        vfx.transform.localScale = UnityEngine.Vector3.one;
        vfxGo = vfx;
        yield return new WaitForSeconds(life);
        if (life != 0f)
        {
            Destroy(vfx);
        }
    }

    /// <summary>
    /// Both shake helpers are started by name through InvokeRepeating and play the clip named "Take
    /// 001".
    /// </summary>
    private void PlayBaoXiangShake()
    {
        animation.Play("Take 001");
    }

    private void PlayDandanShake()
    {
        dandanAnimation.Play("Take 001");
    }

    /// <summary>
    /// Demolition sequence. It frees the cells, forces the Used state and hides the labels. A
    /// farmer is returned for a running build and another for a running upgrade. The model and icon
    /// are hidden, the destruction effect runs for time seconds, and then the component removes
    /// itself.
    /// </summary>
    private IEnumerator DestructionAfterVfx(string path, float time)
    {
        ClearMaps();
        paidState = PaidState.Purchased;
        SetTouchState(TouchState.Used);
        recordMapContainer = mapContainer; //宣布父类已经被占 重置原先位置为该位置
        CoverSceneMange.mIns.ExecuteNotMoveDelegate(this.gameObject);
        Intro(false);

        if (isBuilding)
        {
            LocalValue.mIns.currentFarmer++;
            componentBuildTimer.gameObject.SetActive(false);
        }
        if (IsUpgrading)
        {
            LocalValue.mIns.currentFarmer++;
            componentUpgrade.gameObject.SetActive(false);
        }
        prefabRoot.SetActive(false);
        Icon.gameObject.SetActive(false);
        yield return StartCoroutine(PlayVfx(path, time));
        HideMyself();
    }

    /// <summary>
    /// Same clean-up as DestructionAfterVfx, but the icon changes to the open-chest sprite and an
    /// iTween value from 1 to 0 over 0.9 seconds is requested with AlphaFadeOut as its update
    /// message. The object is removed after time seconds.
    /// </summary>
    private IEnumerator BoxDestructionAfterVfx(string path, float time)
    {
        ClearMaps();
        paidState = PaidState.Purchased;
        SetTouchState(TouchState.Used);
        recordMapContainer = mapContainer; //宣布父类已经被占 重置原先位置为该位置
        CoverSceneMange.mIns.ExecuteNotMoveDelegate(this.gameObject);
        Intro(false);

        if (isBuilding)
        {
            LocalValue.mIns.currentFarmer++;
            componentBuildTimer.gameObject.SetActive(false);
        }
        if (IsUpgrading)
        {
            LocalValue.mIns.currentFarmer++;
            componentUpgrade.gameObject.SetActive(false);
        }
        prefabRoot.SetActive(false);
        Icon.spriteName = "part_chest1open";
        Icon.MakePixelPerfect();
        iTween.ValueTo(Icon.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.9f, "onupdate", "AlphaFadeOut"));
        yield return new WaitForSeconds(time);
        HideMyself();
    }
    private void AlphaFadeOut(float val)
    {
        Icon.alpha = val;
    }
    /// <summary>
    /// Schedules one production tick after nextTime seconds, replacing any pending one. TimeOneShot
    /// does not schedule itself again; a new tick needs another BeginOrder, for example from a
    /// harvest reply.
    /// </summary>
    public void BeginOrder(int nextTime)
    {
        CancelInvoke("TimeOneShot");
        Invoke("TimeOneShot", nextTime);
    }

    /// <summary>
    /// Adds one tick of production to the stored count. The gain is raised by the stationed
    /// monsters' buffs and by an active helper. Outside the Home state, or without info, the
    /// pending tick is cancelled instead.
    /// </summary>
    private void TimeOneShot()
    {
        if (LocalValue.mIns.gameState != GameState.Home)
        {
            CancelInvoke("TimeOneShot");
            return;
        }
        if (mBuildingInfo != null)
        {
            int produce = 0;
            int creation = 0;
            int research = 0;
            // The monsters stationed here are those whose roleValue.homeID equals this buildID.
            // Their produce, creation and research buffs are summed.
            List<BuildingInfo> monsterList = LocalValue.mIns.monsterStorage.FindAll(p => p.roleValue.homeID == mBuildingInfo.buildID);
            foreach (BuildingInfo bi in monsterList)
            {
                produce += bi.BuffChangeProduce();
                creation += bi.BuffChangeCreation();
                research += bi.BuffChangeResearch();
            }

            OperateRecipe oper = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == mBuildingInfo.BuildinglistID);
            string[] pro = oper.ProduceAdd.Split(',');
            string[] cre = oper.CreationAdd.Split(',');
            string[] res = oper.ResearchAdd.Split(',');
            float percent = 0;
            string buffValue = "0";
            // An active helper adds the percentage from the recipe whose first BuffAdd field
            // equals the helper's buffID, or 0 if there is none. An expired helper is cleared.
            if (mBuildingInfo.oreHelper != null && mBuildingInfo.oreHelper.LeftTime() > 0)
            {
                OperateRecipe tempOper = LocalData.mIns.OperateRecipeList.Find(p => p.BuffAdd.Split(',')[0] == mBuildingInfo.oreHelper.buffID.ToString());
                if (tempOper != null)//读取这个小矮人为它所涨的百分比
                {
                    buffValue = tempOper.BuffAdd.Split(',')[1];
                }
                percent += float.Parse(buffValue);
            }
            else
            {
                mBuildingInfo.oreHelper = null;
            }

            // Each bonus string is "step,rate", and "-1" as the step disables it. The int division
            // runs before the multiply: with "10,0.05" and a produce sum of 25, 25/10 = 2 and 2 ×
            // 0.05 = 0.1, so a GoldGain of 100 adds 110.
            if (pro[0] != "-1")
            {
                percent += produce / (int.Parse(pro[0])) * float.Parse(pro[1]);
            }

            if (cre[0] != "-1")
            {
                percent += creation / (int.Parse(cre[0])) * float.Parse(cre[1]);
            }
            if (res[0] != "-1")
            {
                percent += research / (int.Parse(res[0])) * float.Parse(res[1]);
            }
            // Only the first positive gain among gold, iron and magic is credited, and the
            // resCount setter clamps it to resMaxCount.
            if (oper.GoldGain > 0)
            {
                resCount += (int)(oper.GoldGain * (1f + percent));
            }
            else if (oper.IronGain > 0)
            {
                resCount += (int)(oper.IronGain * (1f + percent));
            }
            else if (oper.MagicGain > 0)
            {
                resCount += (int)(oper.MagicGain * (1f + percent));
            }
        }
        else
        {
            CancelInvoke("TimeOneShot");
        }
    }

    /// <summary>
    /// Shows or hides the name and level labels. The label group sits above the top arrow: 50
    /// higher for normal buildings, at arrow height for type 8 (which has no level text), or at the
    /// model's HeadTransform for type 6 if one is found. Its z is zeroed at the end.
    /// </summary>
    private void Intro(bool state)
    {
        if (state)
        {
            name.gameObject.SetActive(true);
            lv.gameObject.SetActive(true);
            name.text = MLocalization.instance.Get(mBuildingInfo.BuildingName);

            if (mBuildingInfo.BuildingType != 6)
            {
                if (mBuildingInfo.BuildingType == 8)
                {
                    lv.gameObject.SetActive(false);
                    name.cachedTransform.parent.transform.localPosition = arrow[0].to + new Vector3(0, 0, -100);//建筑名称
                }
                else
                {
                    lv.text = string.Format(MLocalization.instance.Get("ui_select_10001"), mBuildingInfo.BuildingLevel);
                    name.cachedTransform.parent.transform.localPosition = arrow[0].to + new Vector3(0, 50, -100);//建筑名称
                }
            }
            else
            {
                // Monsters show their own Level, while buildings show BuildingLevel in the same
                // localized format.
                lv.text = string.Format(MLocalization.instance.Get("ui_select_10001"), mBuildingInfo.Level);
                if (HeadTransform != null)
                {
                    name.cachedTransform.parent.transform.localPosition = HeadTransform.transform.localPosition + new Vector3(0, 0, GameController.mIns.forefront);
                }
                else
                {
                    HeadTransform = MMtool.FindInChilds(gameObject, "HeadTransform");
                    if (HeadTransform != null)
                    {
                        name.cachedTransform.parent.transform.localPosition = HeadTransform.transform.localPosition + new Vector3(0, 0, GameController.mIns.forefront);
                    }
                    else
                    {
                        name.cachedTransform.parent.transform.localPosition = arrow[0].to + new Vector3(0, 50, -300);//建筑名称
                        Debug.Log("没有头节点");
                    }
                }
            }

            name.cachedTransform.parent.transform.localPosition = Vector3.Scale(name.cachedTransform.parent.transform.localPosition, new Vector3(1, 1, 0));
        }
        else
        {
            name.gameObject.SetActive(false);
            lv.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the evolution marker when MonsterEvolutionLevel is true, at the head position or 50
    /// above the top arrow if there is no head. The z offset applies only while the object's parent
    /// is named "BuildComponents".
    /// </summary>
    public void EvolutionIcon()
    {
        int forefront = 0;
        if (this.transform.parent.gameObject.name.Equals("BuildComponents"))
        {
            forefront = GameController.mIns.forefront;
        }

        if (mBuildingInfo.MonsterEvolutionLevel())
        {
            evolution.gameObject.SetActive(true);
            if (HeadTransform != null)
            {
                evolution.cachedTransform.parent.transform.localPosition = new Vector3(HeadTransform.transform.localPosition.x, HeadTransform.transform.localPosition.y, forefront);
            }
            else
            {
                HeadTransform = MMtool.FindInChilds(gameObject, "HeadTransform");
                if (HeadTransform != null)
                {
                    evolution.cachedTransform.parent.transform.localPosition = new Vector3(HeadTransform.transform.localPosition.x, HeadTransform.transform.localPosition.y, forefront);
                }
                else
                {
                    evolution.cachedTransform.parent.transform.localPosition = arrow[0].to + new Vector3(0, 50, forefront);//建筑名称
                    Debug.Log("没有头节点");
                }
            }
        }
        else
        {
            evolution.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Updates the visuals for the current touch state. Moving and Attach bring the building
    /// forward via HightLight, with the collider centre at z −100. Moving always shows the frame
    /// and hides the labels and detail grid. Attach shows the frame only where canDrop is true, the
    /// labels always, and the grid for paid, droppable buildings. Used hides the overlays and,
    /// unless told not to, sends the building back through NotHightLight.
    /// </summary>
    public void WidgetStateUpdate(bool hideRoundBatton = true)
    {
        if (GetTouchState() == TouchState.Moving)
        {
            HightLight();
            collider.center = new Vector3(0, 0, -100);
            if (mBuildingInfo.BuildingType != 6)
            {
                AttackBackGround.gameObject.SetActive(false);
            }
            else
            {
                AttackBackGround.gameObject.SetActive(true);
            }
            BackGround.enabled = true;
            Arrow.SetActive(true);
            if (paidState == PaidState.NotPaid)
            {
                Button.SetActive(true);
            }
            else
            {
                Button.SetActive(false);
            }
            CompDetailGridContoller.mIns.Hide();
            Intro(false);
        }
        else if (GetTouchState() == TouchState.Attach)
        {
            HightLight();
            collider.center = new Vector3(0, 0, -100);
            if (canDrop)
            {
                BackGround.enabled = true;
            }
            if (mBuildingInfo.BuildingType != 6)
            {
                AttackBackGround.gameObject.SetActive(false);
            }
            else
            {
                AttackBackGround.gameObject.SetActive(true);
            }
            Arrow.SetActive(true);
            // icon.spriteName 显怪物的信, 农场是也可以是LocalValue.mIns.workingCompDic这个普查东西看见不见
            if (paidState == PaidState.Purchased && canDrop)
            {
                UpdateCompDetailGridContoller();
            }
            Intro(true);
        }
        else if (GetTouchState() == TouchState.Used)
        {
            if (hideRoundBatton)
            {
                NotHightLight();
            }
            if (!IsDragon())
            {
                collider.center = new Vector3(0, 0, 0);
            }
            // Whatever the branch above chose, the collider centre ends at (0, 0, −2) in the Used
            // state.
            collider.center = new Vector3(0, 0, -2);

            BackGround.enabled = false;
            AttackBackGround.gameObject.SetActive(false);
            Arrow.SetActive(false);
            Button.SetActive(false);
            Intro(false);
        }
    }

    /// <summary>
    /// A null role counts as true. Otherwise only RoleIDs from 20001 to 29999 count.
    /// </summary>
    public bool IsDragon()
    {
        if (mBuildingInfo.role == null)
        {
            return true;
        }

        return mBuildingInfo.role.RoleID >= 20001 && mBuildingInfo.role.RoleID <= 29999;
    }

    public void RestNormalIcon()
    {
        Icon.spriteName = mBuildingInfo.Icon; //这个key取自这个建筑的keyID 从config取json数据
        Icon.MakePixelPerfect();
    }

    /// <summary>
    /// Reparents the building onto moveCompPanel with its z flattened. The frame and range circle
    /// are pushed to z 8100, the evolution marker, floating icon tween and production bar are set
    /// to z 0, and the effects' render queue is raised to 3300. Type-10 buildings stay where they
    /// are.
    /// </summary>
    public void HightLight()
    {
        if (mBuildingInfo.BuildingType != 10)
        {
            transform.parent = HudManage.mIns.moveCompPanel.transform;
            transform.localPosition = Vector3.Scale(transform.localPosition, new Vector3(1, 1, 0));
            BackGround.transform.localPosition = new Vector3(BackGround.transform.localPosition.x, BackGround.transform.localPosition.y, 8100);
            AttackBackGround.transform.localPosition = new Vector3(AttackBackGround.transform.localPosition.x, AttackBackGround.transform.localPosition.y, 8100);
            evolution.cachedTransform.parent.transform.localPosition = new Vector3(evolution.cachedTransform.parent.transform.localPosition.x, evolution.cachedTransform.parent.transform.localPosition.y, 0);//建筑名称
            NGUITools.MarkParentAsChanged(gameObject);
            if (spriteResType != null)
            {
                spriteResType.GetComponent<TweenPosition>().from = new Vector3(0, 82, 0);
                spriteResType.GetComponent<TweenPosition>().to = new Vector3(0, 100, 0);
            }
            if (produceTimer != null)
            {
                produceTimer.transform.localPosition = new UnityEngine.Vector3(arrow[0].to.x, arrow[0].to.y, 0);
            }
            MaterialRenderQuene(Vfx.transform, 3300);
            NGUITools.MarkParentAsChanged(gameObject);
        }
    }

    /// <summary>
    /// Reverses HightLight: the building goes back under CoverScene, its overlays go to z −8100,
    /// the effects return to render queue 3000, and the detail grid is hidden.
    /// </summary>
    public void NotHightLight()
    {
        if (mBuildingInfo.BuildingType != 10)
        {
            transform.parent = HudManage.mIns.CoverScene.transform;
            transform.localPosition = Vector3.Scale(transform.localPosition, new Vector3(1, 1, 0));
            BackGround.transform.localPosition = new Vector3(BackGround.transform.localPosition.x, BackGround.transform.localPosition.y, 0);
            AttackBackGround.transform.localPosition = new Vector3(AttackBackGround.transform.localPosition.x, AttackBackGround.transform.localPosition.y, 0);
            evolution.cachedTransform.parent.transform.localPosition = new Vector3(evolution.cachedTransform.parent.transform.localPosition.x, evolution.cachedTransform.parent.transform.localPosition.y, -8100);//建筑名称
            NGUITools.MarkParentAsChanged(gameObject);
            if (spriteResType != null)
            {
                spriteResType.GetComponent<TweenPosition>().from = new Vector3(0, 82, -8100);  //我平时不用配buildcompent的z；
                spriteResType.GetComponent<TweenPosition>().to = new Vector3(0, 100, -8100); //这里配置就决定了z的轴相交的位置
            }
            if (produceTimer != null)
            {
                produceTimer.transform.localPosition = new UnityEngine.Vector3(arrow[0].to.x, arrow[0].to.y, -8100);
            }
            MaterialRenderQuene(Vfx.transform, 3000);
            CompDetailGridContoller.mIns.Hide();
            NGUITools.MarkParentAsChanged(gameObject);
        }

    }

    /// <summary>
    /// Sets the queue on the renderers' shared materials, so every object using those materials is
    /// drawn in the new queue as well.
    /// </summary>
    public void MaterialRenderQuene(Transform t, int layer)
    {
        MMtool.TraverseAllChilds(t, (Transform childTransform) =>
        {
            Renderer render = childTransform.renderer;
            if (render != null)
            {
                foreach (Material material in render.sharedMaterials)
                {
                    material.renderQueue = layer;
                }
            }
        });
    }

    /// <summary>
    /// Starts an upgrade. Only msgid "200" charges the cost through Purchase, records the start
    /// time, sets the remaining time to CDtime and starts the countdown that ends in UpgradeEnd.
    /// </summary>
    public void Upgrade()
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        hashtable.Add("id", mBuildingInfo.buildID);
        WebServer.mIns.LoadDBCode("build", "update", hashtable, (string val) =>
            {
                Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                if (output.ContainsKey("msgid"))
                {
                    string msgid = output["msgid"].ToString();
                    if (msgid != "200")
                    {
                        DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                    }
                    else
                    {
                        IsUpgrading = true;
                        LocalValue.mIns.Purchase(true, mBuildingInfo, gameObject.transform.localPosition);
                        mBuildingInfo.recodUpgradeTime = (int)Time.realtimeSinceStartup;
                        mBuildingInfo.RemainUpgradeTime = mBuildingInfo.CDtime;
                        componentUpgrade.UpgradeBeginTimer(mBuildingInfo, "finish", UpgradeEnd);

                        UpdateCompDetailGridContoller();
                    }
                }
            }
        );

    }

    /// <summary>
    /// Completion of an upgrade. It moves to the next level via UpdateBuilding, plays the level-up
    /// effect after 0.4 seconds and refreshes the shared Hatch info. A type-4 building also becomes
    /// heartBuilding and drags every flagged building to the matching level.
    /// </summary>
    public void UpgradeEnd(GameObject go)
    {
        AudioManager.mIns.PlaySound(ESoundName.sound_part014);
        UpdateBuilding(); //隐忧：当前1是刚好下一个就是2，那如果跳不是1线性的呢
        if (mBuildingInfo.BuildingType == 4)
        { //这里主要是卡了这个心 钢需求才会进度 是因为没有mbuilding 原名字 后来直接根据这名字 就直接找到当前等级的tile 然后就一切OK
            LocalValue.mIns.heartBuilding = mBuildingInfo;
            BuildComponentList.FindAll(p => p.IsBuildingLevelnot()).ForEach(p => { p.AutoUpdateBuilding(); });
        }

        if (mBuildingInfo.BuildingType == 10)
        {
            LocalValue.mIns.Hatch = mBuildingInfo;
        }
        IsUpgrading = false;
        if (BackGround.enabled)
        {
            UpdateCompDetailGridContoller();
        }
        StartCoroutine(PlayLevelUp(PathString.Component_Levelup_scale, 0.4f));
        // In guide mode, when the first pending mission is 1304, the guide arrow is hidden,
        // tutorial 1306 is opened if it exists and the first mission is skipped and removed.
        if (LocalValue.mIns.guideState == GuideState.Guide && LocalValue.mIns.missionValue.Count > 0 && LocalValue.mIns.missionValue[0].ID == 1304)
        {
            ArrowController.mIns.Hide();
            Mission mission = LocalData.mIns.mission.Find(p => p.TutorialId == 1306);
            if (mission != null)
            {
                MissionManager.mIns.OpenMission(mission, false);
            }
            MissionManager.mIns.JumpMission(LocalValue.mIns.missionValue[0].ID);
            LocalValue.mIns.missionValue.Remove(LocalValue.mIns.missionValue[0]);
        }
    }

    /// <summary>
    /// The gem price comes from the remaining upgrade seconds. The confirm dialog appears only if
    /// time remains and GemCanBuyWithDialog accepts the price.
    /// </summary>
    public void UpgradSpeedUp()
    {
        int cost = LocalValue.mIns.DiamonCost((int)componentUpgrade.Countdown);
        if (componentUpgrade.Countdown > 0 && LocalValue.mIns.GemCanBuyWithDialog(cost))
        {
            DialogController.mIns.DialogControllerShow(10005, UpgradSpeedUpEnd, null, null, cost, ItemType.Gem);
        }
    }

    /// <summary>
    /// The price is computed again when the dialog is confirmed, since the countdown has kept
    /// running. The same amount is sent and, on msgid "200", taken from the gems as a negative
    /// fifth argument to ReapAndPay.
    /// </summary>
    private void UpgradSpeedUpEnd(Hashtable hashtable)
    {
        Hashtable ht = new Hashtable();
        ht.Add("userid", LocalValue.mIns.playerID);
        ht.Add("id", mBuildingInfo.buildID);
        int cost = LocalValue.mIns.DiamonCost((int)componentUpgrade.Countdown);
        ht.Add("diamond", cost);
        WebServer.mIns.LoadDBCode("build", "fastFinish", ht, (string val) =>
                                  {
                                      Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                                      if (output.ContainsKey("msgid"))
                                      {
                                          print(val);
                                          string msgid = output["msgid"].ToString();
                                          if (msgid != "200")
                                          {
                                              DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                                          }
                                          else
                                          {
                                              StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, 0, 0, 0, -cost));
                                              componentUpgrade.FastEnd();
                                              IsUpgrading = false;
                                              UpdateCompDetailGridContoller();
                                          }
                                      }
                                  });
    }

    /// <summary>
    /// Unlike the upgrade version, only the remaining time is checked before the dialog opens.
    /// </summary>
    public void BuildingSpeedUp()
    {
        if (componentBuildTimer.Countdown > 0)
        {
            DialogController.mIns.DialogControllerShow(10005, BuildingSpeedUpEnd, null, null, LocalValue.mIns.DiamonCost((int)componentBuildTimer.Countdown), ItemType.Gem);
        }
    }

    /// <summary>
    /// Checks again that build time remains when the dialog is confirmed. The deducted amount is
    /// computed from the countdown at the moment the reply is handled.
    /// </summary>
    public void BuildingSpeedUpEnd(Hashtable hashtable)
    {
        if (componentBuildTimer.Countdown > 0)
        {
            Hashtable ht = new Hashtable();
            ht.Add("userid", LocalValue.mIns.playerID);
            ht.Add("id", mBuildingInfo.buildID);
            ht.Add("diamond", LocalValue.mIns.DiamonCost((int)componentBuildTimer.Countdown));
            WebServer.mIns.LoadDBCode("build", "fastFinish", ht, (string val) =>
                                      {
                                          Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                                          if (output.ContainsKey("msgid"))
                                          {
                                              string msgid = output["msgid"].ToString();
                                              if (msgid != "200")
                                              {
                                                  DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                                              }
                                              else
                                              {
                                                  StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, 0, 0, 0, -LocalValue.mIns.DiamonCost((int)componentBuildTimer.Countdown)));
                                                  componentBuildTimer.FastEnd();
                                                  isBuilding = false; //这个显示了这个building正在建立中
                                                  UpdateCompDetailGridContoller();
                                              }
                                          }
                                      });
        }
    }

    public void Destruction()
    {
        DialogController.mIns.DialogControllerShow(10006, DestructionEnd, null, null, 0, ItemType.Gem);
    }

    /// <summary>
    /// Sends the delete request. Only msgid "200" plays the sound and runs the demolition sequence,
    /// which removes the component after 1 second.
    /// </summary>
    public void DestructionEnd(Hashtable hashtable)
    {
        Hashtable ht = new Hashtable();
        ht.Add("userid", LocalValue.mIns.playerID);
        ht.Add("id", mBuildingInfo.buildID);
        WebServer.mIns.LoadDBCode("build", "delete", ht, (string val) =>
        {
            Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
            if (output.ContainsKey("msgid"))
            {
                string msgid = output["msgid"].ToString();
                if (msgid != "200")
                {
                    DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                }
                else
                {
                    AudioManager.mIns.PlaySound(ESoundName.sound_part011);
                    StartCoroutine(DestructionAfterVfx(PathString.Component_Destruct, 1f));
                }
            }
        });
    }

    public void CancelUpgrade()
    {
        DialogController.mIns.DialogControllerShow(10004, CancelUpgradeEnd, null, null, 0, ItemType.Gem);
    }

    /// <summary>
    /// Cancels a running upgrade. On msgid "200", half of each requirement is refunded, with
    /// &gt;&gt;1 rounding down: a GoldRequire of 1500 returns 750, and 1001 returns 500. The refund
    /// happens only if the component still counts as upgrading.
    /// </summary>
    public void CancelUpgradeEnd(Hashtable hashtable)
    {

        Hashtable ht = new Hashtable();
        ht.Add("userid", LocalValue.mIns.playerID);
        ht.Add("id", mBuildingInfo.buildID);
        WebServer.mIns.LoadDBCode("build", "cancel", ht, (string val) =>
        {
            Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
            if (output.ContainsKey("msgid"))
            {
                string msgid = output["msgid"].ToString();
                if (msgid != "200")
                {
                    DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
                }
                else
                {
                    if (IsUpgrading)
                    {

                        componentUpgrade.CancelBuild();
                        IsUpgrading = false;
                        StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, mBuildingInfo.GoldRequire >> 1, mBuildingInfo.OreRequire >> 1
                               , mBuildingInfo.SpringRequire >> 1, mBuildingInfo.GemRequire >> 1));
                        UpdateCompDetailGridContoller();

                    }
                }
            }
        });
    }

    public void CancelBuilt()
    {
        DialogController.mIns.DialogControllerShow(10004, CancelBuiltEnd, null, null, 0, ItemType.Gem);
    }

    /// <summary>
    /// The reply is handled in a coroutine so that the component can wait for the refund animation
    /// before removing itself.
    /// </summary>
    public void CancelBuiltEnd(Hashtable hashtable)
    {
        Hashtable ht = new Hashtable();
        ht.Add("userid", LocalValue.mIns.playerID);
        ht.Add("id", mBuildingInfo.buildID);
        WebServer.mIns.LoadDBCode("build", "cancel", ht, (string val) =>
        {
            StartCoroutine(CancelBuiltEnd(val));
        });
    }

    /// <summary>
    /// Cancels construction. On msgid "200", a building under construction returns its farmer,
    /// hides its selection widgets, refunds half of each requirement (rounded down) and then
    /// removes itself. A building that is no longer under construction is left as it is.
    /// </summary>
    IEnumerator CancelBuiltEnd(string val)
    {
        Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
        if (output.ContainsKey("msgid"))
        {
            string msgid = output["msgid"].ToString();

            if (msgid != "200")
            {
                DialogController.mIns.DialogControllerShow(msgid, null, null, null, 0, ItemType.Gem);
            }
            else
            {
                if (isBuilding)
                {
                    LocalValue.mIns.currentFarmer++;
                    BackGround.enabled = false;
                    Arrow.SetActive(false);
                    Button.SetActive(false);
                    CompDetailGridContoller.mIns.Hide();
                    Intro(false);
                    yield return StartCoroutine(LocalValue.mIns.ReapAndPay(false, gameObject.transform.localPosition, 
                                                                           mBuildingInfo.GoldRequire >> 1, 
                                                                           mBuildingInfo.OreRequire >> 1, 
                                                                           mBuildingInfo.SpringRequire >> 1, 
                                                                           mBuildingInfo.GemRequire >> 1));
                    HideMyself();
                }
            }
        }
    }
    //true表示已经拆除或者建造成功就销毁
    public void DestroyShow()
    {
        Icon.spriteName = mBuildingInfo.IconDestroy;
        Icon.MakePixelPerfect();

        if (Vfx.transform.childCount > 0)
        {
            Destroy(Vfx.transform.GetChild(0).gameObject);
        }

        if (mBuildingInfo.BuildingType == 4)
        {
            BattleManager.mIns.ShakeCamera(); //炸我的家我要抖动!
        }
    }

    /// <summary>
    /// Runs the same demolition sequence as a confirmed delete, without any server request.
    /// </summary>
    public void MonsterRecall()
    {
        Debug.Log("销毁不在组件中的怪物");
        StartCoroutine(DestructionAfterVfx(PathString.Component_Destruct, 1f));
    }

    /// <summary>
    /// Fits the box collider to the frame's drawn rectangle at z 9. Dimensions (−64, −48, 64, 48)
    /// give a centre of (0, 0, 9) and a size of 128 by 96.
    /// </summary>
    public void ResizeBoxCollider()
    {
        Vector4 drawRect = BackGround.drawingDimensions;
        collider.center = new Vector3((drawRect.x + drawRect.z) * 0.5f, (drawRect.y + drawRect.w) * 0.5f, 9);
        collider.size = new Vector3(drawRect.z - drawRect.x, drawRect.w - drawRect.y);
    }

    /// <summary>
    /// Returns the farmer to the "Pool" pool only while it is active in the hierarchy.
    /// </summary>
    public void ClearFarmer()
    {
        if (farmer && farmer.gameObject.activeInHierarchy)
        {
            PoolManager.Pools["Pool"].Despawn(farmer);
        }
    }

    /// <summary>
    /// Level-up feedback for a monster: a sound, a 2-second effect, refreshed labels while
    /// selected, the evolution marker and the round-button grid.
    /// </summary>
    public void UpdateMonster()
    {
        AudioManager.mIns.PlaySound(ESoundName.sound_monster004);
        StartCoroutine(PlayVfx(PathString.Component_Upgrade, 2f));
        if (BackGround.enabled)
        {
            Intro(true);
        }
        EvolutionIcon();
        UpdateCompDetailGridContoller();
    }

    /// <summary>
    /// Replaces the monster model with the one for the current RoleInfo and notifies onModelChange
    /// before the head is looked up again. The labels and marker move to the new head, and an
    /// effect sized by RolePlace plays.
    /// </summary>
    public void MonsterEvolution()
    {
        AudioManager.mIns.PlaySound(ESoundName.sound_monster005);
        if (monsterModel != null)
        {
            Destroy(monsterModel);
        }
        monsterModel = NGUITools.AddChild(prefabRoot, Resources.Load("Monster/" + RoleInfo.RoleRes) as GameObject);
        monsterModel.transform.localPosition = monsterModelOffset;
        Monster monster = monsterModel.GetComponent<Monster>();
        if (onModelChange != null)
        {
            onModelChange(monster);
        }
        if (monster != null)
        {
            monster.SetShadow(this.transform, monsterModel.transform.position);
        }
        HeadTransform = MMtool.FindInChilds(gameObject, "HeadTransform");
        if (BackGround.enabled)
        {
            Intro(true);
        }
        EvolutionIcon();

        if (RoleInfo.RolePlace == "1|1")
        {
            StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp, Vector3.zero, 2f));
        }
        else if (RoleInfo.RolePlace == "2|2")
        {
            StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp2, Vector3.zero, 2f));
        }
        else
        {
            StartCoroutine(SlectPlayVfx(PathString.Component_LevelUp3, Vector3.zero, 2f));
        }

        UpdateCompDetailGridContoller();
    }

    /// <summary>
    /// Asks the detail grid to rebuild its round buttons for this building. The other references
    /// are passed as null.
    /// </summary>
    public void UpdateCompDetailGridContoller() //更新一定会走这个 较少AddComponent 非必要的逻辑
    {
        Map map = null;
        BuildComponent bc = this;
        RoleValue roleValue = null;
        BuildingInfo buildInfo = null;
        CompDetailGridContoller.mIns.ShowRoundButton(ref map, ref bc, ref roleValue, ref buildInfo);
    }

    public bool IsOperateBuild()
    {
        return mBuildingInfo.IsOperateBuild();
    }

    public bool IsBuildingLevelnot()
    {
        return mBuildingInfo.IsBuildingLevelnot();
    }

    /// <summary>
    /// Only in the Home state: a finished job hides the progress bar and shows the product icon. A
    /// running job shows the bar and schedules the icon for when the job's remaining time has
    /// passed. A building with no job hides the floating icon.
    /// </summary>
    public void SetOperatingSprite()
    {
        if (LocalValue.mIns.gameState == GameState.Home)
        {
            if (LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.buildID))
            {
                WorkingComp wc = LocalValue.mIns.workingCompDic[mBuildingInfo.buildID];
                if (wc.IsWorkingEnd())
                {
                    if (produceTimer != null)
                    {
                        produceTimer.gameObject.SetActive(false);
                    }
                    PopWorkingEndSpriteShow();
                }
                else
                {
                    PopWorkingBar(wc);
                    Invoke("PopWorkingEndSpriteShow", wc.LeftWorkingTime());
                }
            }
            else if (spriteResType)
            {
                spriteResType.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Creates the bar on first use. Its z is 0 while the building is highlighted under
    /// moveCompPanel and −8100 otherwise, matching HightLight and NotHightLight. Each call starts
    /// another refresh coroutine.
    /// </summary>
    public void PopWorkingBar(WorkingComp wc)
    {
        if (produceTimer == null)
        {
            GameObject timer = NGUITools.AddChild(this.gameObject, HudManage.mIns.produceTimer);
            produceTimer = timer.GetComponent<ProduceTimer>();
            if (this.gameObject.transform.IsChildOf(HudManage.mIns.moveCompPanel.transform))
            {
                produceTimer.transform.localPosition = new UnityEngine.Vector3(arrow[0].to.x, arrow[0].to.y, 0);
            }
            else
            {
                produceTimer.transform.localPosition = new UnityEngine.Vector3(arrow[0].to.x, arrow[0].to.y, -8100);
            }

        }
        produceTimer.uislider.value = wc.LeftTimeRate();
        produceTimer.icon.spriteName = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == wc.productID.ToString()).ProductIcon;
        StartCoroutine(UpdateProduceTimer(wc));
        produceTimer.gameObject.SetActive(true);//时间进度条
    }

    /// <summary>
    /// Refreshes the bar once per second while the job runs, then hides it.
    /// </summary>
    public IEnumerator UpdateProduceTimer(WorkingComp wc)
    {
        while (wc.IsWorking())
        {
            produceTimer.uislider.value = wc.LeftTimeRate();
            yield return new WaitForSeconds(1);
        }
        if (produceTimer != null)
        {
            produceTimer.gameObject.SetActive(false);
        }
        yield return null;
    }

    /// <summary>
    /// Shows the floating icon with the current job's product icon. If the icon is created here,
    /// its click goes to Click. Its tween z is matched to the building's layer like the progress
    /// bar.
    /// </summary>
    public void PopWorkingEndSpriteShow()
    {
        if (LocalValue.mIns.gameState == GameState.Home)
        {
            if (spriteResType == null)
            {
                spriteResType = Instantiate(Resources.Load("Compnent/SpriteResType")) as GameObject;
                UIEventListener.Get(spriteResType).onClick += Click;
            }
            else
            {
                spriteResType.SetActive(true);
            }
            spriteResType.transform.parent = this.transform;
            spriteResType.transform.localPosition = this.gameObject.transform.localPosition + new UnityEngine.Vector3(0, 85, GameController.mIns.forefront);
            spriteResType.transform.localEulerAngles = UnityEngine.Vector3.zero;
            spriteResType.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            UISprite sprite = spriteResType.GetComponent<UISprite>();
            sprite.spriteName = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].productID).ProductIcon;
            sprite.MakePixelPerfect();
            TweenPosition tp = spriteResType.GetComponent<TweenPosition>();
            if (this.gameObject.transform.IsChildOf(HudManage.mIns.moveCompPanel.transform))
            {
                tp.to = new UnityEngine.Vector3(tp.to.x, tp.to.y, 0);
                tp.from = new UnityEngine.Vector3(tp.from.x, tp.from.y, 0);
            }
            else
            {
                tp.from = new UnityEngine.Vector3(tp.from.x, tp.from.y, GameController.mIns.forefront);
                tp.to = new UnityEngine.Vector3(tp.to.x, tp.to.y, GameController.mIns.forefront);
            }
        }
    }

    /// <summary>
    /// Collects a finished job through the produce finish request. Only a message whose megContext
    /// is "Success" adds any item, updates the levels and experience of existing monsters, stores
    /// new monsters, pays gold, iron and power, shows the reward popup, removes the job and runs
    /// the callback. Another message with a msgid only shows its dialog.
    /// </summary>
    public void OperatingClick(OperatingClickCall call)
    {
        if (LocalValue.mIns.workingCompDic.ContainsKey(mBuildingInfo.buildID) && LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].IsWorkingEnd())
        {
            Hashtable ht = new Hashtable();
            ht.Add("userid", LocalValue.mIns.playerID);
            ht.Add("buildid", mBuildingInfo.buildID);
            WebServer.mIns.LoadDBCode("produce", "finish", ht, (string val) =>
                                      {
                                          Dictionary<string, object> dicProp = null;
                                          List<HeroOrMonsterAwardValue> mstAwardList = new List<HeroOrMonsterAwardValue>();
                                          Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
                                          if (output.ContainsKey("message"))
                                          {
                                              // The nested objects are serialized and parsed again
                                              // to turn them into string-keyed dictionaries.
                                              string message = JsonWriter.Serialize(output["message"]);
                                              Dictionary<string, object> monsterMessage = JsonReader.Deserialize<Dictionary<string, object>>(message);
                                              if (monsterMessage.ContainsKey("megContext") && monsterMessage["megContext"].Equals("Success"))
                                              {
                                                  if (output.ContainsKey("bonus"))
                                                  {
                                                      string bonus = JsonWriter.Serialize(output["bonus"]);
                                                      Dictionary<string, object> bonusTemp = JsonReader.Deserialize<Dictionary<string, object>>(bonus);
                                                      if (bonusTemp.ContainsKey("item"))
                                                      {
                                                          string bonusItem = JsonWriter.Serialize(bonusTemp["item"]);
                                                          Dictionary<string, object> bonusItemTemp = JsonReader.Deserialize<Dictionary<string, object>>(bonusItem);
                                                          dicProp = bonusItemTemp;
                                                          LocalValue.mIns.AddProp(bonusItemTemp["ItemID"].ToString(), int.Parse(bonusItemTemp["Num"].ToString()));
                                                      }

                                                      bool isLevelUp = false;
                                                      if (bonusTemp.ContainsKey("monsters"))
                                                      {
                                                          string monsters = JsonWriter.Serialize(bonusTemp["monsters"]);
                                                          Dictionary<string, object>[] monstersSecond = JsonReader.Deserialize<Dictionary<string, object>[]>(monsters);
                                                          List<BuildingInfo> preMonsterStorage = new List<BuildingInfo>();
                                                          List<BuildingInfo> postMonsterStorage = new List<BuildingInfo>();
                                                          for (int i = 0; i < monstersSecond.Length; i++)
                                                          {
                                                              BuildingInfo bi = LocalValue.mIns.monsterStorage.Find(p => p.buildID == int.Parse(monstersSecond[i]["OwnID"].ToString()));
                                                              preMonsterStorage.Add(bi.getShallowCopy());
                                                              int lv = int.Parse(monstersSecond[i]["RoleLevel"].ToString());
                                                              // A level that differs from the stored one marks the
                                                              // batch as a level-up for the smithy view, if that
                                                              // view is open.
                                                              if (lv != bi.Level)
                                                              {
                                                                  isLevelUp = true;
                                                              }

                                                              bi.Level = lv;
                                                              bi.roleValue.RoleExpCurr = int.Parse(monstersSecond[i]["RoleExpCurr"].ToString());
                                                              postMonsterStorage.Add(bi.getCopy());
                                                          }

                                                          if (SmithyManage.mIns != null && SmithyManage.mIns.gameObject.activeSelf)
                                                          {
                                                              SmithyManage.mIns.UpdateMonsterUpgrade(isLevelUp);
                                                          }
                                                      }

                                                      if (bonusTemp.ContainsKey("newMonster"))
                                                      {
                                                          string newMonsters = JsonWriter.Serialize(bonusTemp["newMonster"]);
                                                          Dictionary<string, object>[] newMonstersSecond = JsonReader.Deserialize<Dictionary<string, object>[]>(newMonsters);
                                                          for (int i = 0; i < newMonstersSecond.Length; i++)
                                                          {
                                                              BuildingInfo bi = LocalValue.mIns.monsterStorage.Find(p => p.buildID == int.Parse(newMonstersSecond[i]["OwnID"].ToString()));
                                                              int monsterRoleID = int.Parse(newMonstersSecond[i]["RoleID"].ToString());
                                                              int monsterRoleLevel = int.Parse(newMonstersSecond[i]["RoleLevel"].ToString());
                                                              string monsterOwnID = newMonstersSecond[i]["OwnID"].ToString();
                                                              int monsterPassiveSkill = int.Parse(newMonstersSecond[i]["RolePassiveSkill1"].ToString());
                                                              int monsterPassiveSkillLevel = int.Parse(newMonstersSecond[i]["RolePassiveSkill1Level"].ToString());
                                                              int monsterRoleExpCurr = int.Parse(newMonstersSecond[i]["RoleExpCurr"].ToString());
                                                              float monsterRoleFood = float.Parse(newMonstersSecond[i]["RoleFood"].ToString());
                                                              int monsterRoleSpecialSkillLevel = int.Parse(newMonstersSecond[i]["RoleSpecialSkillLevel"].ToString());
                                                              float monsterRoleStarvation = 0.0f;
                                                              int monsterRoleHpValue = int.Parse(newMonstersSecond[i]["RoleHpValue"].ToString());
                                                              int monsterRoleAttackValue = int.Parse(newMonstersSecond[i]["RoleAttackValue"].ToString());
                                                              int monsterRoleDefenseValue = int.Parse(newMonstersSecond[i]["RoleDefenseValue"].ToString());
                                                              int monsterRoleProduceValue = int.Parse(newMonstersSecond[i]["RoleProduceValue"].ToString());
                                                              int monsterRoleResearchValue = int.Parse(newMonstersSecond[i]["RoleResearchValue"].ToString());
                                                              int monsterRoleCreationValue = int.Parse(newMonstersSecond[i]["RoleCreationValue"].ToString());
                                                              int monsterBuildId = int.Parse(newMonstersSecond[i]["BuildID"].ToString());

                                                              RoleValue roleValue = new RoleValue(monsterBuildId, monsterRoleID, monsterOwnID, monsterRoleLevel, monsterPassiveSkill,
                                                                                                  monsterPassiveSkillLevel, monsterRoleSpecialSkillLevel, monsterRoleExpCurr, monsterRoleFood,
                                                                                                  monsterRoleStarvation, monsterRoleHpValue, monsterRoleAttackValue, monsterRoleDefenseValue,
                                                                                                  monsterRoleProduceValue, monsterRoleResearchValue, monsterRoleCreationValue
                                                                                                 );
                                                              // Each new monster is built from the server fields
                                                              // with its starvation set to 0, added to
                                                              // monsterStorage and listed as a type-1 award for
                                                              // the reward popup.
                                                              BuildingInfo newBuildingInfo = new BuildingInfo(roleValue);
                                                              LocalValue.mIns.monsterStorage.Add(newBuildingInfo);
                                                              HeroOrMonsterAwardValue mstAward = new HeroOrMonsterAwardValue();
                                                              mstAward.id = monsterRoleID;
                                                              mstAward.Type = 1;
                                                              mstAwardList.Add(mstAward);
                                                          }
                                                      }
                                                      StartCoroutine(PlayVfx(PathString.Component_ShouRecipe, 2f));

                                                      // 大餐钱粮resources
                                                      LocalValue.mIns.ReapAndPay(int.Parse(bonusTemp["GoldEtc"].ToString()), 
                                                                                 int.Parse(bonusTemp["IronEtc"].ToString()), 
                                                                                 int.Parse(bonusTemp["PowerEtc"].ToString()), 0);

                                                      RewardController.mIns.RewardShow(int.Parse(bonusTemp["DiamondEtc"].ToString()), 
                                                                                       int.Parse(bonusTemp["GoldEtc"].ToString()), 
                                                                                       int.Parse(bonusTemp["IronEtc"].ToString()), 
                                                                                       int.Parse(bonusTemp["PowerEtc"].ToString()), 
                                                                                       mstAwardList, "0", dicProp, null);
                                                  }

                                                  if (spriteResType)
                                                  {
                                                      spriteResType.SetActive(false);
                                                  }

                                                  MissionManager.mIns.Trigger(ConditionType.FormulaComplete, (LocalValue.mIns.workingCompDic[mBuildingInfo.buildID].productID).ToString());
                                                  LocalValue.mIns.workingCompDic.Remove(mBuildingInfo.buildID);
                                                  if (call != null)
                                                  {
                                                      call();

                                                  }
                                              }
                                              else if (monsterMessage.ContainsKey("msgid"))
                                              {
                                                  DialogController.mIns.DialogControllerShow(monsterMessage["msgid"], null, null, null, 0, ItemType.Gem);
                                              }
                                          }
                                      });
        }
    }

    /// <summary>
    /// Drops the scheduled icon call, then re-evaluates the job, which now may be finished at once.
    /// </summary>
    public void WorkingSpeedUp()
    {
        CancelInvoke("PopWorkingEndSpriteShow");
        SetOperatingSprite();
    }

    /// <summary>
    /// Only the progress bar is hidden; the job entry itself stays in workingCompDic.
    /// </summary>
    public void CancelWorking()
    {
        if (produceTimer != null)
        {
            produceTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pays a finished job's bonus locally with no server call. The stationed monsters'
    /// MonsterProduce, MonsterCreation and MonsterResearch values give the percentage the same way
    /// as TimeOneShot. The payment is gain times that percentage: with 0.1 and a GoldGain of 100,
    /// 10 gold. The job entry is then removed.
    /// </summary>
    public void GetReward()
    {
        if (spriteResType)
        {
            spriteResType.SetActive(false);
        }

        int produce = 0;
        int creation = 0;
        int research = 0;
        List<BuildingInfo> monsterList = LocalValue.mIns.monsterStorage.FindAll(p => p.roleValue.homeID == mBuildingInfo.buildID);
        WorkingComp wc = LocalValue.mIns.workingCompDic[mBuildingInfo.buildID];
        OperateRecipe oper = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == wc.productID);
        foreach (BuildingInfo bi in monsterList)
        {
            produce += bi.roleValue.MonsterProduce();
            creation += bi.roleValue.MonsterCreation();
            research += bi.roleValue.MonsterResearch();
        }
        string[] pro = oper.ProduceAdd.Split(',');
        string[] cre = oper.CreationAdd.Split(',');
        string[] res = oper.ResearchAdd.Split(',');
        float percent = 0;
        if (pro[0] != "-1")
        {
            percent += produce / (int.Parse(pro[0])) * float.Parse(pro[1]);
        }

        if (cre[0] != "-1")
        {
            percent += creation / (int.Parse(cre[0])) * float.Parse(cre[1]);
        }
        if (res[0] != "-1")
        {
            percent += research / (int.Parse(res[0])) * float.Parse(res[1]);
        }
        LocalValue.mIns.ReapAndPay((int)(oper.GoldGain * percent), (int)(oper.IronGain * percent), (int)(oper.MagicGain * percent), 0);
        LocalValue.mIns.workingCompDic.Remove(mBuildingInfo.buildID);
    }

    /// <summary>
    /// Marks a new monster with the icon_new sprite from the SpriteIcon prefab, only in the Home
    /// state. If the shared floating icon already exists, it is only re-activated with whatever
    /// sprite it has.
    /// </summary>
    public void ShowNewMonster()
    {
        if (LocalValue.mIns.gameState == GameState.Home)
        {
            if (spriteResType == null)
            {
                spriteResType = Instantiate(Resources.Load("Compnent/SpriteIcon")) as GameObject;
                UISprite sprite = spriteResType.GetComponent<UISprite>();
                sprite.spriteName = "icon_new";
                sprite.MakePixelPerfect();
                spriteResType.transform.parent = this.transform;
                spriteResType.transform.localPosition = this.gameObject.transform.localPosition + new UnityEngine.Vector3(0, 85, GameController.mIns.forefront);
                spriteResType.transform.localEulerAngles = UnityEngine.Vector3.zero;
                spriteResType.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
            }
            else
            {
                spriteResType.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the shared floating icon, whatever it currently shows.
    /// </summary>
    public void NewMonsterKnow()
    {
        if (spriteResType)
        {
            spriteResType.SetActive(false);
        }
    }
}
