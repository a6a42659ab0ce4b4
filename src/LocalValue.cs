/*
 * Holds the player's live game state in one singleton component: resources, farmers, opened map
 * tiles, buildings, monsters, props and teams. Each resource or state property goes through a
 * setter that clamps the value and raises a matching event, so listeners get the stored value
 * rather than the requested one. Caps for gold, ore and spring come from the LocalData dungeonCore
 * row matching the heart building's level, plus any storage building of that resource. Assigning
 * heartBuilding refreshes grid limits and the top bar. The spend helpers first check that enough
 * is held (the Can/Enough methods), then deduct through the same clamping setters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class LocalValue : MonoBehaviour {

    /// <summary>
    /// Set in Awake; most members here, including the caps, reach state through this instance or
    /// through LocalData.mIns.
    /// </summary>
    public static LocalValue mIns;
    public int IncreaseZ = 1;                      //绘制精灵层次加深的值
    //处理游戏状态
    public delegate void GameStateHandler(GameState data);
    /// <summary>
    /// Raised by the gameState setter on every assignment, even when the value does not change.
    /// </summary>
    public event GameStateHandler OnGameStateChange;

    public delegate void GuideStateHandler(GuideState data);
    public event GuideStateHandler OnGuideStateChange;

    public delegate void GoldHandler(int data);
    public event GoldHandler OnGoldChange;

    public delegate void OreHandler(int data);
    public event OreHandler OnOreChange;

    public delegate void SulfurHandler(int data);
    public event SulfurHandler OnSulfurChange;

    public delegate void SpringHandler(int data);
    public event SpringHandler OnSpringChange;

    public delegate void GemHandler(int data);
    public event GemHandler OnGemChange;

    /// <summary>
    /// Always passes the current count first and the cap second, whichever of the two changed.
    /// </summary>
    public delegate void FarmerHandler(int cur,int max);
    public event FarmerHandler OnFarmerChange;


    public static string loginName;
    public static string loginPassword;

    /// <summary>
    /// Prefab cloned in Awake when no LocalData instance exists yet.
    /// </summary>
    public GameObject localData;

    public List<MapTile> listMapTile = new List<MapTile>();		//已开启的地图块

    public List<BuildingInfo> buildingInfo = new List<BuildingInfo>();	//地牢建筑物详细
    public List<BuildingInfo> monsterStorage = new List<BuildingInfo>();

    public List<RoleValue> roleValue = new List<RoleValue>();			//怪物信息
    public List<RoleValue> attackTeam = new List<RoleValue>();          //攻击防守战队
    public List<TeamValue> teamValue = new List<TeamValue>();
    public List<RoleValue> friendList = new List<RoleValue>();			//好友列表用

    public List<MissionValue> missionValue = new List<MissionValue>();			//任务信息
    public List<MissionValue> completeMissionValue = new List<MissionValue>();		//已完成任务信息
    public Dictionary<int, WorkingComp> workingCompDic = new Dictionary<int, WorkingComp>();

    public Dictionary<int, SkillLevel> monsterSkillLevel = new Dictionary<int, SkillLevel>();

    public Dictionary<string, PropItemValue> dictPropItemValue = new Dictionary<string, PropItemValue>();

    public Dictionary<int, GiftValue> dictGiftValue = new Dictionary<int, GiftValue>();

    public Dictionary<string, NoticeItemValue> dictNoticeItemValue = new Dictionary<string, NoticeItemValue>();
    #region 支付专用
    public Dictionary<string, object>[] compFinshBonus;			//存储当前完成的地图类型的星级奖励状态
    public string playerID;										//当前的玩家id
    public string serviceID;									//当前的服务器id
    #endregion
    #region 影响最终显示的属性
    public BuildingInfo Hatch;
    /// <summary>
    /// Backing field for heartBuilding; the resource caps and UpdateTopBar read it directly to pick
    /// the dungeonCore row.
    /// </summary>
    BuildingInfo mHeartBuilding;
    public BuildComponent HeartBuildComp;                         //保存已手动移动的特有组件
    public BuildComponent HatchBuildComp;
    public float HeroLeftTime;                                      //英雄回城剩余时间
    public float recordHeroLeftTime;                                //中途本地记录英雄剩余时间，用于断线重连
    public float payMoney;                                          //付款金额
    public bool firstLoginToday = false;
    #endregion
    #region 资源相关
    public int beginBattleTime;
    public int backHomeTime;
    /// <summary>
    /// Filled by the gold setter with the value held before the latest change; ore, spring and gem
    /// have their own copies, sulfur has none.
    /// </summary>
    public int lastGold;
    int _gold;
    public int loadingGold;
    public int lastOre;
    int _ore;
    public int loadingOre;
    int _sulfur;
    public int loadingSulfur;
    public int lastSpring;
    int _spring;
    public int loadingSpring;
    public int LastGem;
    int _gem;
    public int loadingGem;
    int _currentFarmer;
    int _maxFarmer;
    int _competitive;
    #endregion
    #region 限制相关
    public int currentGridCount;									//当前地牢最大格子数
    public int nextGridCount;
    #endregion
    public string cacheOtherPlayerInfo;
    #region 出生点
    public int bornMapX;
    public int bornMapY;
    #endregion
    #region 事件相关
    public DigEvent digEvent;                                           //当前的挖掘事件
    public MonsterTeam monsterTeam;                                     //当前的防守战队
    public bool isReplay;                                               //是否重赛
    #endregion 

    public int soilNum;
    public int[] componentID;
    public bool isHeroInfoChange = true;

    #region
    public Timer shiledTimer;                                           //免战盾持续时间计时器
    public List<Timer> buyTimer = new List<Timer>();
    #endregion

    /// <summary>
    /// 游戏状态
    /// </summary>
    public GameState gameState
    {
        get { return mGameState; }
        set
        {
            mGameState = value;
            // Null check skips the call when nothing is subscribed, since raising an event with no
            // handlers would throw.
            if (OnGameStateChange != null)
            {
                OnGameStateChange(mGameState);
            }
        }
    }
    GameState mGameState;

    /// <summary>
    /// 步骤
    /// </summary>
    public GuideState guideState
    {
        get { return mGuideState; }
        set
        {
            mGuideState = value;
            if (OnGuideStateChange != null)
            {
                OnGuideStateChange(mGuideState);
            }
        }
    }
    GuideState mGuideState;


    /// <summary>
    /// 主基地信息
    /// </summary>
    public BuildingInfo heartBuilding
    {
        get
        {
            return mHeartBuilding;
        }
        set
        {
            // The field is stored first because the Find lambda below and UpdateTopBar both read
            // mHeartBuilding, not value.
            mHeartBuilding = value;
            DungeonCore dungeoncore = null;
            if (value == null)
            {
                // Null heart building falls back to the first dungeonCore row, so the table must
                // hold at least one entry.
                dungeoncore = LocalData.mIns.dungeonCore[0];
            }
            else
            {
                dungeoncore = LocalData.mIns.dungeonCore.Find(p => p.DungeonLevel == mHeartBuilding.BuildingLevel);
            }

            // If no row matches the building level, currentGridCount and nextGridCount keep their
            // old values.
            if (dungeoncore != null)
            {
                currentGridCount = dungeoncore.Girdcount;
                nextGridCount = dungeoncore.Deepcount;
            }
            if (SpriteBlock.mIns)
            {
                SpriteBlock.mIns.OnDungeonLevelChange(mHeartBuilding);
            }
            // Refreshed last so the top bar uses caps computed from the new heart building.
            UpdateTopBar();
        }
    }

    public void UpdateTopBar()
    {
        //含存储的最大金矿数
        DungeonCore curDungeonCore = LocalData.mIns.dungeonCore.Find(p => mHeartBuilding != null && p.DungeonLevel == mHeartBuilding.BuildingLevel);
        if (curDungeonCore == null)
        {
            curDungeonCore = LocalData.mIns.dungeonCore[0];
        }
        GameController mgc = GameController.mIns;
        if (mgc != null)
        {   //顶部栏含存储
            // Pulls stored amounts down to the new caps, for example after a lower-level heart
            // building is set; the setters raise change events if anything moves.
            if (gold > GoldMax)
                gold = GoldMax;
            if (ore > OreMax)
                ore = OreMax;
            if (spring > SpringMax)
                spring = SpringMax;
            // Labels are written only when GameController exists, because they belong to it.
            mgc.labelGoldMax.text = GoldMax.ToString();
            mgc.labelOreMax.text = OreMax.ToString();
            mgc.labelSpringMax.text = SpringMax.ToString();
            mgc.InitBar();
        }
    }
    /// <summary>
    /// 战斗时间
    /// </summary>
    public int totalBattleTime { get { return backHomeTime - beginBattleTime; } }

    private void Awake()
    {        
        // Assigned before anything else so code run from the clone below can already reach this
        // instance.
        mIns = this;
        // Makes sure a LocalData object exists, because the caps, heartBuilding and the cost
        // methods all read LocalData.mIns.
        if (LocalData.mIns == null) 
        { 
            GameObject.Instantiate(localData); 
        }
    }

    /// <summary>
    /// 计算最大金矿数
    /// </summary>
    public int GoldMax
    {
        get
        {
            // Looks for the first storage building holding gold; its ResStorage is added on top of
            // the dungeon limit.
            BuildingInfo Bg = mIns.buildingInfo.Find(p => p.BuildingType == BuildType.Storage&&p.ResType==(int)ResType.Gold);//金库
            DungeonCore dungeoncore = LocalData.mIns.dungeonCore.Find(p => mHeartBuilding != null && p.DungeonLevel == mHeartBuilding.BuildingLevel);
            // A missing heart building or an unmatched level falls back to row 0. With Goldlimit
            // 1000 and a gold store of 500, the cap is 1500.
            if (dungeoncore == null)
            { return LocalData.mIns.dungeonCore[0].Goldlimit + (Bg != null ? Bg.ResStorage : 0); }
            if (Bg != null)
                return dungeoncore.Goldlimit + Bg.ResStorage;
            else
                return dungeoncore.Goldlimit;


        }
    }
    /// <summary>
    /// 计算最大铁矿数
    /// </summary>
    public int OreMax
    {
        get
        {
            // Same scheme as GoldMax, but uses the iron storage building and the Ironlimit column.
            BuildingInfo Bg = mIns.buildingInfo.Find(p => p.BuildingType == BuildType.Storage && p.ResType == (int)ResType.Iron);
            DungeonCore dungeoncore = LocalData.mIns.dungeonCore.Find(p => mHeartBuilding != null && p.DungeonLevel == mHeartBuilding.BuildingLevel);
            if (dungeoncore == null)
            { return LocalData.mIns.dungeonCore[0].Ironlimit + (Bg != null ? Bg.ResStorage : 0); }
            if (Bg != null)
                return dungeoncore.Ironlimit + Bg.ResStorage;
            else
                return dungeoncore.Ironlimit;
        }
    }
    /// <summary>
    /// 计算最大水晶数
    /// </summary>
    public int SpringMax
    {
        get
        {
            // Same scheme as GoldMax, using the spring storage building and the Powerlimit column.
            BuildingInfo Bg = mIns.buildingInfo.Find(p => p.BuildingType == BuildType.Storage && p.ResType == (int)ResType.Spring);
            DungeonCore dungeoncore = LocalData.mIns.dungeonCore.Find(p => mHeartBuilding != null && p.DungeonLevel == mHeartBuilding.BuildingLevel);
            if (dungeoncore == null)
            { return LocalData.mIns.dungeonCore[0].Powerlimit + (Bg != null ? Bg.ResStorage : 0); }
            if (Bg != null)
                return dungeoncore.Powerlimit + Bg.ResStorage;
            else
                return dungeoncore.Powerlimit;
        }
    }

    #region 资源相关

    /// <summary>
    /// 金币
    /// </summary>
    public int gold
    {
        get { return _gold; }
        set
        {
            // Compares the raw value before clamping. So setting -5 while holding 0 still passes,
            // clamps to 0, updates lastGold and raises OnGoldChange with 0.
            if (_gold != value)
            {
                if (value < 0) value = 0;
                // The upper clamp applies only while GameController exists. Without it, gold can
                // be stored above GoldMax until UpdateTopBar pulls it back.
                if (GameController.mIns != null)
                { if (value > GoldMax) value = GoldMax; }
                lastGold = _gold;
                _gold = value;
                if (OnGoldChange != null)
                {
                    OnGoldChange(value);
                }
            }
        }
    }

    /// <summary>
    /// 铁矿
    /// </summary>
    public int ore
    {
        get { return _ore; }
        set
        {
            if (_ore != value)
            {
                // Same rules as gold: floor at 0, and cap only while GameController exists.
                if (value < 0) value = 0;
                if (GameController.mIns != null)
                { if (value > OreMax) value = OreMax; }
                lastOre = _ore;
                _ore = value;
                if (OnOreChange != null)
                {
                    OnOreChange(value);
                }
            }
        }
    }

    /// <summary>
    /// 硫磺
    /// </summary>
    public int sulfur
    {
        get { return _sulfur; }
        set
        {
            if (_sulfur != value)
            {
                if (value < 0) value = 0;
                if (GameController.mIns != null)
                { if (value > SpringMax) value = SpringMax; }

                _sulfur = value;
                if (OnSulfurChange != null)
                {
                    OnSulfurChange(value);
                }
            }
        }
    }
    /// <summary>
    /// 魔力
    /// </summary>
    public int spring
    {
        get { return _spring; }
        set
        {
            if (_spring != value)
            {
                if (value < 0) value = 0;
                if (GameController.mIns != null)
                { if (value > SpringMax) value = SpringMax; }
                lastSpring = _spring;
                _spring = value;
                if (OnSpringChange != null)
                {
                    OnSpringChange(value);
                }
            }
        }
    }

    /// <summary>
    /// 钻石
    /// </summary>
    public int gem
    {
        get { return _gem; }
        set
        {
            if (_gem != value)
            {
                // Gems have no upper cap, only the floor at 0.
                if (value < 0) value = 0;
                LastGem = _gem;
                _gem = value;
                if (OnGemChange != null)
                {
                    OnGemChange(value);
                }
            }
        }
    }

    /// <summary>
    /// 当前农场主数量
    /// </summary>
    public int currentFarmer
    {
        get { return _currentFarmer; }
        set
        {
            // Clamps into 0..maxFarmer and logs the requested value when out of range. With
            // maxFarmer 3, setting 5 logs and stores 3.
            if (_currentFarmer != value)
            {
                if (value < 0)
                {
                    Debug.LogError("农民数目" + "=" + value);
                    value = 0;
                }
                else if (value > maxFarmer)
                {
                    Debug.LogError("农民数目" + "=" + value);
                    value = maxFarmer;
                }
                _currentFarmer = value;
                if (OnFarmerChange != null)
                    OnFarmerChange(_currentFarmer, _maxFarmer);
            }
        }
    }

    /// <summary>
    /// 最大数量
    /// </summary>
    public int maxFarmer
    {
        get { return _maxFarmer; }
        set
        {
            // Raising the cap does not touch _currentFarmer; listeners just get the pair again.
            if (_maxFarmer != value)
            {
                _maxFarmer = value;
                if (OnFarmerChange != null)
                    OnFarmerChange(currentFarmer, value);
            }
        }
    }

    public int competitive
    {
        get { return _competitive; }
        set
        {
            // Plain storage; unlike the other resources, no event is raised.
            _competitive = value;
        }
    }
    #endregion
    #region 挖掘土地

    /// <summary>
    /// 挖开一片土地获得一块地图
    /// </summary>
    public MapTile OpenSoil(int posX, int posY, int _timeLeft = 0)
    {
        // Matches on exact coordinates, so each position holds at most one tile in the list.
        MapTile mapTile = listMapTile.Find(p => p.PosX == posX && p.PosY == posY);
        if (mapTile != null)
        {
            // A tile already opened only gets its cooldown reset; its component, item and record
            // time stay unchanged.
            mapTile.CdTime = _timeLeft;
        }
        else
        {
            mapTile = new MapTile();
            mapTile.PosX = posX;
            mapTile.PosY = posY;
            mapTile.Compnent = 0;
            mapTile.LittleItem = 0;
            mapTile.CdTime = _timeLeft;
            // Stamps the creation time as whole seconds since the app started; a real-time clock,
            // so pausing the game does not affect it.
            mapTile.RecordTime = (int)Time.realtimeSinceStartup;
            listMapTile.Add(mapTile);
        }
        return mapTile;
    }

    #endregion
    //验证资源是否足够建造
    public bool MoneyCanBuild(BuildComponent bc)
    {
        BuildingInfo mbi = bc.mBuildingInfo;
        // Checks gem, gold, ore and spring in that order and stops at the first shortfall,
        // returning false with no dialog.
        if (GemCanBuy(mbi.GemRequire))
        {
            if (GoldCanBuy(mbi.GoldRequire))
            {
                if (OreCanBuy(mbi.OreRequire))
                {
                    if (SpringCanBuy(mbi.SpringRequire))
                    {
                        // A free farmer is needed as well as resources. If none is free but
                        // another could be bought, the purchase dialog opens with the component
                        // and a "CompUpgrade" tag for MapController.BuyFarmer, and the method
                        // still returns false.
                        if (currentFarmer > 0)
                        {
                            return true;
                        }
                        else if (mIns.CanBuyFarmer())
                        {
                            Hashtable h = new Hashtable();
                            h.Add("BuildComponent", bc);
                            h.Add("BuyFarmerType", "CompUpgrade");
                            DialogController.mIns.DialogControllerShow((int)DialogController.DialogEnum.PurchaseFarmer, MapController.mIns.BuyFarmer, null, h, mIns.BuyFarmerCost(), ItemType.Gem);
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 扣除资源并在坐标处显示
    /// </summary>
    public void Purchase(bool NeedFarmer, BuildingInfo bi, Vector3 pos)
    {
        // Does not check that the player can pay; callers are expected to have passed
        // MoneyCanBuild first. The setters still floor each resource at 0.
        if (NeedFarmer)
        {
            currentFarmer--;
        }
        // Sets the vertical offset of each label at count*30 from pos; count drops by one after
        // the gold, ore and spring labels.
        int count = 0;
        gem -= bi.GemRequire;
        gold -= bi.GoldRequire;
        ore -= bi.OreRequire;
        spring -= bi.SpringRequire;
        if (bi.GemRequire > 0)
        {
            HudManage.mIns.hudText.Add(-bi.GemRequire, Color.white, 0, pos + new Vector3(0, count * 30), "icon_gem");
        }
        if (bi.GoldRequire > 0)
        {
            HudManage.mIns.hudText.Add(-bi.GoldRequire, Color.white, 0, pos + new Vector3(0, count * 30), "icon_gold");
            count--;
        }

        if (bi.OreRequire > 0)
        {
            HudManage.mIns.hudText.Add(-bi.OreRequire, Color.white, 0, pos + new Vector3(0, count * 30), "icon_iron");
            count--;
        }
        if (bi.SpringRequire > 0)
        {
            HudManage.mIns.hudText.Add(-bi.SpringRequire, Color.white, 0, pos + new Vector3(0, count * 30), "icon_magic");
            count--;
        }


    }
    //收取或支付资源并在坐标处显示
    public IEnumerator ReapAndPay(bool NeedFarmer, Vector3 pos, int mGold = 0, int mOre = 0, int mSpring = 0, int mGem = 0)
    {

        // Iterator method: nothing here runs until it is enumerated, usually through
        // StartCoroutine. Once started, every resource changes before the first yield, so the
        // amounts update at once and only the labels follow over time.
        if (NeedFarmer)
            currentFarmer--;
        gem += mGem;
        gold += mGold;
        ore += mOre;
        spring += mSpring;
        print(mGold + "/" + mOre + "/" + mSpring + "/" + mGem);
        // Each nonzero amount shows one label at pos and then waits 0.3 seconds. Zero amounts skip
        // both the label and the wait, so four nonzero amounts take about 1.2 seconds.
        if (mGem > 0)
        {
            HudManage.mIns.hudText.Add(mGem, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_gem");
            yield return new WaitForSeconds(0.3F);
        }
        else if (mGem < 0)
        {
            HudManage.mIns.hudText.Add(mGem, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_gem");
            yield return new WaitForSeconds(0.3F);
        }
        if (mGold > 0)
        {
            HudManage.mIns.hudText.Add(mGold, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_gold");
            yield return new WaitForSeconds(0.3F);
        }
        else if (mGold < 0)
        {
            HudManage.mIns.hudText.Add(mGold, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_gold");
            yield return new WaitForSeconds(0.3F);
        }
        if (mOre > 0)
        {
            HudManage.mIns.hudText.Add(mOre, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_iron");
            yield return new WaitForSeconds(0.3F);
        }
        else if (mOre < 0)
        {
            HudManage.mIns.hudText.Add(mOre, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_iron");
            yield return new WaitForSeconds(0.3F);
        }
        if (mSpring > 0)
        {
            HudManage.mIns.hudText.Add(mSpring, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_magic");
            yield return new WaitForSeconds(0.3F);
        }
        else if (mSpring < 0)
        {
            HudManage.mIns.hudText.Add(mSpring, Color.white, 0, pos + new Vector3(0, 0, 0), "icon_magic");
            yield return new WaitForSeconds(0.3F);
        }
    }

    /// <summary>
    /// Same resource changes as the coroutine, applied in the same order, but with no farmer use
    /// and no labels.
    /// </summary>
    public void ReapAndPay(int mGold = 0, int mOre = 0, int mSpring = 0, int mGem = 0)
    {
        gem += mGem;
        gold += mGold;
        ore += mOre;
        spring += mSpring;
        print(mGold + "/" + mOre + "/" + mSpring + "/" + mGem);
    }

    #region 花费
    #region 砖石相关

    /// <summary>
    /// 总时间换算钻石
    /// </summary>
    public int DiamonCost(int time)
    {
        // Two parallel config lists: time thresholds and divisors. The code reads index 4 of the
        // threshold list, so it must have at least five entries.
        List<float> perTimeTransform = LocalData.mIns.diamondperTimeTransform;
        List<float> perNum = LocalData.mIns.diamondperTransform;
        // Times at or below the first threshold get a fixed charge from the first pair, whatever
        // the exact time.
        if (time <= perTimeTransform[0])
        {
            return (int)(perNum[0] / perTimeTransform[0]);
        }
        else if (time > perTimeTransform[4])
        {
            return (int)(time / perTimeTransform[4]);
        }
        else
        {
            // For times in between, finds the first threshold the time is below, then divides the
            // part above the previous threshold by the matching divisor and adds the previous
            // step's share. Reaching the log below means no threshold was larger.
            for (int i = 0; i < perTimeTransform.Count; i++)
            {
                if (time < perTimeTransform[i])
                {
                    return (int)((time - perTimeTransform[i - 1]) / perNum[i] + perTimeTransform[i - 1] / perNum[i - 1]);
                }
            }
        }
        Debug.LogError("扣除砖石错误");
        return 0;
    }
    /// <summary>
    /// 如果能购买农场主弹出界面
    /// </summary>
    /// <returns></returns>
    public bool CanBuyFarmerWithDialog()
    {
        // The local variable hides the maxFarmer property; the property is reached through
        // this.maxFarmer. The config entry is boxed and is unboxed as int here.
        int maxFarmer = (int)LocalData.mIns.configTransform["FarmerMax"];
        //判定钻石花费
        if (this.maxFarmer >= maxFarmer)
        {
            DialogController.mIns.DialogControllerShow((int)DialogController.DialogEnum.FarmerMaxReachedWD);
            // A cap above the config limit is pulled back to it, which raises OnFarmerChange if
            // the value differs.
            this.maxFarmer = maxFarmer;
            return false;
        }
        // Within the limit, the result depends on the gem price of the next farmer; a shortfall
        // opens the diamond dialog.
        return GemCanBuyWithDialog(BuyFarmerCost());
    }
    /// <summary>
    /// 如果能购买农场主不弹出界面
    /// </summary>
    /// <returns></returns>
    public bool CanBuyFarmer()
    {
        int maxFarmer = (int)LocalData.mIns.configTransform["FarmerMax"];
        //判定钻石花费
        if (this.maxFarmer >= maxFarmer)
        {
            DialogController.mIns.DialogControllerShow((int)DialogController.DialogEnum.FarmerMaxReachedWD);
            this.maxFarmer = maxFarmer;
            return false;
        }
        return true;
    }
    /// <summary>
    /// 购买农场主花费
    /// </summary>
    /// <returns></returns>
    public int BuyFarmerCost()
    {
        // Price is indexed by the current cap minus two; with maxFarmer 3 it reads farmCost[1]. A
        // cap below 2, or past the table's end, throws.
        return LocalData.mIns.farmCost[maxFarmer - 2]; ;
    }
    /// <summary>
    /// 魔力是否充足
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool SpringCanBuy(int price)
    {
        // True when the price does not exceed the stored amount; zero or negative prices always
        // pass.
        return spring - price >= 0 ? true : false;
    }
    /// <summary>
    /// 砖石充足吗？
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool GemCanBuy(int price)
    {
        return gem - price >= 0 ? true : false;
    }

    public bool GemCanBuyWithDialog(int price)
    {
        if (GemCanBuy(price))
        {
            return true;
        }
        else
        {
            // On shortfall, opens the not-enough-diamond dialog with the payment screen as its
            // action.
            DialogController.mIns.DialogControllerShow((int)DialogController.DialogEnum.NotEnoughDiamondWD, PaymentController.mIns.ShowDialog);
            return false;
        }
    }
    #endregion
    #region 金矿相关
    /// <summary>
    /// 金矿够花吗
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool GoldCanBuy(int price)
    {
        return gold - price >= 0 ? true : false;
    }
    #endregion
    #region 铁矿相关
    /// <summary>
    /// 铁矿够花吗
    /// </summary>
    /// <param name="price"></param>
    /// <returns></returns>
    public bool OreCanBuy(int price)
    {
        return ore - price >= 0 ? true : false;
    }
    #endregion
    #endregion


    public bool PropEnoughBuy(string ItemID, int num)
    {
        // The ID "-1" marks an empty requirement slot and always passes; an ID not held at all
        // fails.
        if (ItemID != "-1")
        {
            if (dictPropItemValue.ContainsKey(ItemID))
            {
                return dictPropItemValue[ItemID].ItemCount - num >= 0 ? true : false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// 道具是否够召唤怪物
    /// </summary>
    /// <param name="sr"></param>
    /// <returns></returns>
    public bool ProCanSummonMonster(SummonReq sr)
    {
        // All three requirement slots must pass; unused slots are expected to carry "-1".
        return PropEnoughBuy(sr.ItemReq1, sr.ItemCount1) && PropEnoughBuy(sr.ItemReq2, sr.ItemCount2) && PropEnoughBuy(sr.ItemReq3, sr.ItemCount3);
    }

    /// <summary>
    /// 道具消耗验证
    /// </summary>
    /// <param name="ItemID"></param>
    /// <param name="num"></param>
    public void PropCost(string ItemID, int num)
    {
        // Skips "-1" slots and IDs not held, with no error. Each real deduction also reports a
        // UseItem event to the mission system.
        if (ItemID != "-1")
        {
            if (dictPropItemValue.ContainsKey(ItemID))
            {
                dictPropItemValue[ItemID].ItemCount -= num;
                MissionManager.mIns.Trigger(ConditionType.UseItem, ItemID);
            }
        }
    }
    /// <summary>
    /// 验证是否有道具
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public bool HasEnoughProp(string itemID, int num)
    {
        // Unlike PropEnoughBuy, "-1" gets no special case here, so it passes only if a prop with
        // that ID is held.
        if (dictPropItemValue.ContainsKey(itemID) && dictPropItemValue[itemID].ItemCount >= num)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 设置道具数目
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="num"></param>
    public void SetProp(string itemID, int num)
    {
        // Upsert: creates the entry when missing, otherwise overwrites the count.
        if (!dictPropItemValue.ContainsKey(itemID))
        {
            PropItemValue piv = new PropItemValue();
            piv.ItemID = itemID;
            piv.ItemCount = num;
            dictPropItemValue.Add(itemID, piv);
        }
        else
        {
            dictPropItemValue[itemID].ItemCount = num;
        }
    }
    /// <summary>
    ///  增加道具数目
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="num"></param>
    public void AddProp(string itemID, int num)
    {
        // Upsert that adds to an existing count instead of replacing it; a new entry starts at
        // num.
        if (!dictPropItemValue.ContainsKey(itemID))
        {
            PropItemValue piv = new PropItemValue();
            piv.ItemID = itemID;
            piv.ItemCount = num;
            dictPropItemValue.Add(itemID, piv);
        }
        else
        {
            dictPropItemValue[itemID].ItemCount += num;
        }
    }
    /// <summary>
    /// 召唤怪物道具消耗
    /// </summary>
    /// <param name="sr"></param>
    public void ProSummonMonsterCost(SummonReq sr)
    {
        // Runs the three deductions in slot order. Pair it with ProCanSummonMonster first, since
        // PropCost itself checks only that the ID is held.
        PropCost(sr.ItemReq1, sr.ItemCount1);
        PropCost(sr.ItemReq2, sr.ItemCount2);
        PropCost(sr.ItemReq3, sr.ItemCount3);
    }

    public void CreatTeam(int i)
    {
        // Does nothing if a team with this ID already exists, so IDs stay unique in teamValue.
        if (!teamValue.Exists(p => p.ID == i))
        {
            TeamValue t = new TeamValue();
            t.ID = i;
            teamValue.Add(t);
        }
    }

    public void DeleteTeam(int i)
    {
        // Removes only the first team with this ID; an unknown ID is ignored.
        TeamValue t = teamValue.Find(p => p.ID == i);
        if (t != null)
        {
            teamValue.Remove(t);
        }
    }
}
