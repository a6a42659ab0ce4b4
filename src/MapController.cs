/*
 * Keeps the grid of Map cells, indexed as maps[column,row], and turns tile data into cell state.
 * MapInitial opens empty tiles, resumes dig countdowns and builds multi-cell components by
 * counting the tiles that follow each component's first tile. A click runs MapClicked, which uses
 * CheckCanOpen to require an open, walkable neighbour. DigMap then calls CheckCost for resources
 * and a free farmer, sends a digSoil request and, on success, charges the cost, starts
 * GroundOpening and notifies nearby soil components. When no farmer is free, BuyFarmer buys one
 * through the server and resumes the stored dig or upgrade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class MapController : MonoBehaviour {
	public static MapController mIns;
	public int entranceRow;		//记住入口行
	public int entranceColumn;	//记住入口列
	private Map entranceMap;		//记住入口
	public int row = 66;			//行
	public int column = 21;		//列
	public int widthy = 92;		//1/2
	public int height = 64;		//1/2
	/// <summary>
	/// The first index is the column and the second is the row. Slots stay null until Map cells
	/// register through AddMap.
	/// </summary>
	public Map[,] maps = new Map[21,41];
	/// <summary>
	/// Empty, opened tiles collected during MapInitial; GetRandomEntrance picks from them.
	/// </summary>
	public List<MapTile> nullMapTile = new List<MapTile>();
	public string[] guideSoil = new string[3] { "1|9","1|10","1|11"};
	void Awake(){
		mIns = this;
		print (LocalValue.mIns.currentGridCount + "gridcount" + LocalValue.mIns.nextGridCount);
	}
	// Use this for initialization
	void Start () {
		// In the map state the player's own tiles and buildings are loaded; in any other state
		// BattleManager's battle lists are used.
		if(LocalValue.mIns.gameState == GameState.Map)
			MapInitial(LocalValue.mIns.listMapTile,LocalValue.mIns.buildingInfo);
		else
			MapInitial(BattleManager.listMapTile,BattleManager.buildValueList);
	}

	public void MapInitial(List<MapTile> info,List<BuildingInfo> buildValue){
		// For example, a Place of "2|3" gives 2*3-1=5: the first tile becomes cacheMap, and the
		// next five component tiles count down to 0 before another tile starts a new component.
		// This relies on each component's tiles following its first tile in info.
		int connectCount = 0;	//关联组件的连接数=组件的长*组件的高-1
		Map cacheMap = null;		//组件的前置中心
		nullMapTile.Clear ();	//加强UI refresh用的
		entranceMap = null;		//入口用的


		foreach (MapTile mt in info) {
			//解禁组件

			//小障碍物
			if(mt.LittleItem!=0){
				// Small obstacles are placed whatever else the tile holds.
				maps[mt.PosX,mt.PosY].InstantiateLittle( mt.LittleItem);
			}

			// Countdowns resume only in the map state; elsewhere, an empty tile with a CdTime
			// falls through and opens at once.
			if (mt.CdTime != 0 && mt.Compnent==0 && LocalValue.mIns.gameState==GameState.Map) {
				maps[mt.PosX,mt.PosY].isOpen = GroundState.Opening;
				maps[mt.PosX,mt.PosY].GroundOpening(mt.CdTime, true);
				NoticeNeighborConnect(mt.PosY,mt.PosX);
			} else if (mt.Compnent==0) {
				OpenGround(mt.PosY,mt.PosX);
				SetMapBuildingInfo(mt.PosX,mt.PosY,null);
				nullMapTile.Add(mt);


			}
			//解禁组建了
			else {
				//找组件数据，只接用截取的值吧
				BuildingInfo bi = buildValue.Find(b => b.buildID == mt.Compnent);
				if(bi != null){
					if(LocalValue.mIns.gameState!= GameState.Map){
						// bi is the object taken from buildValue, so zeroing its upgrade time
						// changes the list entry itself.
						bi.RemainUpgradeTime=0;
					}


					//各种组合安家，，动态
					if(bi.BuildingID==1001){
						maps [mt.PosX, mt.PosY].SetOrigin (true);
					} else {
						SetMapBuildingInfo (mt.PosX, mt.PosY, bi);
						if (connectCount == 0) {
							string[] size = bi.Place.Split ('|');
							connectCount = int.Parse (size [0]) * int.Parse (size [1]) - 1;
							maps [mt.PosX, mt.PosY].InstialCompent (ref bi, int.Parse (size [0]), int.Parse (size [1]));
							cacheMap = maps [mt.PosX, mt.PosY];
						} else {
							connectCount--;
						}
						// Because cacheMap is assigned on the first tile, that tile also becomes
						// its own parent and its own child.
						if (cacheMap != null) {
							//设置子向父节点传递信息
							SetParentMap (mt.PosX, mt.PosY, cacheMap);
							//设置父节点向子节点传递信息
							cacheMap.childMaps.Add (maps [mt.PosX, mt.PosY]);
						} 
					}


				}
				else{
					// A tile whose component ID is not found is logged and left unset; it does not
					// count toward connectCount.
					Debug.LogError(mt.PosX + "+" + mt.PosY + "无这个唯一ID=" + mt.Compnent);
				}
			}
		}
		// The cover panel's render queue starts at 2600 in the map state and is fixed at 3000
		// otherwise.
		if(LocalValue.mIns.gameState == GameState.Map){
			HudManage.mIns.CoverScenePanel.renderQueue = UIPanel.RenderQueue.StartAt;
			HudManage.mIns.CoverScenePanel.startingRenderQueue = 2600;
		}
		else{
			HudManage.mIns.CoverScenePanel.renderQueue = UIPanel.RenderQueue.Explicit;
			HudManage.mIns.CoverScenePanel.startingRenderQueue = 3000;
		}
	}


	public void MapClear(){
		for(int x=0;x<maps.GetLength(0);x++){
			for(int y=0;y<maps.GetLength(1);y++){
				maps[x,y].Clear();
				
			}
		}
	}

	private void SetMapBuildingInfo(int _col,int _row,BuildingInfo _bi){
		maps [_col, _row].buildingInfo = _bi;
	}

	private void SetParentMap(int _col,int _row,Map _map){
		maps [_col, _row].SetParentMap (_map);
	}
	//取得入口
	public Vector3 GetRandomEntrance(){
		// The entrance is chosen once and cached until MapInitial resets it; the integer
		// Random.Range excludes its upper bound.
		if (entranceMap == null) {
			int indexOf= UnityEngine.Random.Range(0,nullMapTile.Count);
			entranceMap = mIns.maps [nullMapTile[indexOf].PosX, nullMapTile[indexOf].PosY];
		}
		return entranceMap.transform.position;
	}

	//记住入口
	public void SetEntrance(int _row,int _col){
		entranceRow = _row;
		entranceColumn = _col;
	}
	//前往入口
	public Vector3 GetEntrancePosition(){
		// Uses the row and column stored by SetEdge's caller pair SetEntrance, indexed as
		// [column,row].
		return maps [entranceColumn, entranceRow].transform.position;
	}

   


	////////////////////////

	/// <summary>
	/// 点击解锁按钮
	/// </summary>
	/// <param name="_row">Row.</param>
	/// <param name="_column">Column.</param>
	public void MapClicked(int _row,int _column)

	{
		// A non-zero result means some neighbour is open and walkable. Team buildings then show
		// dialog 10010, gem buildings show the gem dialog, and all other cells show the round
		// button.
		if (CheckCanOpen (_row, _column) != 0) {
			if(maps [_column, _row].buildingInfo != null){
				if(maps [_column, _row].buildingInfo.BuildingType == BuildType.Team){
					maps [_column, _row].CantOpenShow();
					DialogController.mIns.DialogControllerShow(10010,null,null,null,0,ItemType.Gem);
					return;
				}
				if(maps [_column, _row].buildingInfo.BuildingType == BuildType.Gem){
						maps [_column, _row].SlectOpenShow();
						maps [_column, _row].ShowGemOpenDialoge();
						return;
				}
			}
			//当被选中时，进行消息传递调用接口
			Map selectMap = maps [_column, _row];
			BuildComponent selectComponent = null;
			RoleValue selectRole = null;
			BuildingInfo selectInfo = null;
			CompDetailGridContoller.mIns.ShowRoundButton (ref selectMap, ref selectComponent, ref selectRole, ref selectInfo);
			maps [_column, _row].SlectOpenShow ();
		}
		else{
			maps [_column, _row].CantOpenShow ();
		}
	}

	//真正挖矿
	public void DigMap(int _row,int _column){
		// CheckCost returns -1 when resources are short or no farmer is free, 0 for gem cells, and
		// otherwise the row's Cdtime.
		int CDTime = CheckCost (_row, _column);
		if (CDTime >= 0) {
			Hashtable hs = new Hashtable ();
			hs.Add ("x", _column);
			hs.Add ("y", _row);
			hs.Add ("userid", LocalValue.mIns.playerID);
			string descid = string.Empty;
			descid = maps [_column, _row].GetLittleCompnentID ();
			string descidBack = null;
			// When no neighbour matches, descidBack stays null, and appending null leaves descid
			// unchanged.
			bool isNei = IsNeighbor(_row,_column,out descidBack);
			descid += descidBack;
			// The last character of the joined ID string is removed before it is sent.
			descid = descid.Remove (descid.Length - 1, 1);
			hs.Add ("IsNeighbor", isNei);
			hs.Add ("descid", descid);
			print (descid);
			// The cell is marked Opening before the reply arrives; an error msgid or an unknown
			// reply sets it back to Close.
			maps [_column, _row].isOpen = GroundState.Opening;
			WebServer.mIns.LoadDBCode ("soil", "digSoil", hs, delegate(string val) {
				Dictionary<string, object> backValue = JsonReader.Deserialize<Dictionary<string, object>>(val);
				// A reply containing bounty finishes the dig at once with the raw reply. A message
				// whose msgid is 200 starts the normal countdown.
				if (backValue.ContainsKey ("bounty")) {
					maps [_column, _row].DigFinishNow (val);
				} else if (backValue.ContainsKey ("message")) {
					string messageValue = JsonWriter.Serialize (backValue ["message"]);
					Dictionary<string, object> backMessageValue = JsonReader.Deserialize<Dictionary<string, object>> (messageValue);
					if (backMessageValue.ContainsKey ("msgid")) {
						string msgid = backMessageValue ["msgid"].ToString ();
						if(msgid!="200"){
							maps [_column, _row].isOpen = GroundState.Close;
							DialogController.mIns.DialogControllerShow(msgid,null,null,null,0,ItemType.Gem);
						}
						if (msgid == "200") {

							// The cost row is looked up by the cell's row index, so the price
							// depends on the row. Negated amounts are passed so that ReapAndPay
							// subtracts them.
							GroundCondition gc = LocalData.mIns.groundCondition.Find(p=>p.id == _row);
							StartCoroutine(LocalValue.mIns.ReapAndPay(true,maps [_column, _row].gameObject.transform.localPosition,-gc.GoldRequire,-gc.OreRequire,-gc.SpringRequire,-gc.GemRequire));
							maps [_column, _row].GroundOpening (CDTime, false);


							NoticeNeighborConnect(_row,_column);
							Map openMap = maps [_column, _row];
							BuildComponent openComponent = null;
							RoleValue openRole = null;
							BuildingInfo openInfo = null;
							CompDetailGridContoller.mIns.ShowRoundButton (ref openMap, ref openComponent, ref openRole, ref openInfo);
						}
					}
				} else {
					maps [_column, _row].isOpen = GroundState.Close;
				}
			});
		} else {
			maps [_column, _row].CantOpenShow ();

		}
	}

	/// <summary>
	/// Returns 1 for up, 2 for column-1, 3 for column+1 and 4 for down, taking the first open,
	/// walkable neighbour in that order. Cells in row 0 or column 0 always return 0. For example,
	/// if both the cell above and the cell at column-1 qualify, the result is 1.
	/// </summary>
	private byte CheckCanOpen(int _row,int _column){
		byte openSide = 0;
		bool left = false;
		bool right = false;
		bool up = false;
		bool down = false;
		//判断四个方向是否有与现在开启的地块相邻接的，尤其要判断围墙
		if (_row == 0 || _column == 0) {
			//默认入口必须开启
		} else {
			//判断是否是已开启的地块
			//判断右侧
			if (_column > 0) {
				left = maps [_column - 1, _row].isOpen == GroundState.Open ? maps [_column - 1, _row].walkAble : false;
			}
			//判断左侧
			if (_column < column - 1) {
				right = maps [_column + 1, _row].isOpen == GroundState.Open ? maps [_column + 1, _row].walkAble : false;
			}
			//判断下侧
			if (_row < row - 1) {
				down = maps [_column, _row + 1].isOpen == GroundState.Open ? maps [_column, _row + 1].walkAble : false;
			}
			//判断上侧
			if (_row > 0) {
				up = maps [_column, _row - 1].isOpen == GroundState.Open ? maps [_column, _row - 1].walkAble : false;
			}

			if (up) {
				openSide = 1;
			} else if (left) {
				openSide = 2;
			} else if (right) {
				openSide = 3;
			} else if (down) {
				openSide = 4;
			}
		}
		// When nothing opens the cell, each adjacent open cell that is not walkable, has a parent
		// and a Block of 0 asks its parent to show the blocked feedback.
		if (openSide == 0) {
			if (_row > 0 && maps [_column, _row - 1].isOpen == GroundState.Open && !maps [_column, _row - 1].walkAble && maps [_column, _row - 1].parentMap != null ) {
				if(maps [_column, _row - 1].buildingInfo != null && maps [_column, _row - 1].buildingInfo.Block == 0)	//block == 1 ，查找中
				maps [_column, _row - 1].parentMap.CantOpenShowByParent ();
			}
			if (_column > 0 && maps [_column - 1, _row].isOpen == GroundState.Open && !maps [_column - 1, _row].walkAble && maps [_column - 1, _row].parentMap != null) {
				if(maps [_column - 1, _row].buildingInfo != null && maps [_column - 1, _row].buildingInfo.Block == 0)	//block == 1 ，查找中
				maps [_column - 1, _row].parentMap.CantOpenShowByParent ();
			}
			if (_column < column - 1 && maps [_column + 1, _row].isOpen == GroundState.Open && !maps [_column + 1, _row].walkAble && maps [_column + 1, _row].parentMap != null) {
				if(maps [_column + 1, _row].buildingInfo != null && maps [_column + 1, _row].buildingInfo.Block == 0)	//block == 1 ，查找中
				maps [_column + 1, _row].parentMap.CantOpenShowByParent ();
			}
			if (_row < row - 1 && maps [_column, _row + 1].isOpen == GroundState.Open && !maps [_column, _row + 1].walkAble && maps [_column, _row + 1].parentMap != null) {
				if(maps [_column, _row + 1].buildingInfo != null && maps [_column, _row + 1].buildingInfo.Block == 0)	//block == 1 ，查找中
				maps [_column, _row + 1].parentMap.CantOpenShowByParent ();
			}
		}
		return openSide;
	}

	/// <summary>
	/// Sets isNei and appends the parent's child IDs for each adjacent open Soil cell that has a
	/// parent, in the order up, column-1, column+1, down. s stays null when none match.
	/// </summary>
	private bool IsNeighbor(int _row,int _column,out string s){
		s = null;
		bool isNei = false;
		Map mapLeft = null, mapRight = null, mapDown = null, mapUp = null;
		if (_column > 0) {
			mapRight = maps [_column - 1, _row];
		}
		if (_column < column - 1) {
			mapLeft = maps [_column + 1, _row];
		}
		if (_row < row - 1) {
			mapDown = maps [_column, _row + 1];
		}
		if (_row > 0) {
			mapUp = maps [_column, _row - 1];
		}
		if (mapUp != null && mapUp.parentMap != null &&  mapUp.isOpen == GroundState.Open && mapUp.buildingInfo != null && mapUp.buildingInfo.BuildingType == BuildType.Soil) {
			isNei = true;
			s = s + mapUp.parentMap.GetChildLittleCompnentID ();
		}
		if (mapRight != null && mapRight.parentMap != null && mapRight.isOpen == GroundState.Open && mapRight.buildingInfo != null && mapRight.buildingInfo.BuildingType == BuildType.Soil) {
			isNei = true;
			s = s + mapRight.parentMap.GetChildLittleCompnentID ();
		}
		if (mapLeft != null && mapLeft.parentMap != null && mapLeft.isOpen == GroundState.Open && mapLeft.buildingInfo != null && mapLeft.buildingInfo.BuildingType == BuildType.Soil) {
			isNei = true;
			s = s + mapLeft.parentMap.GetChildLittleCompnentID ();
		}
		if (mapDown != null && mapDown.parentMap != null && mapDown.isOpen == GroundState.Open && mapDown.buildingInfo != null && mapDown.buildingInfo.BuildingType == BuildType.Soil) {
			isNei = true;
			s = s + mapDown.parentMap.GetChildLittleCompnentID ();
		}
		return isNei;
	}

	/// <summary>
	/// Unlike IsNeighbor, this also accepts Soil_Guide. Each matching parent receives
	/// ConnectWillOpen for this cell, and the last match in the order up, column-1, column+1, down
	/// is returned.
	/// </summary>
	public BuildingInfo NoticeNeighborConnect(int _row,int _column){
		BuildingInfo neighBor = null;
		Map mapLeft = null, mapRight = null, mapDown = null, mapUp = null;
		if (_column > 0) {
			mapRight = maps [_column - 1, _row];
		}
		if (_column < column - 1) {
			mapLeft = maps [_column + 1, _row];
		}
		if (_row < row - 1) {
			mapDown = maps [_column, _row + 1];
		}
		if (_row > 0) {
			mapUp = maps [_column, _row - 1];
		}
		if (mapUp != null && mapUp.parentMap != null && mapUp.isOpen == GroundState.Open && mapUp.buildingInfo != null) {
			if (mapUp.buildingInfo.BuildingType == BuildType.Soil || mapUp.buildingInfo.BuildingType == BuildType.Soil_Guide) {
				mapUp.parentMap.ConnectWillOpen (maps[_column,_row]);
				neighBor = mapUp.parentMap.buildingInfo;
			}
		}
		if (mapRight != null && mapRight.parentMap != null && mapRight.isOpen == GroundState.Open && mapRight.buildingInfo != null) {
			if (mapRight.buildingInfo.BuildingType == BuildType.Soil || mapRight.buildingInfo.BuildingType == BuildType.Soil_Guide) {
				mapRight.parentMap.ConnectWillOpen (maps[_column,_row]);
				neighBor = mapRight.parentMap.buildingInfo;
			}
		}
		if (mapLeft != null && mapLeft.parentMap != null && mapLeft.isOpen == GroundState.Open && mapLeft.buildingInfo != null) {
			if (mapLeft.buildingInfo.BuildingType == BuildType.Soil || mapLeft.buildingInfo.BuildingType == BuildType.Soil_Guide) {
				mapLeft.parentMap.ConnectWillOpen (maps[_column,_row]);
				neighBor = mapLeft.parentMap.buildingInfo;
			}
		}
		if (mapDown != null && mapDown.parentMap != null && mapDown.isOpen == GroundState.Open && mapDown.buildingInfo != null) {
			if (mapDown.buildingInfo.BuildingType == BuildType.Soil || mapDown.buildingInfo.BuildingType == BuildType.Soil_Guide ) {
				mapDown.parentMap.ConnectWillOpen (maps[_column,_row]);
				neighBor = mapDown.parentMap.buildingInfo;
			}
		}
		return neighBor;
	}

	///////////////////////////
	public void AddMap(int _row,int _column,Map _map){
		maps [_column, _row] = _map;
	}

	/// <summary>
	/// 设置围墙
	/// </summary>
	/// <param name="r">行</param>
	/// <param name="c">列</param>
	public void SetEdge(int r,int c){
		// Marks up to four cells around the top-left corner of cell (c,r), each with its own bit.
		// For r=2 and c=3 this gives maps[2,1]|=8, maps[3,1]|=4, maps[2,2]|=2 and maps[3,2]|=1.
		if (r > 0) {
			if (c > 0) {
				maps [c - 1, r - 1].edge |= 8;
			}
			if (c < column) {
				maps [c, r - 1].edge |= 4;
			}
		}
		if (r < row) {
			if (c > 0) {
				maps [c - 1, r].edge |= 2;
			}
			if (c < column) {
				maps [c, r].edge |= 1;
			}
		}
	}

	/// <summary>
	/// All five resources must reach the row's requirements. When no farmer is free but one can be
	/// bought, dialog 10001 carries this cell as x=column and y=row for BuyFarmer to resume. The
	/// method still returns -1, so DigMap shows the can't-open feedback.
	/// </summary>
	public int CheckCost(int r,int c){
		int cdTime = -1;
		GroundCondition gc = LocalData.mIns.groundCondition.Find(p=>p.id == r);
		if (LocalValue.mIns.gold >= gc.GoldRequire && LocalValue.mIns.ore >= gc.OreRequire && LocalValue.mIns.spring >= gc.SpringRequire && LocalValue.mIns.sulfur >= gc.SulfurRequire && LocalValue.mIns.gem >= gc.GemRequire) {
			if(LocalValue.mIns.currentFarmer > 0){
				if(maps [c, r].buildingInfo != null && maps [c, r].buildingInfo.BuildingType == BuildType.Gem){
					cdTime = 0;
				}
				else
					cdTime = gc.Cdtime;
			}
			else if(LocalValue.mIns.CanBuyFarmer()){//可以购买农夫
				Hashtable hs = new Hashtable();
				hs.Add("x",c);
				hs.Add("y",r);
				hs.Add("BuyFarmerType","DigMap");
				DialogController.mIns.DialogControllerShow(10001,BuyFarmer,null,hs,LocalValue.mIns.BuyFarmerCost(),ItemType.Gem);
			}
		} else {
			// Short resources show a red localized text at the cell, and -1 is returned.
			HudManage.mIns.hudText.Add(MLocalization.instance.Get("ui_main_10001"), Color.red, 0f, maps [c, r].gameObject.transform.localPosition, null);
		}
		return cdTime;
	}

	public void BuyFarmer(Hashtable hashtable){
		// The server call is made only after CanBuyFarmerWithDialog passes; a msgid other than 200
		// shows that message.
		if(LocalValue.mIns.CanBuyFarmerWithDialog()){
			int cost = LocalValue.mIns.BuyFarmerCost ();
			Hashtable hs = new Hashtable ();
			hs.Add ("userid", LocalValue.mIns.playerID);
			hs.Add ("diamond", cost);
			WebServer.mIns.LoadDBCode("res","buyFarmer",hs,delegate(string val){
				Dictionary<string, object> backValue = JsonReader.Deserialize<Dictionary<string, object>>(val);
				if(backValue.ContainsKey("msgid")){
					string msgid = backValue["msgid"].ToString();	
					if(msgid!="200"){
						DialogController.mIns.DialogControllerShow(msgid,null,null,null,0,ItemType.Gem);
					}else{
						// On success the gem cost is subtracted, and both the farmer cap and the
						// number of free farmers rise by one.
						StartCoroutine(LocalValue.mIns.ReapAndPay(false,gameObject.transform.localPosition,0,0,0,-cost));
						LocalValue.mIns.maxFarmer++;
						LocalValue.mIns.currentFarmer++;

						// Resumes the stored action. DigMap reads the cell at [x,y], which is the
						// column and row stored by CheckCost; CompUpgrade expects a BuildComponent
						// entry.
						if(hashtable != null && hashtable.ContainsKey("BuyFarmerType")){
							if(hashtable["BuyFarmerType"] == "DigMap"){
								maps[int.Parse(hashtable["x"].ToString()),int.Parse(hashtable["y"].ToString())].DigMap();
							}
							if(hashtable["BuyFarmerType"] == "CompUpgrade"){
								BuildComponent bc = hashtable["BuildComponent"] as BuildComponent;
								bc.Upgrade();
							}
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// Opening a cell also sets the wall bits on the cells around it.
	/// </summary>
	public void OpenGround(int _row,int _column){
		maps [_column, _row].isOpen = GroundState.Open;
		SetEdge (_row, _column);
	}

	/// <summary>
	/// Returns the first Farmer-tagged object whose path state is GoBack, or null when there is
	/// none.
	/// </summary>
	public MonsterPath FindGoBackFarmer(){
		GameObject [] farmers = GameObject.FindGameObjectsWithTag("Farmer");
		MonsterPath backFarmer = null;
		foreach (GameObject farmer in farmers) {
			print(farmer.name);
			MonsterPath mp = farmer.GetComponent<MonsterPath> ();
			if (mp && mp.monsterState == MonsterState.GoBack) {
				backFarmer = mp;
				break;
			}
		}
		return backFarmer;
	}
	/// <summary>
	/// No hashtable is passed, so a successful purchase only adds a farmer and resumes nothing.
	/// </summary>
	public void CallBuyFarmer(){
		if(LocalValue.mIns.CanBuyFarmer()){
			DialogController.mIns.DialogControllerShow(10008,BuyFarmer,null,null,LocalValue.mIns.BuyFarmerCost(),ItemType.Gem);
		}
	}

}
