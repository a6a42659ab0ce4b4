/*
 * Prepares and launches battles and applies their outcomes outside the battle scene. Start sets up
 * input, music and the battle controller according to LocalValue's gameState. BeginBattle,
 * BeAttackByOtherPlayer and BeAttackByMonster fetch or receive map JSON. AnalyzeMapInfo parses
 * that JSON into the static tile and building lists and the shared attack team, and then
 * LoadBattleMap is loaded. The raw JSON is kept in cacheOtherPlayerInfo or attackerJson, so Replay
 * can parse it again and SurrenderResource can read the dungeon level from it. Surrendering takes
 * a share of stored resources, looked up by heart-building level and dungeon level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class BattleManager : MonoBehaviour
{
    public FriendInfo friendInfo;

    /// <summary>
    /// Singleton handle assigned in Awake; other scripts reach this component through it, so it
    /// holds the most recently awakened instance.
    /// </summary>
    public static BattleManager mIns;

    public UICamera camera2D;

    public UICamera camera3D;

    public GameObject hpSlider;

    /// <summary>
    /// Filled by GetAttackRoles with the team-1 roles from LocalValue, ordered by Position.
    /// </summary>
    public List<RoleValue> roleValue = new List<RoleValue>();

    public int rang = 46;

    /// <summary>
    /// Builds a new RoleValue from the friend's role ID and hero level on every read, so edits to
    /// the returned object are not kept; returns null when no friend is set.
    /// </summary>
    public RoleValue friendRole
    {
        get
        {
            return (friendInfo == null) 
                ? null 
                : new RoleValue { TypeID = friendInfo.RoleID, Level = friendInfo.HeroLevel };
        }
    }

    /// <summary>
    /// Static, so the parsed map survives the LoadBattleMap scene load; AnalyzeMapInfo clears and
    /// refills it together with buildValueList.
    /// </summary>
    public static List<MapTile> listMapTile = new List<MapTile>();

    public static List<BuildingInfo> buildValueList = new List<BuildingInfo>();

    /// <summary>
    /// Set from userValue.value.Competitive during parsing; keeps its last value when a later map
    /// lacks that key.
    /// </summary>
    public static int competitive = 0;

    private void Awake()
    {
        mIns = this;
    }

    private void Start()
    {
        // Every state except AttackFriend gets looping battle music.
        if (LocalValue.mIns.gameState != GameState.AttackFriend)
            AudioManager.mIns.PlayMusic(ESoundName.sound_battle, true);

        // The guide branch must come before the plain AttackOffline test, because both match
        // AttackOffline; it leaves the camera masks alone and instead enables panning and
        // dragging.
        if (LocalValue.mIns.guideState == GuideState.Guide && LocalValue.mIns.gameState == GameState.AttackOffline)
        {
            BattleController.mIns.Show();
            LocalValue.mIns.beginBattleTime = (int)Time.time;
            BattleController.mIns.BattleSource();
            MenuController.mIns.HideButtonUI();
            MyTBPan.mIns.CanBeDrageAndMove(true);
        }
        else if (LocalValue.mIns.gameState == GameState.AttackOffline)
        {
            BattleController.mIns.Show();
            LocalValue.mIns.beginBattleTime = (int)Time.time;
            BattleController.mIns.BattleSource();
            BattleSetting(true);
            SetManage.mIns.ChangeLayer(11);
            MenuController.mIns.HideButtonUI();
        }
        else if (LocalValue.mIns.gameState == GameState.BeAttacked)
        {

            LocalValue.mIns.beginBattleTime = (int)Time.time;
            BattleController.mIns.BattleSource();
            BattleSetting(true);
            SetManage.mIns.ChangeLayer(11);
            MenuController.mIns.HideButtonUI();
            // Both defending states also start the controller's BeginBeAttacked coroutine on this
            // component.
            StartCoroutine(BattleController.mIns.BeginBeAttacked());
        }
        else if (LocalValue.mIns.gameState == GameState.BeAttackedByMonster)
        {

            LocalValue.mIns.beginBattleTime = (int)Time.time;
            BattleController.mIns.BattleSource();
            BattleSetting(true);
            SetManage.mIns.ChangeLayer(11);
            MenuController.mIns.HideButtonUI();
            StartCoroutine(BattleController.mIns.BeginBeAttacked());
            // The monster-attack case also centres the camera on the tile at bornMapX, bornMapY.
            MyTBPan.mIns.CameraMoveTo(MapController.mIns.maps[LocalValue.mIns.bornMapX, LocalValue.mIns.bornMapY].transform.localPosition);
        }
    }

    /// <summary>
    /// With isBattle true, both cameras send events only to objects on layer 11, the layer Start
    /// moves the scene to with ChangeLayer(11); with false, the 2D camera gets layer 8 and the 3D
    /// camera layer 9.
    /// </summary>
    void BattleSetting(bool isBattle)
    {
        if (isBattle)
        {
            camera2D.eventReceiverMask = 1 << 11;
            camera3D.eventReceiverMask = 1 << 11;
        }
        else
        {
            camera2D.eventReceiverMask = 1 << 8;
            camera3D.eventReceiverMask = 1 << 9;
        }
    }

    /// <summary>
    /// Rebuilds roleValue from scratch: clears it, copies references to the team-1 roles, then
    /// sorts them with SortbyPos, so positions 3,1,2 become 1,2,3.
    /// </summary>
    public void GetAttackRoles()
    {
        roleValue.Clear();
        foreach (var role in LocalValue.mIns.roleValue)
        {
            if (role.Team == 1) roleValue.Add(role);
        }

        roleValue.Sort(SortbyPos);
    }

    public void BeginBattle()
    {
        HideMenu.mIns.NotOnfarm();
        // Needs at least one attacker; with an empty attackTeam only dialog 10107 is shown and no
        // request is made.
        if (LocalValue.mIns.attackTeam.Count > 0)
        {
            GetOtherPlayerMap();
        }
        else
        {
            DialogController.mIns.DialogControllerShow(10107);
        }
    }

    public void GetOtherPlayerMap()
    {
        var hashtable = new Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        print("GetOtherPlayerMap");
        // A response that contains msgid is treated as failure and re-enables the research button.
        // Otherwise the state is set to AttackOffline before parsing, so the loaded battle scene
        // sees it.
        WebServer.mIns.LoadDBCode("hero", "getMap", hashtable, delegate(string val)
        {
            var response = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(val);
            if (response.ContainsKey("msgid"))
            {
                BattleController.mIns.SetResearchButton(true);
            }
            else
            {
                LocalValue.mIns.gameState = GameState.AttackOffline;
                AnalyzeAndBegin (val);
            }
        });
    }

    /// <summary>
    /// Order matters: parse first, then cache the raw JSON for Replay, then load the scene.
    /// </summary>
    void AnalyzeAndBegin (string val)
    {
        AnalyzeMapInfo(val);
        LocalValue.mIns.cacheOtherPlayerInfo = val;
        Application.LoadLevel("LoadBattleMap");
    }

    /// <summary>
    /// 断线重连
    /// </summary>
    public void Replay ()
    {
        // For a monster attack the static lists and attack team are reused as they are; other
        // states parse the cached JSON again, so it must still be set.
        if (LocalValue.mIns.gameState == GameState.BeAttackedByMonster)
        {
            Application.LoadLevel("LoadBattleMap");
        }
        else
        {
            AnalyzeAndBegin(LocalValue.mIns.cacheOtherPlayerInfo);
        }
    }

    /// <summary>
    /// 获得地牢难度等级
    /// </summary>
    int GetDungonLevel(string val)
    {
        // Reads userValue.value.DungeonLevel; each nested object is written back to JSON and read
        // again to get it as a dictionary. Returns 0 when userValue or value is missing, but a
        // value object without DungeonLevel throws KeyNotFoundException.
        var wholeData = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(val);
        if (wholeData.ContainsKey("userValue"))
        {
            var userValue = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(wholeData["userValue"]);
            var userValueDic = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(userValue);
            if (userValueDic.ContainsKey("value"))
            {
                var value = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(userValueDic["value"]);
                var valueDic = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(value);
                return int.Parse(valueDic["DungeonLevel"].ToString());
            }
        }

        return 0;
    }

    void AnalyzeMapInfo(string val)
    {
        // Both static lists are cleared first, so each parse replaces the previous map instead of
        // adding to it.
        listMapTile.Clear();
        buildValueList.Clear();
        var dic = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(val);
        if (dic.ContainsKey("userValue"))
        {
            var userValue = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(dic["userValue"]);
            var userValueDic = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(userValue);

            if (userValueDic.ContainsKey("name"))
            {
                BattleController.defencerName = userValueDic["name"].ToString();
            }

            if (userValueDic.ContainsKey("mapArray"))
            {
                var mapArray = userValueDic["mapArray"] as System.Collections.IList;
                // Each mapArray entry must be an int array of at least four items: x, y, then the
                // two tile fields in that order.
                foreach (int[] data in mapArray)
                {
                    var tile = new MapTile();
                    tile.PosX = data[0];
                    tile.PosY = data[1];
                    tile.LittleItem = data[2];
                    tile.Compnent = data[3];
                    listMapTile.Add(tile);
                }
            }

            if (userValueDic.ContainsKey("value"))
            {
                var value = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(userValueDic["value"]);
                var valueDic = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(value);
                if (valueDic.ContainsKey("Competitive"))
                    competitive = int.Parse(valueDic["Competitive"].ToString());
            }
        }

        if (dic.ContainsKey("build"))
        {
            // Each build entry needs typeID and ownID, and typeID must match a BuildingInfo in
            // LocalData; the template is copied, so per-map values do not change the shared table.
            var builds = dic["build"] as Dictionary<string, object>[];
            for (int i = 0; i < builds.Length; i++)
            {
                var bid = int.Parse(builds[i]["typeID"].ToString());
                var bInfo = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == bid);
                var finalBI = bInfo.getCopy();
                finalBI.buildID = int.Parse(builds[i]["ownID"].ToString());
                finalBI.BuildingID = bid;

                finalBI.roleValue = new RoleValue();

                // Leaves role unset when no role matches MonsterID.
                var role = LocalData.mIns.role.Find(p => p.RoleID == finalBI.MonsterID);
                if (role != null)
                {
                    finalBI.role = role.getCopy();
                }

                finalBI.roleValue.ID = finalBI.buildID.ToString();

                // The gold, iron and power keys are optional and map to GoldRob, MineRob and
                // SpringRob.
                if (builds[i].ContainsKey("gold"))
                    finalBI.GoldRob = int.Parse(builds[i]["gold"].ToString());

                if (builds[i].ContainsKey("iron"))
                    finalBI.MineRob = int.Parse(builds[i]["iron"].ToString());

                if (builds[i].ContainsKey("power"))
                    finalBI.SpringRob = int.Parse(builds[i]["power"].ToString());

                buildValueList.Add(finalBI);
            }
        }

        if(dic.ContainsKey("monster"))
        {
            var monsters = dic["monster"] as Dictionary<string, object>[];
            // Monsters are added to the same buildValueList as buildings, each wrapped in a
            // BuildingInfo built from its RoleValue.
            if (monsters != null)
                for (int i = 0; i < monsters.Length; i++)
                {
                    var bid = int.Parse(monsters[i]["RoleID"].ToString());//22000
                    string ownID = monsters[i]["OwnID"].ToString();
                    int lv = int.Parse(monsters[i]["RoleLevel"].ToString());

                    var rv = new RoleValue(bid, ownID, lv);
                    var bi = new BuildingInfo(rv);
                    buildValueList.Add(bi);
                }
        }

        if (dic.ContainsKey("hero"))
        {
            var heroes = dic["hero"] as Dictionary<string, object>[];

            // The attack team is cleared only when the hero key is present; otherwise the previous
            // team stays.
            LocalValue.mIns.attackTeam.Clear();

            for (int i = 0; i < heroes.Length; i++)
            {
                var heroValue = new RoleValue();
                heroValue.ID = heroes[i]["OwnID"].ToString();
                heroValue.TypeID = int.Parse(heroes[i]["RoleID"].ToString());
                heroValue.Position = int.Parse(heroes[i]["HeroPlace"].ToString());
                heroValue.Level = int.Parse(heroes[i]["HeroLevel"].ToString());
                // IsLocked 0 maps to false and any other number to true.
                heroValue.IsLock = int.Parse(heroes[i]["IsLocked"].ToString())==0 ? false : true;
                LocalValue.mIns.attackTeam.Add(heroValue);
            }
        }
    }

    void BuildComponentClear()
    {

        // Destroy waits until the end of the frame, so childCount and the indices stay stable
        // while the loop runs.
        for (int i = 0; i < HudManage.mIns.CoverScene.transform.childCount; i++)
        {
            var tf = HudManage.mIns.CoverScene.transform.GetChild(i);

            GameObject.Destroy(tf.gameObject);
        }

    }

    /// <summary>
    /// Instantiates the hpSlider prefab without a parent and returns its HPShow component; placing
    /// it is left to the caller.
    /// </summary>
    public HPShow AddHPSlider()
    {
        var slider = GameObject.Instantiate(hpSlider) as GameObject;
        return slider.GetComponent<HPShow>();
    }

    /// <summary>
    /// Comparison for List.Sort: null entries sort first, then by ascending Position. Equal
    /// positions return 0, so their relative order is not fixed.
    /// </summary>
    static int SortbyPos(RoleValue pba1, RoleValue pba2)
    {
        if (pba1 == null)
        {
            if (pba2 == null)
            {
                return 0;
            }
            return -1;
        }
        else
        {
            if (pba2 == null)
            {
                return 1;
            }
        }

        if (pba1.Position > pba2.Position)
        {
            return 1;
        }
        else
        {
            if (pba1.Position < pba2.Position)
            {
                return -1;
            }
        }

        return 0;
    }

    public GameObject camera;
    public void ShakeCamera()
    {
        // Shakes the camera object by up to 20 units on each axis for one second.
        iTween.ShakePosition(camera, new Vector3(20, 20, 20), 1);

    }

    /// <summary>
    /// Returns JSON of the form {"Heros":["id1","id2"]} listing the IDs of the roles in LocalValue
    /// with the given team, in list order; an empty team logs an error and returns an empty string.
    /// </summary>
    public string HeroTeamString(int _team)
    {
        string str = string.Empty;
        var teamHeroes = LocalValue.mIns.roleValue.FindAll(p=>p.Team==_team);
        if (teamHeroes.Count > 0)
        {
            var temDic = new Dictionary<string, object>();
            List<string> itList = new List<string>(); ;
            for (int i = 0; i < teamHeroes.Count; i++)
            {
                itList.Add(teamHeroes[i].ID);
            }
            temDic.Add("Heros", itList);
            str = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(temDic);
        }
        else
        {
            Debug.LogError("该Team无角色");
        }
        return str;
    }

    /// <summary>
    /// Set by BeAttackByOtherPlayer and consumed by the next Update, which shows the choice dialog
    /// once and clears the flag.
    /// </summary>
    bool isLoadAttackLevel;

    public void Update()
    {
        if (isLoadAttackLevel)
        {
            DialogController.mIns.DialogControllerShow(10109, Fighting, Surrender);
            isLoadAttackLevel = false;
        }
    }

    /// <summary>
    /// Map JSON of the current incoming attack; Fighting parses it again and SurrenderResource
    /// reads the dungeon level from it.
    /// </summary>
    string attackerJson;
    public void BeAttackByOtherPlayer(string json)
    {
        attackerJson = json;
        isLoadAttackLevel = true;
    }

    IEnumerator YieldFightOtherPlayer()
    {
        yield return new WaitForSeconds(10);
        Fighting();
    }

    /// <summary>
    /// The optional Hashtable lets this serve as a dialog callback and also be called directly. It
    /// parses attackerJson into the shared lists, sets the state to BeAttacked and loads the battle
    /// scene.
    /// </summary>
    void Fighting(Hashtable hashtable = null)
    {
        StopCoroutine("YieldFightOtherPlayer");
        AnalyzeMapInfo(attackerJson);
        LocalValue.mIns.gameState = GameState.BeAttacked;
        Application.LoadLevel("LoadBattleMap");

    }

    void Surrender(Hashtable hashtable = null)
    {
        StopCoroutine("YieldFightOtherPlayer");
        StopCoroutine("YieldFightMonster");
        var hash = new Hashtable();
        hash.Add("userid", LocalValue.mIns.playerID);
        // The reply to giveUp is ignored; resources are deducted locally at once.
        WebServer.mIns.LoadDBCode("fight", "giveUp", hash, delegate(string val)
        {

        });
        SurrenderResource();

    }

    /// <summary>
    /// Takes rate percent from each stored resource and from every building component holding
    /// resources. Example: gold 1234 with rate 30 gives 1234*30/100f = 370.2, truncated to 370,
    /// leaving 864.
    /// </summary>
    public void SurrenderResource()
    {
        int dungonLevel = GetDungonLevel(attackerJson);
        int rate = GetRobRate(LocalValue.mIns.heartBuilding.BuildingLevel, dungonLevel);

        LocalValue.mIns.gold -= (int)(LocalValue.mIns.gold * rate / 100f);
        LocalValue.mIns.ore -= (int)(LocalValue.mIns.ore * rate / 100f);
        LocalValue.mIns.spring -= (int)(LocalValue.mIns.spring * rate / 100f);
        foreach (var bc in BuildComponent.BuildComponentList)
        {
            if (bc.resCount > 0)
            {
                bc.resCount -= (int)(bc.resCount * rate / 100f);
            }
        }
    }

    /// <summary>
    /// Picks the robRate row whose Lv equals the building level, then the column for dungeon level
    /// 1 to 9. Any other value, including the 0 that GetDungonLevel returns when the level is
    /// absent, gives aLv10. With no matching row it logs an error and returns 0, so nothing is
    /// deducted.
    /// </summary>
    int GetRobRate(int al, int dl)
    {
        var rob = LocalData.mIns.robRate.Find(p => p.Lv == al);
        if (rob != null)
        {
            if (dl == 1) { return rob.aLv1; }
            if (dl == 2) { return rob.aLv2; }
            if (dl == 3) { return rob.aLv3; }
            if (dl == 4) { return rob.aLv4; }
            if (dl == 5) { return rob.aLv5; }
            if (dl == 6) { return rob.aLv6; }
            if (dl == 7) { return rob.aLv7; }
            if (dl == 8) { return rob.aLv8; }
            if (dl == 9) { return rob.aLv9; }
            return rob.aLv10;
        }
        Debug.LogError("抢劫比例计算错误" + "al=" + al + "+" + "dl=" + dl);
        return 0;
    }

    public void BeAttackByMonster(DigEvent _event)
    {
        var hashtable = new Hashtable();
        hashtable.Add("userid", LocalValue.mIns.playerID);
        // Fetches the player's own map; on success it is parsed and stored as attackerJson before
        // the dialog opens, so Surrender can compute the rate from it.
        WebServer.mIns.LoadDBCode("hero", "getMyMap", hashtable, delegate(string val)
        {
            var response = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<Dictionary<string, object>>(val);
            if (response.ContainsKey("msgid"))
            {
                Debug.LogError("已断线,请重新链接");
            }
            else
            {
                AnalyzeMapInfo(val);
                attackerJson = val;
                DialogController.mIns.DialogControllerShow(10115, FightMonster, Surrender);
            }
        });
    }

    /// <summary>
    /// After ten seconds, closes the tip dialog and starts the monster fight without player input.
    /// </summary>
    IEnumerator YieldFightMonster()
    {
        yield return new WaitForSeconds(10);
        DialogController.mIns.TipDialog.Hide(null);
        FightMonster();
    }

    /// <summary>
    /// Same callback signature as Fighting, but the attack team comes from monsterTeam instead of
    /// parsed JSON.
    /// </summary>
    void FightMonster(Hashtable hashtable = null)
    {
        AddAttackTeam();
        LocalValue.mIns.gameState = GameState.BeAttackedByMonster;
        Application.LoadLevel("LoadBattleMap");
    }

    /// <summary>
    /// Requires monsterTeam to be set. A zero monster ID skips its slot, but the others keep their
    /// slot index as Position: IDs 5,0,7,0,0 give two attackers at positions 0 and 2.
    /// </summary>
    void AddAttackTeam()
    {
        LocalValue.mIns.attackTeam.Clear();
        if (LocalValue.mIns.monsterTeam.MonsterID1 != 0)
        {
            var roleValue1 = new RoleValue();
            roleValue1.TypeID = LocalValue.mIns.monsterTeam.MonsterID1;
            roleValue1.Position = 0;
            roleValue1.Level = LocalValue.mIns.monsterTeam.MonsterLv1;
            roleValue1.IsLock = false;
            LocalValue.mIns.attackTeam.Add(roleValue1);
        }
        if (LocalValue.mIns.monsterTeam.MonsterID2 != 0)
        {
            var roleValue2 = new RoleValue();
            roleValue2.TypeID = LocalValue.mIns.monsterTeam.MonsterID2;
            roleValue2.Position = 1;
            roleValue2.Level = LocalValue.mIns.monsterTeam.MonsterLv2;
            roleValue2.IsLock = false;
            LocalValue.mIns.attackTeam.Add(roleValue2);
        }
        if (LocalValue.mIns.monsterTeam.MonsterID3 != 0)
        {
            var roleValue3 = new RoleValue();
            roleValue3.TypeID = LocalValue.mIns.monsterTeam.MonsterID3;
            roleValue3.Position = 2;
            roleValue3.Level = LocalValue.mIns.monsterTeam.MonsterLv3;
            roleValue3.IsLock = false;
            LocalValue.mIns.attackTeam.Add(roleValue3);
        }
        if (LocalValue.mIns.monsterTeam.MonsterID4 != 0)
        {
            var roleValue4 = new RoleValue();
            roleValue4.TypeID = LocalValue.mIns.monsterTeam.MonsterID4;
            roleValue4.Position = 3;
            roleValue4.Level = LocalValue.mIns.monsterTeam.MonsterLv4;
            roleValue4.IsLock = false;
            LocalValue.mIns.attackTeam.Add(roleValue4);
        }
        if (LocalValue.mIns.monsterTeam.MonsterID5 != 0)
        {
            var roleValue5 = new RoleValue();
            roleValue5.TypeID = LocalValue.mIns.monsterTeam.MonsterID5;
            roleValue5.Position = 4;
            roleValue5.Level = LocalValue.mIns.monsterTeam.MonsterLv5;
            roleValue5.IsLock = false;
            LocalValue.mIns.attackTeam.Add(roleValue5);
        }
    }

    /// <summary>
    /// 引导attack
    /// </summary>
    public void GuidAttack(int teamID)
    {
        // monsterTeam is overwritten even when no team matches; it then becomes null and nothing
        // else happens.
        LocalValue.mIns.monsterTeam = LocalData.mIns.monsterTeam.Find(p => p.TeamID == teamID);
        if (LocalValue.mIns.monsterTeam != null)
        {
            if (teamID == 10001)
            {
                MyTBPan.mIns.CameraMoveTo(new Vector3(460, -180, -9000), gameObject);
            }
            else { MyTBPan.mIns.CameraMoveTo(new Vector3(460, -432, -9000), gameObject); }

            AddAttackTeam();
            BattleController.mIns.mineBattleInfo.Clear();
            // Only tutorial buildings (TutorialType 2) whose BuildingType is not 1 become towers.
            // Each gets a TowerController, and its battle info is registered in the controller's
            // list, which was just cleared.
            foreach (var forTower in BuildComponent.BuildComponentList)
            {
                if (forTower.mBuildingInfo.TutorialType == 2 && forTower.mBuildingInfo.BuildingType != 1)
                {
                    var tower = forTower.gameObject.AddComponent<TowerController>();
                    tower.Initial(forTower.mBuildingInfo.roleValue, forTower.mBuildingInfo.roleValue.role, 0, "Tower");
                    tower.battleInfo.buildComponent = forTower;
                    BattleController.mIns.mineBattleInfo.Add(tower.battleInfo);
                }
            }
            BattleController.mIns.isGameOver = false;
            BattleController.mIns.BeginClick();
        }

    }

    /// <summary>
    /// 引导attack结束
    /// </summary>
    public void GuideAttackEnd(string para)
    {
        // The mission trigger needs a monster team, but the icon reset below runs either way.
        if (LocalValue.mIns.monsterTeam != null)
        {
            MissionManager.mIns.Trigger(ConditionType.Battle, para);
        }
        foreach (var tower in BuildComponent.BuildComponentList)
        {
            if (tower.mBuildingInfo.TutorialType == 2)
            {
                tower.RestNormalIcon();
            }
        }
    }


}
