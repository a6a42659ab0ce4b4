/*
 * Represents one tile of a grid map: what it shows, whether it is open and walkable, and how it is
 * dug open. Setting isOpen, edge or buildingInfo updates sprites, colliders, the A* grid and the
 * map controller as a side effect. A dig goes from GroundOpening (farmer and cooldown widget)
 * through the cooldown callback to a "soil/digFinish" server request, and DigFinishNow applies the
 * reply: events, bounty buildings, rewards and opening the ground. Tiles covered by a multi-tile
 * building are linked through parentMap, and the onConnectWillOpen, onConnectOpen and
 * onConnectCancel events let the anchor tile and its child tiles open, upgrade or roll back
 * together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using PathologicalGames;

/// <summary>
/// MapIndex
/// </summary>
public class Map : MonoBehaviour 
{
	/// <summary>
	/// The edge string.
	/// </summary>
	public string edgeString="0000";

	/// <summary>
	/// Controller of the pooled cooldown widget spawned for a dig in progress; it stays null until
	/// GroundOpening or SlectOpenShow spawns one.
	/// </summary>
	private FarmingColdDown farmingColdDown;
	
	/// <summary>
	/// Grid coordinates; they are passed as (row, column) to MapController and AStarController, and
	/// server requests send column as "x" and row as "y".
	/// </summary>
	public int row;
	public int column;
    /// <summary>
    /// Decoration sprite index used when the tile opens; 0 means no decoration (see
    /// GetLittleCompnentID).
    /// </summary>
    public int littleCompnentID;

    public BoxCollider boxCollider;
    public bool isDebug;
    public UIAtlas atlasCom;
    /// <summary>
    /// Tiles whose decoration IDs GetChildLittleCompnentID collects.
    /// </summary>
    public List<Map> childMaps = new List<Map>();
	
	/// <summary>
	/// Gets or sets a value indicating whether this instance is open.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is open; otherwise, <c>false</c>.
	/// </value>
	private GroundState _isOpen;
    /// <summary>
    /// The events below link tiles around a multi-tile building: a neighbour's dig raises
    /// onConnectWillOpen or onConnectCancel, and the anchor tile passes the opening on through
    /// onConnectOpen.
    /// </summary>
    public delegate void ConnectOpenHandler();
    public delegate void ConnectWillOpenHandler();
    /// <summary>
    /// 邻接格子Open事件对象
    /// </summary>
    public event ConnectOpenHandler onConnectOpen;
    public event ConnectOpenHandler onConnectCancel;
    public event ConnectWillOpenHandler onConnectWillOpen;
    /// <summary>
    /// Each set also picks a new random background from "surface0001" to "surface0009"
    /// (Random.Range on ints excludes 10), even when the value does not change.
    /// </summary>
    public GroundState isOpen
    {
        get
        {
            return _isOpen;
        }
        set
        {
            _isOpen = value;
            // Only an open tile shows its background sprite.
            spriteBack.enabled = (value == GroundState.Open) ? true : false;
            spriteBack.spriteName = "surface000" + Random.Range(1, 10);
            if (value == GroundState.Open)
            {
                // Shows the road decoration only if littleCompnentID is non-zero.
                InstantiateLittle(littleCompnentID);
            }
            // When a child tile of a multi-tile building opens, a ChildMap placeholder is dropped
            // and the parent counts the opening in ChildOpen.
            if (parentMap != null && _isOpen == GroundState.Open)
            {
                if (buildingInfo != null && buildingInfo.BuildingType == BuildType.ChildMap)
                {
                    buildingInfo = null;
                }
                parentMap.ChildOpen();
            }
            // Outside the Map game state the collider depth follows the open state: 0 deep at z 10
            // when open, 50 deep centred at -25 when not. In the Map state it is left alone.
            if (LocalValue.mIns.gameState != GameState.Map)
            {
                if (_isOpen == GroundState.Open)
                {
                    boxCollider.size = new Vector3(92, 64, 0);
                    boxCollider.center = new Vector3(0, 0, 10);
                }
                else
                {
                    boxCollider.size = new Vector3(92, 64, 50);
                    boxCollider.center = new Vector3(0, 0, -25);
                }
            }
        }
    }
	
	/// <summary>
	/// The farmer.
	/// </summary>
	public Transform farmer;
	/// <summary>
	/// The farming colddown.
	/// </summary>
	public Transform farmingColdDownT;

	/// <summary>
	/// The _walk able.
	/// </summary>
	public bool _walkAble;

	/// <summary>
	/// Every write is pushed to the A* grid, so pathfinding sees this tile's walkability at once.
	/// </summary>
	public bool walkAble 
	{
		get 
		{
			return _walkAble;
		} 
		set 
		{
			_walkAble = value;
			AStarController.mIns.SetNode (row, column, value);
		}
	}

	/// <summary>
	/// The sprite back.
	/// </summary>
	public UISprite spriteBack;
	/// <summary>
	/// The is origin.
	/// </summary>
	public bool isOrigin = false;

	private int _edge;
	/// <summary>
	/// Gets or sets the edge.
	/// </summary>
	/// <value>
	/// The edge.
	/// </value>
	public int edge {
		// Non-zero values show the edge sprite. Values 3, 5, 10 and 12 pick one of two random
		// variants; edge 5 gives "MapEdge5_0" or "MapEdge5_1", while edge 7 gives "MapEdge7".
		get {
			return _edge;
		}
		set {
			_edge = value;
			if(_edge!=0)
			{
                spriteEdge.enabled = true;
				if(value==3||value==5||value==10||value==12)
					edgeString = "MapEdge"+edge+"_"+UnityEngine.Random.Range(0,2);
				else
					edgeString = "MapEdge"+edge;
                spriteEdge.spriteName = edgeString;
			}
			else
			{
                spriteEdge.enabled = false;
			}
		}
	}
	/// <summary>
	/// The sprite edge.
	/// </summary>
	public UISprite spriteEdge;
	/// <summary>
	/// The entrance.
	/// </summary>
	GameObject entrance;
	/// <summary>
	/// The farm partical.
	/// </summary>
	GameObject farmPartical;
    /// <summary>
    /// Outline drawn over a building's footprint while a neighbour's dig may open it; made in
    /// CompnentWillOpen and destroyed on connect, cancel or Clear.
    /// </summary>
    GameObject willOpenBorder;
	
	/// <summary>
	/// The _building info.
	/// </summary>
	private BuildingInfo _buildingInfo;

	/// <summary>
	/// The number child count.
	/// </summary>
	public int childCount;
	/// <summary>
	/// The parent map.
	/// </summary>
	public Map parentMap;
    /// <summary>
    /// Neighbour tile whose events this tile is subscribed to after ConnectWillOpen; it is cleared
    /// once either event fires.
    /// </summary>
    private Map listenMap;
	/// <summary>
	/// Gets or sets the building info.
	/// </summary>
	/// <value>
	/// The building info.
	/// </value>
	public BuildingInfo buildingInfo {
		get {
			return _buildingInfo;
		}
		// Setting a building also recomputes walkability and childCount, and it may force the tile
		// open.
		set {
			_buildingInfo = value;
			if(_buildingInfo!=null)
			{
				// Block equal to 1 marks a building that can be walked through.
				if(_buildingInfo.Block==1)
				{
					walkAble=true;
				}
				else
				{
					walkAble=false;
				}

				// Place is "width|height" in tiles, so "2|3" gives childCount 6; ChildOpen
				// compares against this count.
				string[] array=_buildingInfo.Place.Split('|');
				childCount=int.Parse(array[0])*int.Parse(array[1]);

				// Building types outside LocalData's buildingDig list do not need digging: the
				// tile opens at once and the controller is told.
				if(!LocalData.mIns.buildingDig.Contains(_buildingInfo.BuildingType)&&isOpen!=GroundState.Open)
				{
					isOpen=GroundState.Open;
					MapController.mIns.OpenGround(row,column);
				}
			}
			else
			{
				// With no building, walkability follows the open state alone.
				if(isOpen==GroundState.Open)
				{
					walkAble=true;
				}
				else
				{
					walkAble=false;
				}
				childCount=0;
			}
		}
	}

    private UISprite littleSprite;
    private GameObject littleComponent;
	/// <summary>
	/// Registers with the map controller when there is one, and outside the Map state starts with
	/// the deep collider of a closed tile.
	/// </summary>
	private void Start()
	{
        if(MapController.mIns)
            MapController.mIns.AddMap(row,column,this);

        if (LocalValue.mIns.gameState != GameState.Map)
        {
            boxCollider.size = new Vector3(92, 64, 50);
            boxCollider.center = new Vector3(0, 0, -25);
        }
        
	}
	/// <summary>
	/// 第一个格子设置起点
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public void SetOrigin(bool b)
	{
		// Setting isOpen first matters: the setter picks a random surface sprite, and the lines
		// after it replace that with the entrance sprite, atlas, size, offset and depth.
		if(b)
		{
			isOpen=GroundState.Open;
			isOrigin=b;
			MapController.mIns.SetEdge(row,column);
			MapController.mIns.SetEntrance(row,column);
            spriteBack.atlas = atlasCom;
			spriteBack.enabled=true;
			spriteBack.type=UISprite.Type.Simple;
			spriteBack.spriteName="entrance";
			spriteBack.MakePixelPerfect();
			spriteBack.transform.localPosition=new Vector3(0,45,0);
			spriteBack.depth=11;
			walkAble=true;
            spriteBack.Update();
		}
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	public void OnClick()
	{
		// Turns off whichever toggle is active in group 13 before the tile handles the click.
		UIToggle toggle = UIToggle.GetActiveToggle(13);
		if (toggle != null)
		{
			toggle.value = false;
		}
		
		CoverSceneMange.mIns.ExecuteOppositeDelegate(gameObject);
		CompDetailGridContoller.mIns.MoveHide();
		
		// A closed tile hands the click to the map controller; a tile being dug highlights its
		// cooldown widget and shows the round button menu for this tile only.
		if(isOpen==GroundState.Close)
		{
			if(MapController.mIns!=null)
                MapController.mIns.MapClicked(row,column);
		}
		else if(isOpen==GroundState.Opening)
		{
			if(farmingColdDown!=null)
			{
				StartCoroutine(farmingColdDown.PlayLevelUp());
				farmingColdDown.spriteShow.spriteName="frame_gird";
				farmingColdDown.isHightLight=true;
			}
            Map m = this;
            BuildComponent b = null;
            RoleValue r = null;
            BuildingInfo bi = null;
            CompDetailGridContoller.mIns.ShowRoundButton(ref m, ref b,ref r,ref bi);
		}
	}

    /// <summary>
    /// 免费挖地
    /// </summary>
    public void DigMap()
    {
        if(MapController.mIns)
            MapController.mIns.DigMap(row, column);
    }

	/// <summary>
	/// Instantiates the little.
	/// </summary>
	/// <param name="i">The index.</param>
	public void InstantiateLittle(int i)
	{
        // The decoration object is made once and kept; later opens only reactivate it, and Clear
        // deactivates it. Index 0 creates nothing.
        if (i != 0 && littleSprite == null)
        {
            littleComponent = Instantiate(Resources.Load("Compnent/LittleCompnent")) as GameObject;
            littleSprite = littleComponent.GetComponent<UISprite>();
            littleSprite.spriteName = "road_part" + i;
            littleComponent.transform.parent = transform;
            littleComponent.transform.localPosition = Vector3.zero;
            littleComponent.transform.localScale = new Vector3(1, 1, 1);
            littleComponent.transform.localEulerAngles = Vector3.zero;
        }
        else if(i != 0 && littleSprite != null)
        {
            littleComponent.SetActive(true);
        }
	}

	/// <summary>
	/// Rolls a new decoration ID, stores it in littleCompnentID and returns it as
	/// "column,row,id&amp;".
	/// </summary>
	public string GetLittleCompnentID()
	{
        // Roll 0 to 29 gives 0 (no decoration), 30 to 39 gives 201 to 209, 40 to 59 gives 114 to
        // 137, and 60 to 99 gives 101 to 112. For column 4, row 7 and roll 45 drawing 120, the
        // result is "4,7,120&".
        int weight = Random.Range(0, 100);
        int lc = 0;
        if (weight >= 30)
        {
            if (weight >= 30 && weight < 40)
            {
                lc = Random.Range(201, 210);
            }
            else if (weight >= 40 && weight < 60)
            {
                lc = Random.Range(114, 138);
            }
            else
            {
                lc = Random.Range(101, 113);
            }
        }
        littleCompnentID = lc;
        string littleCId = column + "," + row + "," + lc + "&";
		return littleCId;
	}

	/// <summary>
	/// Concatenates the entries of every child tile. With no child tiles the result stays null, not
	/// an empty string.
	/// </summary>
	public string GetChildLittleCompnentID()
	{
		string childLittlecId=null;
		for (int i=0;i<childMaps.Count;i++)
		{
			childLittlecId+=childMaps[i].GetLittleCompnentID();
		}
		return childLittlecId;
	}
	/// <summary>
	/// Grounds the opening.
	/// </summary>
	/// <param name="time">Time.</param>
	public void GroundOpening(int time,bool isInitial=false)
	{
		// Sets Opening before any work, so OnClick treats the tile as a dig in progress.
		isOpen=GroundState.Opening;
		// A widget left by SlectOpenShow is reused. Otherwise a new one is spawned under
		// CoverScene at this tile's x and y and the scene's z.
		if(farmingColdDownT==null)
		{
			farmingColdDownT=PoolManager.Pools["Pool"].Spawn("FarmingColdDown");
			farmingColdDown=farmingColdDownT.GetComponent<FarmingColdDown>();
			farmingColdDownT.transform.parent=HudManage.mIns.CoverScene.transform;
			farmingColdDownT.transform.localScale=new Vector3(1,1,1);
			farmingColdDownT.transform.position=new Vector3(transform.position.x,transform.position.y,HudManage.mIns.CoverScene.transform.position.z);
			farmingColdDownT.transform.localEulerAngles=Vector3.zero;
			farmingColdDown.belongToMap=this;
			farmingColdDown.gameObject.SetActive(true);
		}
		// A live dig reuses a farmer already walking back if there is one; otherwise a new farmer
		// is spawned at the entrance and walks here.
		if(!isInitial)
		{
			monsterPath=MapController.mIns.FindGoBackFarmer();
			if(monsterPath!=null)
			{
				monsterPath.StopGoBack();
				monsterPath.WalkTo(row,column,MonsterState.Digging,600);
			}
			else
			{
				farmer=PoolManager.Pools["Pool"].Spawn("Farmer");
				farmer.transform.parent=HudManage.mIns.CoverScene.transform;
				farmer.transform.localScale=new Vector3(1,1,1);
				farmer.transform.localEulerAngles=new Vector3(0,180,0);
				farmer.transform.position=MapController.mIns.GetEntrancePosition();
				monsterPath=farmer.GetComponent<MonsterPath>();
				monsterPath.WalkTo(row,column,MonsterState.Digging,600);
			}
		}
		else
		{
			// isInitial restores a dig already running: a farmer is placed at the closest point on
			// the path from the entrance and goes straight to the end of its walk.
			farmer=PoolManager.Pools["Pool"].Spawn("Farmer");
			farmer.transform.parent=HudManage.mIns.CoverScene.transform;
			farmer.transform.localScale=new Vector3(1,1,1);
			farmer.transform.localEulerAngles=new Vector3(0,180,0);
            //搜寻出入口寻路计算出合格的终点
            farmer.transform.position = AStarController.mIns.FindClosedPoint(MapController.mIns.entranceColumn, MapController.mIns.entranceRow, column, row);
			monsterPath=farmer.GetComponent<MonsterPath>();
			monsterPath.targetColumn=this.column; 
			monsterPath.targetRow=this.row;
			monsterPath.WalkEnd(farmer.transform.position,transform.position);
		}
		FarmingColdDownStart(time);
    }

	/// <summary>
	/// The monster path.
	/// </summary>
	public MonsterPath monsterPath;
	
	/// <summary>
	/// Starts the countdown. Its callback either completes the dig or rolls it back, and it is also
	/// restarted from DigFinishNow when the server adds time.
	/// </summary>
	private void FarmingColdDownStart(int time)
	{
		farmingColdDown.StartFarm(time,this,(FarmerOverType _overType)=>{
			if(_overType==FarmerOverType.Success)
			{
				// Success does not open the ground here; it sends the digFinish request and the
				// reply does the rest.
				Hashtable t=new Hashtable();
				t.Add("x",column);
				t.Add("y",row);
				t.Add("userid",LocalValue.mIns.playerID);
				DigFinish(t);
                
                // Tutorial step for two mission IDs: the target tile is read from PurposeData1 as
                // "column,row" of the mission whose TutorialId is the current ID minus 2. If this
                // tile matches, the entry two places after the current mission's entry in the list
                // is opened, and the current mission is jumped and removed.
                if(LocalValue.mIns.guideState == GuideState.Guide && LocalValue.mIns.missionValue.Count > 0)
                {
                    if ( LocalValue.mIns.missionValue[0].ID == 1007 || LocalValue.mIns.missionValue[0].ID == 1011 )
                    {
                        Mission currentMisson = LocalData.mIns.mission.Find(p => p.TutorialId == LocalValue.mIns.missionValue[0].ID - 2);
                        string[] str = currentMisson.PurposeData1.Split(',');
                        if (column == int.Parse(str[0]) && row == int.Parse(str[1]))
                        {
                            ArrowController.mIns.Hide();
                            Mission nextMisson = null;
                            for (int i = 0; i < LocalData.mIns.mission.Count; i++)
                            {
                                if (LocalData.mIns.mission[i].TutorialId == LocalValue.mIns.missionValue[0].ID && (i + 2) < LocalData.mIns.mission.Count)
                                {
                                    nextMisson = LocalData.mIns.mission[i + 2];
                                    break;
                                }
                            }
                            if (nextMisson != null)
                            {
                                MissionManager.mIns.OpenMission(nextMisson, false);
                            }
                            MissionManager.mIns.JumpMission(LocalValue.mIns.missionValue[0].ID);
                            LocalValue.mIns.missionValue.Remove(LocalValue.mIns.missionValue[0]);
                        }
                    }
                }
                
			}
			else if(_overType==FarmerOverType.Cancel)
			{
				// Cancel returns the farmer to the pool count, drops the widget, sends the farmer
				// back to the entrance, and lets listening neighbours undo their will-open state.
				isOpen=GroundState.Close;
                LocalValue.mIns.currentFarmer++;
				PoolManager.Pools["Pool"].Despawn(farmingColdDownT);
				farmingColdDownT=null;
				if(monsterPath)
				{
					monsterPath.WalkTo(MapController.mIns.entranceRow,MapController.mIns.entranceColumn,MonsterState.Attacking,600);
					monsterPath=null;
				}
                //partical
				if(farmPartical)
				{
					Destroy(farmPartical);
				}
                
                if(onConnectCancel != null)
                {
                    onConnectCancel();
                }
			}
		});
	}

    
    /// <summary>
    /// The digFinish request is sent with the given table; DigFinishNow handles the reply.
    /// </summary>
    private void DigFinish(Hashtable tt)
	{
		//挖地完成需要后台返回信息
		WebServer.mIns.LoadDBCode ("soil", "digFinish",tt,(string val)=>{
            DigFinishNow(val);
        });
		
	}
    public void DigFinishNow(string val)
    {

        // Nested objects are serialized back to JSON and deserialized again to get them as
        // dictionaries.
        Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
        if (output.ContainsKey("event"))
        {
            string eventstr = JsonWriter.Serialize(output["event"]);
            Dictionary<string, object> eventPlayer = JsonReader.Deserialize<Dictionary<string, object>>(eventstr);
            // An EventId whose dig event is a monster attack starts a battle and records this tile
            // as the spawn point.
            if (eventPlayer.ContainsKey("EventId"))
            {
                int eventid = int.Parse(eventPlayer["EventId"].ToString());
                DigEvent de = LocalData.mIns.digEvent.Find(p => p.EventID == eventid);
                if (de != null && de.EventType == (int)DigEventType.MonsterAggress)
                {
                    LocalValue.mIns.digEvent = de;
                    LocalValue.mIns.monsterTeam = LocalData.mIns.monsterTeam.Find(p => p.TeamID == LocalValue.mIns.digEvent.TeamID);
                    BattleManager.mIns.BeAttackByMonster(LocalValue.mIns.digEvent);
                    LocalValue.mIns.bornMapX = column;
                    LocalValue.mIns.bornMapY = row;
                }
            }
            if (eventPlayer.ContainsKey("farmerDisappear"))
            {
                float time = float.Parse(eventPlayer["farmerDisappear"].ToString());//农民消失时间
                TopInfoController.mIns.FarmerDisappear(time);
            }
            if (eventPlayer.ContainsKey("goldAdd"))
            {
                int goldAdd = int.Parse(eventPlayer["goldAdd"].ToString());//金币奖励
                TopInfoController.mIns.DigGoldAdd(goldAdd);
            }
            if (eventPlayer.ContainsKey("timeAdd"))
            {
                int timeAdd = int.Parse(eventPlayer["timeAdd"].ToString());//时间增加
                // Positive extra time restarts the cooldown and returns early, so a "message" in
                // the same reply is not handled.
                if (timeAdd > 0)
                {
                    FarmingColdDownStart(timeAdd);
                    return;
                }
            }
        }
        if (output.ContainsKey("message"))
        {
            string str = JsonWriter.Serialize(output["message"]);
            Dictionary<string, object> message = JsonReader.Deserialize<Dictionary<string, object>>(str);
            //生成奖励提示
            bool getBounty=GetBounty(output);
            //默认10为服务器强制开地
            if (message.ContainsKey("msgid"))
            {
                string msgid = message["msgid"].ToString();
                if (msgid != "200" && msgid != "10")
                {
                    Debug.LogWarning("digFinish" + column + "/" + row + val);
                    DialogController.mIns.DialogControllerShow(msgid, null, null);
                }
                else if (msgid == "200" || msgid == "10")
                {
                    AudioManager.mIns.PlaySound(ESoundName.sound_dig003);
                    // A Container or Wild bounty (GetBounty returns true) keeps the tile closed
                    // and cancels neighbours. Any other reply opens it, pays the bonus, triggers
                    // the dig mission and notifies neighbours through onConnectWillOpen.
                    if (!getBounty)
                    {
                        if(output.ContainsKey("bonus"))
                        {
                            string bonusString= JsonWriter.Serialize(output["bonus"]);
                            Dictionary<string, object> bonus=JsonReader.Deserialize<Dictionary<string, object>>(bonusString);
                            // NoticeNeighborConnect runs as part of this call, and the buildID it
                            // returns goes to the bonus handler.
                            MMtool.Bonus(bonus,MapController.mIns.NoticeNeighborConnect(row, column).buildID,true);

                        }
                        MapController.mIns.OpenGround(row, column);
                        MissionManager.mIns.Trigger(ConditionType.Dig, "1");
                        walkAble = true;
                        
                        if(onConnectWillOpen != null)
                        {
                            onConnectWillOpen();
                        }
                        
                        // A non-Heart building on the tile is dropped once the ground opens; this
                        // also recomputes walkability and childCount through the setter.
                        if (buildingInfo != null && buildingInfo.BuildingType != BuildType.Heart)
                        {
                            buildingInfo = null;
                        }
                    }
                    else
                    {
                        if (onConnectCancel != null)
                        {
                            onConnectCancel();
                        }
                        isOpen = GroundState.Close;
                    }
                    // On either branch the dig is ended: the widget is despawned and the farmer
                    // heads to the entrance, with currentFarmer counting it back.
                    if (farmingColdDownT)
                    {
                        PoolManager.Pools["Pool"].Despawn(farmingColdDownT);
                        farmingColdDownT = null;
                    }
                    if (monsterPath)
                    {
                        monsterPath.WalkTo(MapController.mIns.entranceRow, MapController.mIns.entranceColumn, MonsterState.Attacking, 600);
                        monsterPath = null;
                        LocalValue.mIns.currentFarmer++;
                    }
                    if (farmPartical)
                    {
                        Destroy(farmPartical);
                    }

                    // A Container component is destroyed only when the ground actually opened.
                    if(buildComponent != null && !getBounty && buildComponent.mBuildingInfo != null && buildComponent.mBuildingInfo.BuildingType == BuildType.Container)
                    {
                        Destroy(buildComponent.gameObject);
                    }
                    StartCoroutine(PlayVfx(PathString.Component_Destruct,0.5f));
                }
                // A "Time" entry resets the cooldown's remaining time whatever msgid was.
                if (message.ContainsKey("Time"))
                {
                    farmingColdDown.SetCdLeftTime((int)message["Time"]);
                }
            }
            else
            {
                return;
            }
        }
    }
	/// <summary>
	/// Places the building named in "bounty" and returns true only for Container or Wild types;
	/// Heart and Hatching bounties are placed but return false.
	/// </summary>
	bool GetBounty(Dictionary<string, object> output)
	{
		bool isBounty=false;
		if(output.ContainsKey("bounty"))
		{
			string bountyString=JsonWriter.Serialize(output["bounty"]);
			Dictionary<string,object> bountyDic=JsonReader.Deserialize<Dictionary<string,object>>(bountyString);
			if(bountyDic.ContainsKey("typeID"))
			{
                int bountyOwnId = int.Parse(bountyDic["ownID"].ToString());
				int buildingID=int.Parse(bountyDic["typeID"].ToString());
                
				// The template is copied, so the instance keeps its own ownID and a new RoleValue
				// with a copied role, if one matches MonsterID.
				BuildingInfo bi=LocalData.mIns.buildingInfoList.Find(p=>p.BuildingID==buildingID).getCopy() ;
                bi.buildID = bountyOwnId;
                bi.roleValue = new RoleValue();
                bi.roleValue.ID = bountyOwnId.ToString();
                Role r = LocalData.mIns.role.Find(p => p.RoleID == bi.MonsterID);
                if (r != null)
                {
                    bi.roleValue.role = r.getCopy();
                    bi.roleValue.TypeID = r.RoleID;  
                }
                
				// A Heart becomes this tile's own building and plays a level-up effect sized by
				// footprint ("1|1", "2|2", or any other) for 2 seconds.
				if(bi.BuildingType==BuildType.Heart)
				{
					buildingInfo=bi;
					LocalValue.mIns.buildingInfo.Add(bi);
                    string[] place = bi.Place.Split('|');
                    InstialCompent(ref bi, int.Parse(place[0]), int.Parse(place[1]));
                    if(bi.Place == "1|1")
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp, 2));
                    else if(bi.Place == "2|2")
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp2, 2));
                    else
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp3, 2));
                }
                else if (bi.BuildingType == BuildType.Hatching)
                {
                    AudioManager.mIns.PlaySound(ESoundName.sound_dig005);
                    int roleownId = int.Parse(bountyDic["attachID"].ToString());
                    int roleBuildingId = int.Parse(bountyDic["attachTYID"].ToString());
                    BuildingInfo roleInfo = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == roleBuildingId).getCopy();
                    roleInfo.buildID = roleownId;
                    LocalValue.mIns.buildingInfo.Add(roleInfo);
                    LocalValue.mIns.buildingInfo.Add(bi);
                    //在地图实例化部件实例
                    string[] place = bi.Place.Split('|');
                    int x = int.Parse(bountyDic["x"].ToString());
                    int y = int.Parse(bountyDic["y"].ToString());
                    InstialCompent(ref bi, MapController.mIns.maps[x,y], int.Parse(place[0]), int.Parse(place[1]));
                    
                    if (bi.Place == "1|1")
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp, 1));
                    else if (bi.Place == "2|2")
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp2, 1));
                    else
                        StartCoroutine(PlayVfx(PathString.Component_LevelUp3, 1));
                }
                else if (bi.BuildingType == BuildType.Container || bi.BuildingType == BuildType.Wild)
                {
                    LocalValue.mIns.buildingInfo.Add(bi);
                    //在地图实例化部件实例
                    string[] place = bi.Place.Split('|');
                    InstialCompent(ref bi, int.Parse(place[0]), int.Parse(place[1]));
                    isBounty = true;
                }
			}
		}
		return isBounty;
	}

    /// <summary>
    /// Ground-hit particle parented to this tile; it is destroyed when the dig ends, is cancelled,
    /// or in Clear.
    /// </summary>
    public void AddPartical()
    {
        farmPartical = Instantiate(Resources.Load("Particals/Ground_Hit")) as GameObject;
        farmPartical.transform.parent=transform;
		farmPartical.transform.localPosition=Vector3.zero;
		farmPartical.transform.localEulerAngles=new Vector3(-90,0,0);
		farmPartical.transform.localScale=new Vector3(1,1,1);
    }

	/// <summary>
	/// Spawns the "can't open" sprite on this tile and despawns it back to the pool after 1 second.
	/// </summary>
	public void CantOpenShow()
	{
		Transform t=PoolManager.Pools["Pool"].Spawn("SpriteCantOpen");
		t.transform.parent=transform;
		t.transform.localScale=new Vector3(1,1,1);
		t.transform.localPosition=new Vector3(0,0,0);
		t.transform.localEulerAngles=Vector3.zero;
		PoolManager.Pools["Pool"].Despawn(t,1);
	}

	/// <summary>
	/// Shows a preview cooldown widget with the estimated dig time, only if none exists. A
	/// Container tile uses moveCompPanel as parent; other tiles use CoverScene.
	/// </summary>
	public void SlectOpenShow()
	{
		if(farmingColdDownT==null)
		{
            Transform parent=null;
            if (buildingInfo != null && buildingInfo.BuildingType == BuildType.Container)
            {
                parent = HudManage.mIns.moveCompPanel.transform;
            }
            else
            {
                parent = HudManage.mIns.CoverScene.transform;
            }
            farmingColdDownT = PoolManager.Pools["Pool"].Spawn("FarmingColdDown");
            farmingColdDown = farmingColdDownT.GetComponent<FarmingColdDown>();
            farmingColdDownT.transform.parent = parent;
            farmingColdDownT.transform.localScale = new Vector3(1, 1, 1);
            farmingColdDownT.transform.position = new Vector3(transform.position.x, transform.position.y, parent.position.z);
            farmingColdDownT.transform.localEulerAngles = Vector3.zero;
            farmingColdDown.EstimateTime(DigCostTime());
            farmingColdDown.spriteShow.spriteName = "frame_gird";
			farmingColdDown.belongToMap=this;
			farmingColdDown.isHightLight=true;
			farmingColdDown.gameObject.SetActive(true);
            NGUITools.MarkParentAsChanged(farmingColdDownT.gameObject);
		}
	}
	/// <summary>
	/// Containers cost no time. Otherwise the time comes from the groundCondition entry whose id
	/// equals this tile's row, so dig time depends only on the row.
	/// </summary>
	public int DigCostTime()
	{
        if(buildingInfo!=null&&buildingInfo.BuildingType==BuildType.Container)
            return 0;
		return LocalData.mIns.groundCondition.Find(p=>p.id==row).Cdtime;
	}
	
	/// <summary>
	/// Needs a building on this tile. The sprite covers the whole footprint and is shifted half a
	/// footprint right and down minus one tile, so for "2|2" it spans 2×widthy by 2×height with
	/// offset (widthy/2, -height/2), centred on the block this tile anchors.
	/// </summary>
	public void CantOpenShowByParent()
	{
        GameObject cantOpenPrefeb = Instantiate(Resources.Load("Compnent/SpriteCantOpen")) as GameObject;
        UISprite uiSprite = cantOpenPrefeb.GetComponent<UISprite>();
        string[] place = buildingInfo.Place.Split('|');
        uiSprite.width = int.Parse(place[0]) * MapController.mIns.widthy;
        uiSprite.height = int.Parse(place[1]) * MapController.mIns.height;
		cantOpenPrefeb.transform.parent=transform;
		cantOpenPrefeb.transform.localScale=new Vector3(1,1,1);
		cantOpenPrefeb.transform.localPosition=new Vector3((MapController.mIns.widthy * (int.Parse(place[0])-1) / 2),-MapController.mIns.height * (int.Parse(place[1])-1) / 2,0);
		cantOpenPrefeb.transform.localEulerAngles=Vector3.zero;
		Destroy(cantOpenPrefeb,1.0f);
	}
	/// <summary>
	/// Instialises the compent.
	/// </summary>
	/// <returns>The compent.</returns>
	public BuildComponent InstialCompent(ref BuildingInfo _bi,int _x,int _y)
	{
        // Returns null for a Heart outside the Map state and for Soil. Any other type is built
        // under CoverScene and anchored to this tile.
        if (LocalValue.mIns.gameState != GameState.Map && _bi.BuildingType == BuildType.Heart)
        {
            return null;
        }
        else if (_bi.BuildingType != BuildType.Soil)
        {
            GameObject _buildComponent = NGUITools.AddChild(HudManage.mIns.CoverScene, HudManage.mIns.ComponentBuild);
            BuildComponent _bc = _buildComponent.GetComponent<BuildComponent>();
            _bc.BeginBuilt(ref _bi, this, _x, _y);
            return _bc;
        }
        return null;
	}

    /// <summary>
    /// Builds on the given tile without the state or type checks of the other overload.
    /// </summary>
    public BuildComponent InstialCompent(ref BuildingInfo _bi, Map map, int _x, int _y)
    {
        GameObject _buildComponent = NGUITools.AddChild(HudManage.mIns.CoverScene, HudManage.mIns.ComponentBuild);
        BuildComponent _bc = _buildComponent.GetComponent<BuildComponent>();
        _bc.BeginBuilt(ref _bi, map, _x, _y);
        return _bc;
    }

	private BuildComponent buildComponent;
	/// <summary>
	/// Sets the build component.
	/// </summary>
	/// <param name="_b">_b.</param>
	public void SetBuildComponent(BuildComponent _b)
	{
		// Only Mine components track resource changes. The current spring, ore and gold values are
		// written once, then kept in sync through LocalValue's events until OnDestroy.
		buildComponent=_b;

        if(_b.mBuildingInfo!=null&&_b.mBuildingInfo.BuildingType==BuildType.Mine)
        {
            OnSpringChange(LocalValue.mIns.spring);
            OnOreChange(LocalValue.mIns.ore);
            OnGoldChange(LocalValue.mIns.gold);
            LocalValue.mIns.OnGoldChange += new LocalValue.GoldHandler(OnGoldChange);
            LocalValue.mIns.OnOreChange += new LocalValue.OreHandler(OnOreChange);
            LocalValue.mIns.OnSpringChange += new LocalValue.SpringHandler(OnSpringChange);
        }
	}

    /// <summary>
    /// Each handler writes into the LocalValue building entry with the same buildID as this tile's
    /// component, if such an entry exists.
    /// </summary>
    private void OnSpringChange(int data)
    {
        BuildingInfo building= LocalValue.mIns.buildingInfo.Find(p=>p.buildID==buildComponent.mBuildingInfo.buildID);
        if (building != null)
        {
            building.SpringRob = data;
        }
    }
    private void OnOreChange(int data)
    {
        BuildingInfo building = LocalValue.mIns.buildingInfo.Find(p => p.buildID == buildComponent.mBuildingInfo.buildID);
        if (building != null)
        {
            building.MineRob = data;
        }
    }
    private void OnGoldChange(int data)
    {
        BuildingInfo building = LocalValue.mIns.buildingInfo.Find(p => p.buildID == buildComponent.mBuildingInfo.buildID);
        if (building != null)
        {
            building.GoldRob = data;
        }
    }
    /// <summary>
    /// Drops the three subscriptions; a delegate built from the same method compares equal, and
    /// removing one that was never added does nothing.
    /// </summary>
    void OnDestroy()
    {
        LocalValue.mIns.OnGoldChange -= new LocalValue.GoldHandler(OnGoldChange);
        LocalValue.mIns.OnOreChange -= new LocalValue.OreHandler(OnOreChange);
        LocalValue.mIns.OnSpringChange -= new LocalValue.SpringHandler(OnSpringChange);
    }
	/// <summary>
	/// 即将开启建筑
	/// </summary>
	public void CompnentWillOpen()
	{
		//有家的建筑
		if(buildingInfo!=null)
		{
			// Only the building's anchor tile (parentMap is itself) draws the outline, at most
			// once, sized and offset like CantOpenShowByParent. Four BuildingIDs get their own
			// tint.
			if(parentMap==this&&willOpenBorder==null)
			{
				string[] place = buildingInfo.Place.Split('|');
				int x=int.Parse(place[0]);
				int y=int.Parse(place[1]);
				willOpenBorder = Instantiate(Resources.Load("Compnent/MinerPrefeb")) as GameObject;
				UISprite uiSprite = willOpenBorder.GetComponent<UISprite>();
				willOpenBorder.transform.parent=transform;
				willOpenBorder.transform.localPosition = new Vector3((MapController.mIns.widthy * (x-1) / 2),-MapController.mIns.height * (y-1) / 2);
				willOpenBorder.transform.localEulerAngles=Vector3.zero;
				willOpenBorder.transform.localScale=new Vector3(1,1,1);
				uiSprite.width = x * MapController.mIns.widthy;
				uiSprite.height = y * MapController.mIns.height;
                if (buildingInfo.BuildingID == 3001)
                        uiSprite.color =new Color32(255,171,0,255);
                else if(buildingInfo.BuildingID == 3101)
                    uiSprite.color = new Color32(0, 200, 255, 255);
                else if (buildingInfo.BuildingID == 3301)
                    uiSprite.color = new Color32(222, 0, 255, 255);
                else if (buildingInfo.BuildingID == 2001)
                    uiSprite.color = new Color32(255,30,0,255);

			}
		}
    }
    /// <summary>
    /// 把当前格子绑定到父极目的标记格子上并且监听其Open事件。
    /// </summary>
    /// <param name="m"></param>
    public void SetParentMap(Map m)
    {
        // Only Furnace child tiles listen for the anchor's onConnectOpen. buildingInfo must be set
        // before this call.
        parentMap = m;
        if (buildingInfo.BuildingType == BuildType.Furnace)
        {
            m.onConnectOpen += new ConnectOpenHandler(OnConnectOpen);
        }
    }

    /// <summary>
    /// 当邻格监听到可开启时做的操作，比如墙体显示为WillOpen状态
    /// </summary>
    /// <param name="m"></param>
    public void ConnectWillOpen(Map m)
    {
        //显示边境包围建筑将要开启提示。
        CompnentWillOpen();

        // Subscribes to the digging neighbour: its successful dig calls ConnectOpen, and its
        // cancel calls ConnectCancel.
        listenMap = m;
        listenMap.onConnectWillOpen += ConnectOpen;
        listenMap.onConnectCancel += ConnectCancel;
        
         
    }

    /// <summary>
    /// Unsubscribes from the neighbour and removes the outline; the building stays as it was.
    /// </summary>
    void ConnectCancel()
    {
        if (listenMap)
        {
            listenMap.onConnectWillOpen -= ConnectOpen;
            listenMap.onConnectCancel -= ConnectCancel;
            listenMap = null;
        }
        if (willOpenBorder)
        {
            Destroy(willOpenBorder);
        }
    }
    /// <summary>
    /// 当表示Open可开启状态的格子开启时通知子格子做开启动作，比如动画
    /// </summary>
    public void ConnectOpen()
    {
        // Unsubscribes before firing onConnectOpen, so a later event from the same neighbour
        // cannot open the building again.
        AudioManager.mIns.PlaySound(ESoundName.sound_dig004);

        if (listenMap)
        {
            listenMap.onConnectWillOpen -= ConnectOpen;
            listenMap.onConnectCancel -= ConnectCancel;
            listenMap = null;
        }
        if (onConnectOpen != null)
        {
            onConnectOpen();
        }

        if (willOpenBorder)
        {
            Destroy(willOpenBorder);
        }
    }

    /// <summary>
    /// 当监听到可开启触发事件时做开启操作
    /// </summary>
    private void OnConnectOpen()
    {
        // Unsubscribes from the parent first, so each child tile reacts only once; it then opens
        // the ground and upgrades the building.
        if (parentMap)
        {
            parentMap.onConnectOpen -= OnConnectOpen;
        }

        isOpen = GroundState.Open;
        MapController.mIns.OpenGround(row, column);
        UpdateBuilding(buildingInfo);
    }

    /// <summary>
    /// Swaps in the upgraded building. Only the anchor tile plays the effects, refreshes the
    /// component and, in the Map state, triggers the activation mission with the previous
    /// building's ID.
    /// </summary>
    private void UpdateBuilding(BuildingInfo b)
    {
        BuildingInfo uppdateablebuildingInfo = GetUpdateBuidingInfo(b);
        if (uppdateablebuildingInfo != null)
        {
            buildingInfo = uppdateablebuildingInfo;
            if (parentMap == this)
            {
				GameObject _buildCompVfx=null;
                // The effect prefab follows the footprint: "1|1", "2|2", or any other. The scale
                // animation below groups "3|3" with "2|2" instead.
                if (uppdateablebuildingInfo.Place=="1|1")
                {
					_buildCompVfx=Instantiate(Resources.Load(PathString.Component_LevelUp)) as GameObject;
                }
                else if (uppdateablebuildingInfo.Place=="2|2")
                {
					_buildCompVfx=Instantiate(Resources.Load(PathString.Component_LevelUp2)) as GameObject;
                }
                else
                {
					_buildCompVfx=Instantiate(Resources.Load(PathString.Component_LevelUp3)) as GameObject;
                }
				_buildCompVfx.transform.parent=HudManage.mIns.VfxScene.transform;
                if (buildComponent != null)
                    _buildCompVfx.transform.localPosition = new Vector3(buildComponent.transform.position.x, buildComponent.transform.position.y, 0);
				Destroy(_buildCompVfx,2);
                if (buildComponent != null)
                {
                    buildComponent.UpdateBuilding(buildingInfo);
                    if (uppdateablebuildingInfo.Place == "1|1")
                    {
                        StartCoroutine(buildComponent.PlayLevelUp(PathString.Component_scale1,0));
                    }
                    else if (uppdateablebuildingInfo.Place == "2|2" || uppdateablebuildingInfo.Place == "3|3")
                    {
                        StartCoroutine(buildComponent.PlayLevelUp(PathString.Component_scale2,0));
                    }
                    else
                    {
                        StartCoroutine(buildComponent.PlayLevelUp(PathString.Component_scale3,0));
                    }
                    buildComponent.InitVfx();
                }
                if (LocalValue.mIns.gameState == GameState.Map)
                {
                    MissionManager.mIns.Trigger(ConditionType.ActiveComponent, b.BuildingID.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Builds the upgraded instance from the template named by BuildingRequire, keeping buildID and
    /// the role TypeID.
    /// </summary>
    public static BuildingInfo GetUpdateBuidingInfo(BuildingInfo b)
    {
        int nextID = b.BuildingRequire;
        BuildingInfo bi = LocalData.mIns.buildingInfoList.Find(p => p.BuildingID == nextID).getCopy();
        if (!bi.IsBuildingLevelnot())
        {
            bi = bi.getCopy();
            bi.buildID = b.buildID;

            bi.roleValue = new RoleValue();
            bi.roleValue.ID = b.buildID.ToString();
            bi.roleValue.TypeID = b.roleValue.TypeID;
			Role r = LocalData.mIns.role.Find(p => p.RoleID == bi.MonsterID);
			if(r!=null)
			{
				bi.roleValue.role = r.getCopy();
			}
			
            return bi;
        }
        else
        {
            // When IsBuildingLevelnot is true, the template is replaced by the building of the
            // same type whose level equals the heart building's level.
            BuildingInfo nextbi = LocalData.mIns.buildingInfoList.Find(p => p.BuildingType == bi.BuildingType && p.BuildingLevel == LocalValue.mIns.heartBuilding.BuildingLevel);
            bi = nextbi.getCopy();
            bi.buildID = b.buildID;

            bi.roleValue = new RoleValue();
            bi.roleValue.ID = b.buildID.ToString();
            bi.roleValue.TypeID = b.roleValue.TypeID;
            Role r = LocalData.mIns.role.Find(p => p.RoleID == bi.MonsterID);
			if(r!=null)
			{
				bi.roleValue.role = r.getCopy();
			}

            return bi;
        }
    }
    /// <summary>
    /// 记录子格子开启
    /// </summary>
    int childOpenCount=0;
	public void ChildOpen()
	{
		// When every child tile has opened (count equal to childCount), childCount is reset to 0
		// so the hide runs only once, and the ChildMap component hides itself.
		if(buildingInfo!=null&&buildingInfo.BuildingType==BuildType.ChildMap)
		{
			childOpenCount++;
			if(childCount!=0&&childOpenCount==childCount)
			{
				childCount=0;
				if(buildComponent!=null)
					buildComponent.HideMyself(null);
			}
		}
	}

	public void SpeedUp()
	{
		if(farmingColdDown!=null)
		{
		    // The dialog shows the diamond cost of the remaining cooldown; confirming calls
		    // SpeedUpCallBack.
		    DialogController.mIns.DialogControllerShow(10005, SpeedUpCallBack,null, null,LocalValue.mIns.DiamonCost( farmingColdDown.CdCount()));
		}
	}

	public void SpeedUpCallBack(Hashtable hashtable)
	{
		// Checks the cooldown again, because it may have ended while the dialog was open.
		if(farmingColdDown.CdCount()>0)
		{
			int dia=LocalValue.mIns.DiamonCost(farmingColdDown.CdCount());
            if(LocalValue.mIns.GemCanBuyWithDialog(dia))
			{
				Hashtable t=new Hashtable();
                t.Add("userid", LocalValue.mIns.playerID);
				t.Add("x",column);
				t.Add("y",row);
                t.Add("dia", dia);
				// The gems are taken off locally and the countdown is finished before the
				// digFinish request with "dia" is sent.
				LocalValue.mIns.gem-=dia;
				farmingColdDown.FashFinish();
				DigFinish(t);
			}
		}
	}

	public void CancelOpen()
	{
		DialogController.mIns.DialogControllerShow(10007, CancelEnd,null, null);
	}

	public void CancelEnd(Hashtable hashtable)
	{
		Hashtable t=new Hashtable();
		t.Add("userid",LocalValue.mIns.playerID);
		t.Add("x",column);
		t.Add("y",row);
		// A failure msgid shows its dialog. On success, if time remains, half of each requirement
		// of this row's groundCondition is refunded (">> 1" rounds down, so 15 gives 7), and the
		// cooldown is cancelled.
		WebServer.mIns.LoadDBCode ("soil", "cancel",t,(string val)=>{
			Dictionary<string, object> output = JsonReader.Deserialize<Dictionary<string, object>>(val);
			if (output.ContainsKey("msgid"))
			{
				string msgid = output["msgid"].ToString();
				if (msgid != "200")
				{
                    DialogController.mIns.DialogControllerShow(msgid, null, null);
				}
				else
				{
					GroundCondition gct= LocalData.mIns.groundCondition.Find(p=>p.id==row);
					if(farmingColdDown.CdCount()>0)
					{
                        StartCoroutine(LocalValue.mIns.ReapAndPay(false,gameObject.transform.localPosition,(gct.GoldRequire>>1),(gct.OreRequire>>1),(gct.SpringRequire>>1),(gct.GemRequire>>1)));

					}
					farmingColdDown.Cancel();
				}
			}
		});
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		// Resets the tile to a closed, unwalkable, undecorated state and returns pooled objects.
		// Through the setters this also updates the A* grid and the edge sprite.
		isOpen=GroundState.Close;
		walkAble=false;
		spriteEdge.enabled=false;
		spriteBack.enabled=false;
		edge=0;
		if(farmingColdDownT!=null && farmingColdDownT.gameObject.activeInHierarchy)
		{
			PoolManager.Pools["Pool"].Despawn(farmingColdDownT);
			farmingColdDownT=null;
		}
		if(farmer!=null && farmer.gameObject.activeInHierarchy)
			PoolManager.Pools["Pool"].Despawn(farmer);
        
		if(buildComponent!=null)
			buildComponent.ClearFarmer();
        if (littleSprite)
        {
            littleSprite.gameObject.SetActive(false);
        }

        if (farmPartical)
        {
            Destroy(farmPartical);
        }

        // Here the collider is set from the game state alone: deep outside the Map state, shallow
        // inside it.
        if (LocalValue.mIns.gameState != GameState.Map)
        {
            boxCollider.size = new Vector3(92, 64, 50);
            boxCollider.center = new Vector3(0, 0, -25);
        }
        else
        {
            boxCollider.size = new Vector3(92, 64, 0);
            boxCollider.center = new Vector3(0, 0, 10);
        }
        if (willOpenBorder)
        {
            Destroy(willOpenBorder);
        }
	}

	/// <summary>
	/// Plays the vfx.
	/// </summary>
	/// <returns>The vfx.</returns>
	/// <param name="path">Path.</param>
	/// <param name="life">Life.</param>
	public IEnumerator PlayVfx(string path,float life=0)
	{
		// The effect is placed at this tile's local position under VfxScene. With life 0 it is
		// never destroyed.
		GameObject Vfx = Instantiate(Resources.Load(path)) as GameObject;
		Vfx.transform.parent = HudManage.mIns.VfxScene.transform;
		Vfx.transform.localPosition = transform.localPosition;
		Vfx.transform.localEulerAngles = new Vector3(0, 0, 0);
		Vfx.transform.localScale = Vector3.one;
		yield return new WaitForSeconds(life);	
		if(life!=0)
			Destroy(Vfx);
	}
	/// <summary>
	/// Shows the gem open dialoge.
	/// </summary>
    public void ShowGemOpenDialoge()
    {
        // Shows the round button menu for this tile's component and then triggers its bomb click;
        // buildComponent must be set.
        Map m = this;
        BuildComponent b = buildComponent;
        RoleValue r = null;
        BuildingInfo bi = null;
        CompDetailGridContoller.mIns.ShowRoundButton(ref m,ref b,ref r,ref bi);
        buildComponent.BombClick();
    }

	/// <summary>
	/// Gem open.
	/// </summary>
	public void GemOpenSoil()
	{
        // Spends one prop "1001", notifies neighbours at once, and sends digFinish with the
        // building's GemRequire as "dia"; buildingInfo must be set.
        LocalValue.mIns.PropCost("1001", 1);//使用挖地道具
        MapController.mIns.NoticeNeighborConnect(row, column);
        Hashtable t = new Hashtable();
        t.Add("x", column);
        t.Add("y", row);
        t.Add("dia", buildingInfo.GemRequire);
        t.Add("userid", LocalValue.mIns.playerID);
        DigFinish(t);
	}

    /// <summary>
    /// Remaining cooldown, or 0 when no dig widget exists.
    /// </summary>
    public int GetfarmingColdDownTime()
    {
        if (farmingColdDown == null)
        {
            return 0;
        }
        return farmingColdDown.CdCount();
    }
}
