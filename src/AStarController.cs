/*
 * Singleton over a MAstar grid indexed [column,row]. Awake fills the grid with 1s and SetNode
 * marks cells. Patrol helpers step along one axis. Path queries snap world positions to cells and
 * reverse MAstar's cell list into world positions of MapController's cells.
 */
using UnityEngine;
using System.Collections.Generic;
public class AStarController : MonoBehaviour {

	public MAstar monsterAstar = new MAstar();
	public static AStarController mIns;
	private Vector3[] path;
	void Awake()
	{
		mIns = this;
		// MapController.mIns must already be assigned, since this Awake reads its size; every cell
		// starts at value 1.
		int[,] val = new int[MapController.mIns.column,MapController.mIns.row];
		for(int i = 0;i < MapController.mIns.column; i++){
			for(int j = 0;j < MapController.mIns.row; j++){
				val[i,j] = 1;
			}
		}
		monsterAstar.Initial(val);
	}
	public void SetNode(int _row,int _column,bool isBlock)
	{
		// The arguments are swapped so the grid stays indexed as [column,row], matching Awake.
		monsterAstar.SetNode(_column,_row,isBlock);
	}
	//亲下
	Vector2P CheckDown(int _posX,int _posY,int _patrolRange)
	{
		// Walks up to _patrolRange cells in one direction, stopping at the first cell IsCanPatrol
		// rejects, and returns the farthest accepted cell: from (5,5) with range 3 and only (5,4)
		// and (5,3) open it gives (5,3); a range of 0 gives the start.
		int count = 0;
		for(int i = 0;i < _patrolRange;i ++)
		{
			if(monsterAstar.IsCanPatrol(_posX,_posY-(i+1)))
			{
				count++;
			}
			else
			{
				break;
			}
		}
		return new Vector2P(_posX,_posY-count);
	}
	//亲左
	Vector2P CheckLeft(int _posX,int _posY,int _patrolRange)
	{
		int count = 0;
		for(int i = 0;i < _patrolRange;i ++)
		{
			if(monsterAstar.IsCanPatrol( _posX-(i+1),_posY))
			{
				count++;
			}
			else
			{
				break;
			}
		}
		return new Vector2P(_posX-count,_posY);
	}
	//亲上
	Vector2P CheckUp(int _posX,int _posY,int _patrolRange)
	{
		int count = 0;
		for(int i = 0;i < _patrolRange;i ++)
		{
			if(monsterAstar.IsCanPatrol(_posX,_posY+(i+1)))
			{
				count++;
			}
			else
			{
				break;
			}
		}
		return new Vector2P(_posX,_posY+count);
	}
	//亲右
	Vector2P CheckRight(int _posX,int _posY,int _patrolRange)
	{
		int count = 0;
		for(int i = 0;i < _patrolRange;i ++)
		{
			if(monsterAstar.IsCanPatrol( _posX+(i+1),_posY))
			{
				count++;
			}
			else
			{
				break;
			}
		}
		return new Vector2P(_posX+count,_posY);
	}
	/// <summary>
	/// Codes in _list pick directions (1 down, 2 left, 3 up, 4 right) and are tried in list order;
	/// the first that moves at least one cell wins. Other codes are ignored, and an empty list or
	/// all-blocked directions return the start cell.
	/// </summary>
	public Vector2P  GetPatrol(int _posX,int _posY,List<int> _list,int _patrolRange)
	{
		Vector2P returnVal = new Vector2P(_posX,_posY);
		foreach(int val in _list){
			if(val == 1)
			{
				returnVal = CheckDown(_posX,_posY,_patrolRange);
				if(returnVal.x !=_posX ||returnVal.y !=_posY)
					break;
			}
			if(val == 2)
			{
				returnVal = CheckLeft(_posX,_posY,_patrolRange);
				if(returnVal.x !=_posX ||returnVal.y !=_posY)
					break;
			}
			if(val == 3)
			{
				returnVal = CheckUp(_posX,_posY,_patrolRange);
				if(returnVal.x !=_posX ||returnVal.y !=_posY)
					break;
			}
			if(val == 4)
			{
				returnVal = CheckRight(_posX,_posY,_patrolRange);
				if(returnVal.x !=_posX ||returnVal.y !=_posY)
					break;
			}
		}
		return returnVal;
	}
	public Vector2P GetNearestMap(Vector3 v)
	{
		Vector2P a = new Vector2P(0,0);
		// Each axis is divided by the cell size, made positive and rounded half up: x 2.6 with
		// widthy 1 gives column 3, and 2.4 gives 2.
		var valX = Mathf.Abs(v.x/MapController.mIns.widthy);
		if(Mathf.Abs(valX%1)>=0.5)
			a.x = (int)valX+1;
		else
			a.x = (int)valX;

		var valY = Mathf.Abs(v.y/MapController.mIns.height);
		
		if(Mathf.Abs(valY%1)>=0.5)
			a.y = (int)valY+1;
		else
			a.y = (int)valY;
		return a;
	}

	public Vector3 FindClosedPoint(int myX,int myY,int tarX,int tarY)
	{
		List<Vector2P> result = monsterAstar.PathFind(myX, myY, tarX , tarY);
		// Returns the world position of the second cell in MAstar's list; with no path or a
		// one-cell list it falls back to the entrance cell.
		if(result!=null&&result.Count>1)
		{
			return MapController.mIns.maps[result[1].x,result[1].y].transform.position;
		}
		else
		{
			return MapController.mIns.maps[MapController.mIns.entranceColumn,MapController.mIns.entranceRow].transform.position;
		}
	}

	public Vector3[] PathFind(Vector3 v3 , int tarX , int tarY)
	{
		Vector2P nearest = GetNearestMap(v3);
		List<Vector2P> result = monsterAstar.PathFind(nearest.x, nearest.y, tarX , tarY);
		if(result!=null&&result.Count>0)
		{
			// A first cell with grid value 1 is dropped, then the nearest cell is appended and the
			// list reversed: [A,B,C] with A at 1 becomes [B,C,N], giving positions N,C,B.
			if(monsterAstar.map[result[0].x,result[0].y] ==1)
			{
				//当前点不算
				result.RemoveAt(0);
			}
			result.Add(nearest);
			path = new Vector3[result.Count];
			for (int i = 0; i < result.Count; i++)
			{
				path[i] = MapController.mIns.maps[result[result.Count-i-1].x,result[result.Count-i-1].y].transform.position;
			}
			return path;
		}
		else
		{
			print("寻路失败!");
			return null;
		}
	}
	public Vector3[] FightPathFind(Vector3 v3 , int tarX , int tarY, List<Vector2P> _expection)
	{
		//设置除外表达式起点
		bool isClear = monsterAstar.SetExpection(_expection);
		Vector2P nearest = GetNearestMap(v3);
		List<Vector2P> result = monsterAstar.PathFind(nearest.x, nearest.y, tarX , tarY);
		//只清除已经添加的
		if(isClear)
			monsterAstar.ClearExpection();
		if(result!=null&&result.Count>0)
		{
			path = new Vector3[result.Count];
			for (int i = 0; i < result.Count; i++)
			{
				path[i] = MapController.mIns.maps[result[result.Count-i-1].x,result[result.Count-i-1].y].transform.position;
			}
			return path;
		}
		else
		{
			print("寻路失败!+++++++++++"+tarX+"^^^^^"+tarY);
			if(isClear)
				monsterAstar.ClearExpection();
			return null;
		}
	}
	public Vector3[] FightPathFind(Vector3 mV3,Vector3 tarV3)
	{
		Vector2P nearest = GetNearestMap(mV3);
		Vector2P tarNearest = GetNearestMap(tarV3);
		List<Vector2P> result = monsterAstar.PathFind(nearest.x, nearest.y, tarNearest.x , tarNearest.y);
		if(result!=null&&result.Count>0)
		{
			path = new Vector3[result.Count];
			for (int i = 0; i < result.Count; i++)
			{
				path[i] = MapController.mIns.maps[result[result.Count-i-1].x,result[result.Count-i-1].y].transform.position;
			}
			return path;
		}
		else
		{
			print("寻路失败!+++++++++++"+tarNearest);
			return null;
		}
	}
}

/// <summary>
/// A reference type, so assigning one shares it; the second constructor makes an independent copy.
/// </summary>
public class Vector2P
{
	
	public int x;
	public int y;
	public Vector2P(int _x,int _y)
	{
		x=_x;
		y=_y;
	}
	public Vector2P(Vector2P r)
	{
		x = r.x;
		y = r.y;
	}
}
