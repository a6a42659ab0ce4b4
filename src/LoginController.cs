/*
 * Handles the login and registration screen and loads the player's saved state into the shared
 * LocalValue store. Every login path ends in _LoadInfo: the desktop fields through QuickLoginClick
 * or Register, a stored login through DirectLoading, and on Android the plugin callback followed,
 * when the account needs it, by ActiveUser. Each path sends a WebServer request whose JSON reply
 * reaches _LoadInfo. On success it requests the "Loading" scene, stores account fields and map
 * tiles, then calls GetCompnentInfo for a second request that fills buildings, monsters, heroes,
 * items, mail, timers and tutorial missions. The static loginNet and canLoadingMapScene flags
 * carry progress between these steps and the rest of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

/// <summary>
/// Scene component for the login UI. Most of its logic is static, so the server callbacks can run
/// without an instance, but the tutorial branch still reads the instance through mIns.
/// </summary>
public class LoginController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; GetCompnentInfo reads isTutorial through it, so this component must have woken
    /// before that reply arrives.
    /// </summary>
    public static LoginController mIns;
    public UIToggle rememberToggle;
    public UIInput UserName;
    public UIInput PassWord;
    public UIInput RegName;
    public UIInput RegPassWord;
    public UIInput RegPassWordVerify;
    public GameObject loginPanel;//登陆界面
    public GameObject activePanel;//激活界面
    public UILabel uiLabelActiveTitle;
    public UILabel uiLabelActiveCode;
    /// <summary>
    /// Name and password must be longer than this, so at least 6 characters: "abcde" (5) is
    /// rejected and "abcdef" (6) is accepted.
    /// </summary>
    private int minLength = 5;
    /// <summary>
    /// Set to true just before a login request goes out and reset to false only when _LoadInfo
    /// receives a "msgid" error. While it is true, QuickLoginClick ignores clicks, so a pending
    /// request cannot be sent twice.
    /// </summary>
    public static bool loginNet;
    /// <summary>
    /// Becomes true only at the end of the GetCompnentInfo reply, once ClicentNet.mIns.Connect()
    /// succeeds.
    /// </summary>
    public static bool canLoadingMapScene;
    /// <summary>
    /// When false, GetCompnentInfo skips the "tutorial" block entirely, so no missions are loaded.
    /// </summary>
    public bool isTutorial = true;
    /// <summary>
    /// Android member id kept after the plugin login, so ActiveUser can send it with the activation
    /// code.
    /// </summary>
    public static string memberId = string.Empty;
    public static string token = string.Empty;
    /// <summary>
    /// Default page opened by GetActiveCode; a "501" reply from the plugin login can replace it
    /// with the server's "activeCodeUrl".
    /// </summary>
    private string activeCodeUrl = "http://www.d.cn/";

    /// <summary>
    /// Resets both static flags on every scene entry, because statics keep their values from a
    /// previous visit to this screen.
    /// </summary>
    void Awake()
    {
        mIns = this;
        init();
        loginNet = false;
        canLoadingMapScene = false;
        activePanel.SetActive(false);

        // On Android the plugin provides the credentials, so the manual login panel is hidden and
        // only the plugin event is wired. On other platforms the input change handlers are hooked
        // up to save values for "remember me".
        if (Application.platform == RuntimePlatform.Android)
        {
            loginPanel.SetActive(false);
            DownJoyPlugin.onLogin += DownJoyLogin;
        }
        else
        {
            EventDelegate.Add(UserName.onChange, UserNameOnChange);
            EventDelegate.Add(PassWord.onChange, PassWordOnChange);
        }

        AudioManager.mIns.PlayMusic(ESoundName.music_menu, true);
    }

    /// <summary>
    /// Restores remembered credentials. Only a non-empty "rememberState" key counts; the stored
    /// userName and password are otherwise ignored even if they exist.
    /// </summary>
    private void init()
    {
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("rememberState")))
        {
            rememberToggle.startsActive = false;
        }
        else
        {
            rememberToggle.startsActive = true;
            UserName.value = PlayerPrefs.GetString("userName");
            PassWord.value = PlayerPrefs.GetString("password");
        }

        // All three registration inputs show the same localized hint text.
        RegName.label.text = MLocalization.instance.Get("server_regtips");
        RegPassWord.label.text = MLocalization.instance.Get("server_regtips");
        RegPassWordVerify.label.text = MLocalization.instance.Get("server_regtips");
    }

    #region action
    /// <summary>
    /// Manual login button. It validates the input lengths and shows dialog 508 for a short name or
    /// 509 for a short password, checking the name first. It does nothing at all while loginNet is
    /// true.
    /// </summary>
    public void QuickLoginClick()
    {
        if (!loginNet)
        {
            if (UserName != null && UserName.value.Length > minLength)
            {
                if (PassWord != null && PassWord.value.Length > minLength)
                {
                    string name = UserName.value;
                    string pw = PassWord.value;
                    
                    Hashtable ht = new Hashtable();
                    // Both values already passed the length check, so they are never empty here
                    // and both keys are always added; the LoadInfo callback reads both keys.
                    if (!string.IsNullOrEmpty(name))
                    {
                        ht.Add("name", name);
                    }
                    if (!string.IsNullOrEmpty(pw))
                    {
                        ht.Add("password", pw);
                    }
                    // Set before the request so a second click during the round trip is ignored.
                    loginNet = true;
                    LoadInfo("user", "login", ht);
                }
                else
                {
                    DialogController.mIns.DialogControllerShow(509, null,null, null, 0, ItemType.Gem);
                }
            }
            else
            {
                DialogController.mIns.DialogControllerShow(508, null,null, null, 0, ItemType.Gem);
            }
        }
    }

    /// <summary>
    /// Logs in again with the credentials stored by an earlier LoadInfo or _LoadInfo. After a login
    /// whose reply carried "token", loginPassword holds that token rather than the typed password.
    /// </summary>
    public static void DirectLoading()
    {
        Hashtable ht = new Hashtable();
        ht.Add("name", LocalValue.loginName);
        ht.Add("password", LocalValue.loginPassword);
        loginNet = true;
        LoadInfo("user", "login", ht);
    }

    /// <summary>
    /// Second stage of login, called by _LoadInfo with the player id. It requests
    /// "file"/"GetInitTab" and, in the callback, fills LocalValue section by section. The order
    /// matters: buildings from "mapIndex" and "storage" must already be in buildingInfo before
    /// "harvest", "notFinish" and "notFinishUpdate" look them up by buildID. The map tiles added by
    /// _LoadInfo must exist before "soil" updates them.
    /// </summary>
    public static void GetCompnentInfo(string id)
    {
        Hashtable ht = new Hashtable();
        ht.Add("userid", id);
        WebServer.mIns.LoadDBCode("file", "GetInitTab", ht, (val) =>
        {
            // Each section is optional and is handled only when its key is present. Inside a
            // section every listed field is parsed with int.Parse or float.Parse, so a missing key
            // or a non-numeric value throws and stops the rest of the callback.
            var output = JsonReader.Deserialize<Dictionary<string, object>>(val);
            //建筑
            if (output.ContainsKey("mapIndex"))
            {
                // Each entry is a placed building: "typeID" picks the template from LocalData, and
                // "ownID" becomes both the instance buildID and the id of its RoleValue.
                var bui = output["mapIndex"] as Dictionary<string, object>[];
                for (int i = 0; i < bui.Length; i++)
                {
                    int buiTypeID = int.Parse(bui[i]["typeID"].ToString());
                    string ownId = bui[i]["ownID"].ToString();

                    // Works on a copy of the template, so per-player fields never change the
                    // shared LocalData entry.
                    BuildingInfo bi = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == buiTypeID).getCopy();
                    bi.buildID = int.Parse(ownId);

                    // Every building gets a RoleValue; its role is copied only when a Role with
                    // the building's MonsterID exists.
                    bi.roleValue = new RoleValue() { ID = ownId };
                    Role ro = LocalData.mIns.role.Find(p => p.RoleID == bi.MonsterID);
                    if (ro != null) bi.roleValue.role=ro.getCopy();
                    
                    LocalValue.mIns.buildingInfo.Add(bi);
                    //浮空岛为主城
                    if (LocalValue.mIns.heartBuilding == null)
                    {
                        // The first building that is of Heart type, or has the BuildingID checked
                        // here, becomes heartBuilding; later matches are ignored because of the
                        // null check above.
                        if (bi.BuildingType == BuildType.Heart || bi.BuildingID == 2001) LocalValue.mIns.heartBuilding = bi;
                    }

                    // A buff is attached only when "buffID" is present; "buffTime" is then
                    // required too.
                    if (bui[i].ContainsKey("buffID"))
                    {
                        string buffId = bui[i]["buffID"].ToString();
                        float time = float.Parse(bui[i]["buffTime"].ToString());
                        OreHelper helper = new OreHelper();
                        helper.buffID = buffId;
                        helper.buffTime = time;
                        // Clock stamp taken when the server's remaining buff time was received,
                        // stored with it.
                        helper.recordTime = Time.realtimeSinceStartup;
                        bi.oreHelper = helper;

                    }
                }
            }
            //实例化储存界面   怪物存储
            if (output.ContainsKey("storage"))
            {
                // Unlike "mapIndex", a null storage array is tolerated and simply skipped.
                var stor = output["storage"] as Dictionary<string, object>[];
                if (stor != null)
                {
                    for (int i = 0; i < stor.Length; i++)
                    {
                        int stoTypeID = int.Parse(stor[i]["RoleID"].ToString());
                        int stoLevel = int.Parse(stor[i]["RoleLevel"].ToString());
                        string stoOwnId = stor[i]["OwnID"].ToString();
                        int stoPassiveSkill1 = int.Parse(stor[i]["RolePassiveSkill1"].ToString());
                        int stoPassiveSkill1Level = int.Parse(stor[i]["RolePassiveSkill1Level"].ToString());
                        int stoExpCurr = int.Parse(stor[i]["RoleExpCurr"].ToString());
                        float stoFood = float.Parse(stor[i]["RoleFood"].ToString());
                        int stoSpecialSkillLevel = int.Parse(stor[i]["RoleSpecialSkillLevel"].ToString());

                        int stoFoodTime = int.Parse(stor[i]["FoodTime"].ToString());

                        int stoHpValue = int.Parse(stor[i]["RoleHpValue"].ToString());
                        int stoAttackValue = int.Parse(stor[i]["RoleAttackValue"].ToString());
                        int stoDefenseValue = int.Parse(stor[i]["RoleDefenseValue"].ToString());
                        int stoProduceValue = int.Parse(stor[i]["RoleProduceValue"].ToString());
                        int stoResearchValue = int.Parse(stor[i]["RoleResearchValue"].ToString());
                        int stoCreationValue = int.Parse(stor[i]["RoleCreationValue"].ToString());

                        int stoBuilderID = int.Parse(stor[i]["BuildID"].ToString());

                        RoleValue rv = new RoleValue(stoBuilderID, stoTypeID, stoOwnId, stoLevel, stoPassiveSkill1,
                            stoPassiveSkill1Level, stoSpecialSkillLevel, stoExpCurr, stoFood, stoFoodTime, stoHpValue, stoAttackValue,
                            stoDefenseValue, stoProduceValue, stoResearchValue, stoCreationValue);

                        // "Place" sets the monster's position through SetPos, after the
                        // constructor has taken the other sixteen values.
                        rv.SetPos(int.Parse(stor[i]["Place"].ToString()));

                        BuildingInfo bInfo = new BuildingInfo(rv);
                        LocalValue.mIns.monsterStorage.Add(bInfo);
                        // Every stored monster goes into monsterStorage. Only those with a nonzero
                        // homeID are also added to buildingInfo, which makes them visible to the
                        // buildID lookups further down.
                        if (bInfo.roleValue.homeID != 0)
                        {
                            LocalValue.mIns.buildingInfo.Add(bInfo);
                        }
                    }
                }
            }
            //土壤冷却
            if (output.ContainsKey("soil"))
            {
                // Soil cooldowns are matched by coordinates: an existing tile at (inletX, inletY)
                // just gets its CdTime, and a missing one is created with only position and
                // cooldown set.
                var srole = output["soil"] as Dictionary<string, object>[];
                for (int i = 0; i < srole.Length; i++)
                {
                    int x = int.Parse(srole[i]["inletX"].ToString());
                    int y = int.Parse(srole[i]["inletY"].ToString());
                    int cd = int.Parse(srole[i]["time"].ToString());
                    MapTile mt = LocalValue.mIns.listMapTile.Find(p => p.PosX == x && p.PosY == y);
                    if (mt != null)
                    {
                        mt.CdTime = cd;
                    }
                    else
                    {
                        mt = new MapTile();
                        mt.PosX = x;
                        mt.PosY = y;
                        mt.CdTime = cd;
                        LocalValue.mIns.listMapTile.Add(mt);
                    }
                }
            }
            //需要产出的资源
            if (output.ContainsKey("harvest"))
            {
                // Pending production per building: "total" becomes ResourceCount and "time"
                // becomes NextTime. An unknown buildID only logs an error and the entry is
                // skipped.
                var har = output["harvest"] as Dictionary<string, object>[];
                for (int i = 0; i < har.Length; i++)
                {
                    int buildID = int.Parse(har[i]["buildID"].ToString());
                    BuildingInfo bi = LocalValue.mIns.buildingInfo.Find(p => p.buildID == buildID);
                    if (bi != null)
                    {
                        bi.ResourceCount = int.Parse(har[i]["total"].ToString());
                        bi.NextTime = int.Parse(har[i]["time"].ToString());
                    }
                    else Debug.LogError("没找到此buildinginfo");
                }
            }
            //正在建造的建筑
            if (output.ContainsKey("notFinish"))
            {
                var ntFini = output["notFinish"] as Dictionary<string, object>[];
                // Buildings under construction get their remaining build time plus the
                // whole-second clock value when it was received.
                if (ntFini != null && ntFini.Length > 0)
                {
                    for (int i = 0; i < ntFini.Length; i++)
                    {
                        int ownID = int.Parse(ntFini[i]["ownID"].ToString());
                        BuildingInfo bi = LocalValue.mIns.buildingInfo.Find(p => p.buildID == ownID);
                        if (bi != null)
                        {
                            bi.BuiltCD = int.Parse(ntFini[i]["time"].ToString());
                            bi.RecoredBuiltTime = (int)Time.realtimeSinceStartup;
                        }
                        else
                        {
                            Debug.LogError("没找到此buildinginfo");
                        }
                    }
                }
            }
            //正在升级的建筑
            if (output.ContainsKey("notFinishUpdate"))
            {
                var ntFini = output["notFinishUpdate"] as Dictionary<string, object>[];
                if (ntFini != null && ntFini.Length > 0)
                {
                    for (int i = 0; i < ntFini.Length; i++)
                    {
                        int ownID = int.Parse(ntFini[i]["ownID"].ToString());
                        BuildingInfo bi = LocalValue.mIns.buildingInfo.Find(p => p.buildID == ownID);
                        if (bi != null)
                        {
                            bi.RemainUpgradeTime = int.Parse(ntFini[i]["time"].ToString());
                            // The same pattern as construction, but for upgrades: the remaining
                            // time and a truncated receive-time stamp.
                            bi.recodUpgradeTime = (int)Time.realtimeSinceStartup;
                        }
                        else
                        {
                            Debug.LogError("没找到此buildinginfo");
                        }
                    }
                }
            }
            //RoleTeam
            if (output.ContainsKey("team"))
            {
                var hero = output["team"] as Dictionary<string, object>[];
                if (hero != null && hero.Length > 0)
                {
                    for (int i = 0; i < hero.Length; i++)
                    {
                        TeamValue tv = new TeamValue();
                        tv.ID = int.Parse(hero[i]["TeamID"].ToString());
                        // A team without "time" gets 0 left; "IsFight" counts as in battle for any
                        // nonzero value.
                        if (hero[i].ContainsKey("time")) tv.timeLeft = int.Parse(hero[i]["time"].ToString());
                        else tv.timeLeft = 0;
                        // Teams are appended to teamValue without clearing it first, so calling
                        // this again adds duplicates.
                        tv.isInBattle = int.Parse(hero[i]["IsFight"].ToString()) == 0 ? false : true;
                        tv.recordTime = Time.realtimeSinceStartup;
                        LocalValue.mIns.teamValue.Add(tv);
                    }
                }
            }
            //英雄
            if (output.ContainsKey("hero"))
            {
                var hero = output["hero"] as Dictionary<string, object>[];
                for (int i = 0; i < hero.Length; i++)
                {
                    RoleValue rv = new RoleValue();
                    rv.ID = hero[i]["OwnID"].ToString();
                    rv.TypeID = int.Parse(hero[i]["RoleID"].ToString());
                    rv.Position = int.Parse(hero[i]["HeroPlace"].ToString());
                    rv.Level = int.Parse(hero[i]["HeroLevel"].ToString());
                    // The team is written to both Team and CacheTeam, so both start equal.
                    rv.CacheTeam = rv.Team = int.Parse(hero[i]["Team"].ToString());
                    rv.IsLock = int.Parse(hero[i]["IsLocked"].ToString()) == 0 ? false : true;
                    rv.SkillLevel = int.Parse(hero[i]["HeroSkillLevel"].ToString());
                    rv.Vitality = int.Parse(hero[i]["RoleSpCurr"].ToString());
                    rv.NextAddVitalityTime = int.Parse(hero[i]["SpTime"].ToString());
                    // Vitality regen countdown is stamped when received; friend heroes below get
                    // no vitality fields.
                    rv.recordVitalityTime = Time.realtimeSinceStartup;
                    LocalValue.mIns.roleValue.Add(rv);
                }
            }
            //好友英雄
            if (output.ContainsKey("friendHero"))
            {
                // Friend heroes are appended to friendList and marked isFriend with the owner's
                // "loginName". When the key is missing the list is cleared instead.
                var hero = output["friendHero"] as Dictionary<string, object>[];
                for (int i = 0; i < hero.Length; i++)
                {
                    RoleValue rv = new RoleValue();
                    rv.ID = hero[i]["OwnID"].ToString();
                    rv.TypeID = int.Parse(hero[i]["RoleID"].ToString());
                    rv.Position = int.Parse(hero[i]["HeroPlace"].ToString());
                    rv.Level = int.Parse(hero[i]["HeroLevel"].ToString());
                    rv.CacheTeam = rv.Team = int.Parse(hero[i]["Team"].ToString());
                    rv.IsLock = int.Parse(hero[i]["IsLocked"].ToString()) == 0 ? false : true;
                    rv.SkillLevel = int.Parse(hero[i]["HeroSkillLevel"].ToString());
                    rv.OwnerName = hero[i]["loginName"].ToString();
                    rv.isFriend = true;
                    LocalValue.mIns.friendList.Add(rv);
                }
            }
            else LocalValue.mIns.friendList.Clear();
            //道具列表
            if (output.ContainsKey("item"))
            {
                // Items replace the previous dictionary. Keys are ItemID, so a repeated ItemID in
                // one reply makes Dictionary.Add throw.
                LocalValue.mIns.dictPropItemValue.Clear();
                var item = output["item"] as Dictionary<string, object>[];
                for (int i = 0; i < item.Length; i++)
                {
                    PropItemValue piv = new PropItemValue();
                    piv.ItemID = item[i]["ItemID"].ToString();
                    piv.ItemCount = int.Parse(item[i]["Num"].ToString());

                    LocalValue.mIns.dictPropItemValue.Add(piv.ItemID, piv);
                }
            }
            //已經領取過的禮包 IAP安卓、google three
            if (output.ContainsKey("gift"))
            {
                // Claimed gifts are keyed by their "id", each with state 0.
                LocalValue.mIns.dictGiftValue.Clear();
                var gift = output["gift"] as Dictionary<string, object>[];
                for (int i = 0; i < gift.Length; i++)
                {
                    int id = int.Parse(gift[i]["id"].ToString());
                    LocalValue.mIns.dictGiftValue.Add(id, new GiftValue(id, 0));
                }
            }

            //所有小於充值金額的禮包状态重置為可購買
            for (int i = 0; i < LocalData.mIns.listGift.Count; i++)
            {
                // For every gift tier priced above the total paid, an entry keyed by the tier's
                // MoneyAmount is added. For example, with payMoney 30 and tiers 6, 30 and 68, only
                // 68 qualifies, because 30 is not less than 30. If that key already exists from
                // the "gift" section, the Add is skipped and an error is logged instead.
                if (LocalValue.mIns.payMoney < LocalData.mIns.listGift[i].MoneyAmount)
                {
                    if (LocalValue.mIns.dictGiftValue.ContainsKey(LocalData.mIns.listGift[i].MoneyAmount))
                    {
                        Debug.LogError("LocalValue.mIns.payMoney:" + LocalValue.mIns.payMoney+" LocalData.mIns.listGift[i].MoneyAmount:"+LocalData.mIns.listGift[i].MoneyAmount);
                    }
                    else LocalValue.mIns.dictGiftValue.Add(LocalData.mIns.listGift[i].MoneyAmount, new GiftValue(LocalData.mIns.listGift[i].MoneyAmount, 0));
                }
            }

            //信箱
            if (output.ContainsKey("mailBox"))
            {
                // The mailbox is cleared here because ReceiveMail only adds entries and never
                // clears.
                LocalValue.mIns.dictNoticeItemValue.Clear();
                ReceiveMail(output);
            }
            //正在生产的产品
            if (output.ContainsKey("production"))
            {
                var pro = output["production"] as Dictionary<string, object>[];
                for (int i = 0; i < pro.Length; i++)
                {
                    WorkingComp wc = new WorkingComp();
                    wc.productID = pro[i]["ProductID"].ToString();
                    wc.timeLeft = float.Parse(pro[i]["Time"].ToString());
                    wc.ownID = int.Parse(pro[i]["ownID"].ToString());
                    wc.recordTime = Time.realtimeSinceStartup;

                    // CDtime comes from the recipe with the same ProductID; "Time" is the time
                    // left when the reply was sent.
                    wc.CDtime = LocalData.mIns.OperateRecipeList.Find(p => p.ProductID == wc.productID).Cdtime;
                    // Keyed by ownID, so two productions with the same ownID make Add throw.
                    LocalValue.mIns.workingCompDic.Add(wc.ownID, wc);

                }
            }
            //读取教程任务
            if (output.ContainsKey("tutorial") && mIns.isTutorial)
            {
                // Loaded only while the instance's isTutorial is true.
                var evo = output["tutorial"] as Dictionary<string, object>[];
                for (int i = 0; i < evo.Length; i++)
                {
                    MissionValue mv = new MissionValue();
                    mv.ID = int.Parse(evo[i]["id"].ToString());
                    // The server status integer is cast straight to MissionState through a byte.
                    mv.missionState = (MissionState)(byte)(int.Parse(evo[i]["status"].ToString()));
                    if (mv.missionState == MissionState.Complete)
                    {
                        // Completed missions are kept only when TutorialMust is not 1.
                        if (mv.mission.TutorialMust != 1) LocalValue.mIns.completeMissionValue.Add(mv);
                    }
                    else
                    {
                        // Every unfinished mission is queued. If any of them has TutorialMust 1,
                        // guide mode is switched on.
                        if (mv.mission.TutorialMust == 1)
                        {
                            LocalValue.mIns.guideState = GuideState.Guide;

                        }
                        LocalValue.mIns.missionValue.Add(mv);

                    }
                }
                // Sorted by descending ID; see SortGuideByID.
                LocalValue.mIns.missionValue.Sort(SortGuideByID);
            }
            //返回土地数
            if (output.ContainsKey("soilNum"))
            {
                LocalValue.mIns.soilNum = int.Parse(output["soilNum"].ToString());
            }
            //返回建筑新开解状态
            if (output.ContainsKey("buildNum"))
            {
                // Stored as int[]; a value of any other shape becomes null through the "as" cast.
                LocalValue.mIns.componentID = output["buildNum"] as int[];
            }
            if (output.ContainsKey("bonus"))
            {
                LocalValue.mIns.compFinshBonus = output["bonus"] as Dictionary<string, object>[];
            }
            if (output.ContainsKey("protectCD"))
            {
                // The protection timers replace any previous list, each stamped with the clock at
                // receipt.
                LocalValue.mIns.buyTimer.Clear();
                var tim = output["protectCD"] as Dictionary<string, object>[];
                for (int i = 0; i < tim.Length; i++)
                {
                    Timer tem = new Timer();
                    tem.ID = int.Parse(tim[i]["id"].ToString());
                    tem.leftTime = int.Parse(tim[i]["time"].ToString());
                    tem.recordTime = Time.realtimeSinceStartup;
                    LocalValue.mIns.buyTimer.Add(tem);

                }
            }
            // Only after a successful connection may the map scene load and the message thread
            // start for the logged-in name. If the connection fails, canLoadingMapScene stays
            // false.
            if (ClicentNet.mIns.Connect())
            {
                canLoadingMapScene = true;
                MessageManger.mIns.MessageThreadStart(LocalValue.loginName);
            }
        });

    }


    /// <summary>
    /// 接收邮件
    /// </summary>
    /// <param name="output"></param>
    public static void ReceiveMail(Dictionary<string, object> output)
    {
        // Also reached from outside login with any reply. A missing mailbox only logs and returns,
        // so existing mail stays untouched.
        if (output == null || !output.ContainsKey("mailBox"))
        {
            Debug.LogError("ReceiveMail have error infomation");
            return;
        }
        Dictionary<string, object>[] dicMail = output["mailBox"] as Dictionary<string, object>[];
        for (int i = 0; i < dicMail.Length; i++)
        {
            //信箱
            NoticeItemValue tempNoticeItemValue = new NoticeItemValue();

            tempNoticeItemValue.ID = dicMail[i]["id"].ToString();
            tempNoticeItemValue.Title = dicMail[i]["title"].ToString();
            tempNoticeItemValue.Sender = dicMail[i]["sender"].ToString();
            tempNoticeItemValue.Date = dicMail[i]["Time"].ToString();
            tempNoticeItemValue.Content = dicMail[i]["content"].ToString();
            tempNoticeItemValue.Type = int.Parse(dicMail[i]["type"].ToString());
            // A status of "0" marks the mail as read; any other value marks it unread.
            tempNoticeItemValue.IsRead = dicMail[i]["status"].ToString() == "0" ? true : false;

            if (dicMail[i].ContainsKey("DiamondEtc"))
            {
                tempNoticeItemValue.DiamondEtc = int.Parse(dicMail[i]["DiamondEtc"].ToString());
            }
            if (dicMail[i].ContainsKey("IronEtc"))
            {
                tempNoticeItemValue.IronEtc = int.Parse(dicMail[i]["IronEtc"].ToString());
            }
            if (dicMail[i].ContainsKey("GoldEtc"))
            {
                tempNoticeItemValue.GoldEtc = int.Parse(dicMail[i]["GoldEtc"].ToString());
            }
            if (dicMail[i].ContainsKey("PowerEtc"))
            {
                tempNoticeItemValue.PowerEtc = int.Parse(dicMail[i]["PowerEtc"].ToString());
            }
            // Attached items, and below that monsters and heroes, are each optional. Monster and
            // hero RoleIDs end up together in one listRoleID.
            if (dicMail[i].ContainsKey("items"))
            {
                Dictionary<string, object>[] dicItems = dicMail[i]["items"] as Dictionary<string, object>[];
                for (int j = 0; j < dicItems.Length; j++)
                {
                    PropItemValue tempPropItemValue = new PropItemValue();
                    tempPropItemValue.ItemID = dicItems[j]["ItemID"].ToString();
                    tempPropItemValue.ItemCount = int.Parse(dicItems[j]["Num"].ToString());

                    tempNoticeItemValue.listPropItemValue.Add(tempPropItemValue);
                }
            }

            if (dicMail[i].ContainsKey("monsters"))
            {
                Dictionary<string, object>[] dicBuildings = dicMail[i]["monsters"] as Dictionary<string, object>[];
                for (int j = 0; j < dicBuildings.Length; j++)
                {
                    tempNoticeItemValue.listRoleID.Add(int.Parse(dicBuildings[j]["RoleID"].ToString()));
                }
            }
            if (dicMail[i].ContainsKey("heros"))
            {
                Dictionary<string, object>[] dicBuildings = dicMail[i]["heros"] as Dictionary<string, object>[];
                for (int j = 0; j < dicBuildings.Length; j++)
                {

                    tempNoticeItemValue.listRoleID.Add(int.Parse(dicBuildings[j]["RoleID"].ToString()));
                }
            }
            // Keyed by mail "id", so a mail already in the dictionary makes Add throw; the login
            // path clears it first.
            LocalValue.mIns.dictNoticeItemValue.Add(tempNoticeItemValue.ID, tempNoticeItemValue);
        }

        // Refreshes the unread count only if a notice screen instance exists at this moment.
        if (NoticeController.mIns != null)
        {
            NoticeController.mIns.UpdateNewMailCount();
        }
    }

    /// <summary>
    /// Comparison for List.Sort that orders missions by descending ID. For example, IDs 3, 7 and 5
    /// come out as 7, 5, 3, and equal IDs compare as 0.
    /// </summary>
    public static int SortGuideByID(MissionValue a, MissionValue b)
    {
        if (a.ID < b.ID) return 1;
        if (a.ID > b.ID) return -1;
        return 0;
    }

    /// <summary>
    /// 请求登录信息
    /// </summary>
    /// <param name="space"></param>
    /// <param name="action"></param>
    /// <param name="tt"></param>
    public static void LoadInfo(string space, string action, Hashtable tt)
    {
        // Sends a user request, either login or registration. When the reply arrives, it first
        // stores the sent name and password in LocalValue and then hands the parsed reply to
        // _LoadInfo. The table must therefore contain both "name" and "password".
        WebServer.mIns.LoadDBCode(space, action, tt, (val) =>
        {
            LocalValue.loginName = tt["name"].ToString();
            LocalValue.loginPassword = tt["password"].ToString();
            var output = JsonReader.Deserialize<Dictionary<string, object>>(val);
            _LoadInfo(output);
        });
    }

    public static void _LoadInfo(Dictionary<string, object> output)
    {
        // Any "msgid" in the reply counts as an error: it is shown as a dialog and loginNet is
        // released so the user can try again.
        if (output.ContainsKey("msgid"))
        {
            string msg = output["msgid"].ToString();
            DialogController.mIns.DialogControllerShow(msg, null, null, null, 0, ItemType.Gem);
            loginNet = false;
        }
        else
        {
            // The scene change is only requested here; the rest of this method still runs in the
            // same call and fills LocalValue.
            Application.LoadLevel("Loading");
            //UserID
            if (output.ContainsKey("userid"))
            {
                string UserID = output["userid"].ToString();
                PlayerPrefs.SetString("userid", UserID);
                LocalValue.mIns.playerID = UserID;
            }
            //ServiceID
            if (output.ContainsKey("serviceID"))
            {
                string ServiceID = output["serviceID"].ToString();
                LocalValue.mIns.serviceID = ServiceID;
            }
            if (output.ContainsKey("name"))
            {
                // The reply may override the sent name, and "token" overwrites loginPassword.
                // DirectLoading later resends whatever ends up here.
                LocalValue.loginName = output["name"].ToString();
            }
            if (output.ContainsKey("token"))
            {
                LocalValue.loginPassword = output["token"].ToString();
            }
            //信息
            if (output.ContainsKey("value"))
            {
                // Turns the nested "value" object back into a string-keyed dictionary by writing
                // it to JSON and reading it again.
                string str = JsonWriter.Serialize(output["value"]);
                var value = JsonReader.Deserialize<Dictionary<string, object>>(str);
                // Each field is copied only when present and only while the LocalValue instance
                // exists. The ProtectTime branch below skips this existence check.
                if (value.ContainsKey("GoldEtc") && LocalValue.mIns)
                    LocalValue.mIns.loadingGold = int.Parse(value["GoldEtc"].ToString());
                if (value.ContainsKey("IronEtc") && LocalValue.mIns)
                    LocalValue.mIns.loadingOre = int.Parse(value["IronEtc"].ToString());
                if (value.ContainsKey("PowerEtc") && LocalValue.mIns)
                    LocalValue.mIns.loadingSpring = int.Parse(value["PowerEtc"].ToString());
                if (value.ContainsKey("DiamondEtc") && LocalValue.mIns)
                    LocalValue.mIns.loadingGem = int.Parse(value["DiamondEtc"].ToString());
                if (value.ContainsKey("TotalFarmers") && LocalValue.mIns)
                    LocalValue.mIns.maxFarmer = int.Parse(value["TotalFarmers"].ToString());//总共农夫
                if (value.ContainsKey("Farmers") && LocalValue.mIns)
                    LocalValue.mIns.currentFarmer = int.Parse(value["Farmers"].ToString());//当前剩余农夫
                if (value.ContainsKey("HeroTime") && LocalValue.mIns)
                {
                    LocalValue.mIns.HeroLeftTime = int.Parse(value["HeroTime"].ToString());//英雄临时背包倒计时
                    // The hero bag countdown is stamped with Time.time, unlike the
                    // realtimeSinceStartup stamps used elsewhere in this file.
                    LocalValue.mIns.recordHeroLeftTime = Time.time;
                }
                if (value.ContainsKey("Competitive") && LocalValue.mIns)
                    LocalValue.mIns.competitive = int.Parse(value["Competitive"].ToString());//竞技场积分
                if (value.ContainsKey("Money") && LocalValue.mIns)
                    LocalValue.mIns.payMoney = int.Parse(value["Money"].ToString());//充值金额

                if (value.ContainsKey("ProtectTime"))
                {
                    LocalValue.mIns.shiledTimer = new Timer();
                    LocalValue.mIns.shiledTimer.leftTime = float.Parse(value["ProtectTime"].ToString());
                    LocalValue.mIns.shiledTimer.recordTime = Time.realtimeSinceStartup;
                }
                //今天首次登录
                if (value.ContainsKey("firstLoginToday"))
                {
                    // The flag is set whenever the key is present, whatever its value, and is
                    // reset when the key is absent.
                    if (LocalValue.mIns) LocalValue.mIns.firstLoginToday = true;
                }
                else if (LocalValue.mIns) LocalValue.mIns.firstLoginToday = false;
            }
            // Each entry is an int array read in order as x, y, small item and component. The
            // tiles are added here, before GetCompnentInfo runs at the end of this branch, so its
            // "soil" section can find them by position.
            if (output.ContainsKey("mapArray"))
            {
                IList itemList = output["mapArray"] as IList; //物件
                foreach (int[] item in itemList)
                {
                    MapTile temMap = new MapTile();
                    temMap.PosX = item[0];
                    temMap.PosY = item[1];
                    temMap.LittleItem = item[2];
                    temMap.Compnent = item[3];
                    LocalValue.mIns.listMapTile.Add(temMap);
                }
            }
            //读入主城库存
            GetCompnentInfo(LocalValue.mIns.playerID);
        }
    }
    #endregion


    #region downjoy
    /// <summary>
    /// Android plugin login handler. The parameters shadow the static memberId and token fields,
    /// which is why those fields are qualified with the class name. The member id also becomes
    /// loginName.
    /// </summary>
    public void DownJoyLogin(string memberId, string token)
    {
        Hashtable ht = new Hashtable();
        LocalValue.loginName = LoginController.memberId = memberId;
        LoginController.token = token;
        ht.Add("id", memberId);
        ht.Add("token", token);
        loginNet = true;
        WebServer.mIns.LoadDBCode("user", "dLogin", ht, (val) =>
        {
            print("DownJoyLogin");
            var output = JsonReader.Deserialize<Dictionary<string, object>>(val);

            // Reply "501" means the account still needs activation, so the activation panel is
            // shown, using the server's URL if one was sent. Any other reply, including other
            // msgid errors, goes through _LoadInfo.
            if (output.ContainsKey("msgid") && output["msgid"].ToString() == "501")
            {
                if (output.ContainsKey("activeCodeUrl"))
                {
                    activeCodeUrl = output["activeCodeUrl"].ToString();
                }

                ShowActiveUI();
            }
            else
            {
                _LoadInfo(output);
            }
        });
    } 
    #endregion


    /// <summary>
    /// Swaps the panels so that only the activation panel is visible.
    /// </summary>
    public void ShowActiveUI()
    {
        print("ShowActiveUI()");
        activePanel.SetActive(true);
        loginPanel.SetActive(false);
    }

    /// <summary>
    /// 激活账户
    /// </summary>
    public void ActiveUser()
    {
        // Sends the stored member id together with the code taken from the activation label's
        // text.
        Hashtable ht = new Hashtable();
        ht.Add("memberId", memberId);
        ht.Add("code", uiLabelActiveCode.text);
        loginNet = true;
        WebServer.mIns.LoadDBCode("user", "actiongame", ht, (val) =>
        {
            print("DownJoyActiveUser");
            var output = JsonReader.Deserialize<Dictionary<string, object>>(val);

            //激活码错誤!
            if (output.ContainsKey("msgid") && output["msgid"].ToString() == "502")
            {
                DialogController.mIns.DialogControllerShow(10127, null, null, null, 0, ItemType.Gem);
            }
            else
            {
                _LoadInfo(output);
            }
        });
    }

    /// <summary>
    /// Opens the default page, or the URL received with a "501" reply.
    /// </summary>
    public void GetActiveCode()
    {
        Application.OpenURL(activeCodeUrl);
    }



    #region 注册账号

    /// <summary>
    /// Applies the same length rules and dialog ids as QuickLoginClick, plus dialog 510 when the
    /// confirmation does not match the password.
    /// </summary>
    public void Register()
    {
        if (RegName != null && RegName.value.Length > minLength)
        {
            if (RegPassWord != null && RegPassWord.value.Length > minLength)
            {
                if (RegPassWordVerify.value == RegPassWord.value)
                {
                    // Saves the new credentials as remembered before the request is sent, so they
                    // are kept even if registration then fails.
                    PlayerPrefs.SetString("rememberState", "rememberState");
                    PlayerPrefs.SetString("userName", RegName.value);
                    PlayerPrefs.SetString("password", RegPassWord.value);

                    Hashtable ht = new Hashtable();
                    ht.Add("name", RegName.value);
                    ht.Add("password", RegPassWord.value);
                    // Registration reuses LoadInfo, so a successful reply logs the player straight
                    // in through _LoadInfo.
                    LoadInfo("user", "regUser", ht);
                }
                else
                {
                    DialogController.mIns.DialogControllerShow(510, null, null, null, 0, ItemType.Gem);
                }
            }
            else
            {
                DialogController.mIns.DialogControllerShow(509, null, null, null, 0, ItemType.Gem);
            }
        }
        else
        {
            DialogController.mIns.DialogControllerShow(508, null, null, null, 0, ItemType.Gem);
        }
    }
    #endregion

    #region 记住账号密码功能
    /// <summary>
    /// 鍵盤事件,記住賬號密碼,登錄成功後需要重設值
    /// </summary>
    public void RememberState()
    {
        // Toggle handler. When on, it writes the remember flag and the current values, and points
        // both inputs' savedAs at the same keys.
        if (rememberToggle.value)
        {
            PlayerPrefs.SetString("rememberState", "rememberState");
            UserName.savedAs = "userName";
            PassWord.savedAs = "password";
            PlayerPrefs.SetString("userName", UserName.value);
            PlayerPrefs.SetString("password", PassWord.value);
        }
        else
        {
            // Only the flag is deleted; the stored name and password remain, but init ignores them
            // without the flag.
            PlayerPrefs.DeleteKey("rememberState");
            UserName.savedAs = string.Empty;
            PassWord.savedAs = string.Empty;
        }
    }

    /// <summary>
    /// Keeps the stored name in step with every edit, but only while remembering is on; the
    /// password handler below does the same.
    /// </summary>
    private void UserNameOnChange()
    {
        if (rememberToggle.value)
        {
            PlayerPrefs.SetString("userName", UserName.value);
        }
    }
    private void PassWordOnChange()
    {
        if (rememberToggle.value)
        {
            PlayerPrefs.SetString("password", PassWord.value);
        }
    }
    #endregion

    #region 2个面板之间的衔接
    //回到登录界面
    public void ReturnToLogin()
    {
        // Leaving the registration panel clears the typed password unless it is being remembered.
        if (!rememberToggle.value)
        {
            PassWord.value = string.Empty;
        }
    }
    //注册成功 （回到登录界面） 并保存登录信息
    public void RegisterSucceedReturnToLogin(GameObject go)
    {
        // Turns remembering on and copies the registration name and password into the login
        // fields.
        rememberToggle.value = true;
        UserName.value = RegName.value;
        PassWord.value = RegPassWord.value;
    }
    // 去登記界面.
    public void ToRegister()
    {
        // Clears all three registration fields each time the registration panel is opened.
        RegName.value = string.Empty;
        RegPassWord.value = string.Empty;
        RegPassWordVerify.value = string.Empty;
    }
    #endregion
}
