using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Path search on a 3x3 map as the game drives it: Map.walkAble opens cells through
/// AStarController.SetNode, and MonsterPath/HeroController ask AStarController for world paths.
/// The map's inactive objects keep MapController's and Map's own Awake/Start out of the way.
/// </summary>
public class AStarTests : IDisposable
{
	const int Size = 3;
	Map[,] maps;

	public AStarTests()
	{
		PlayerLoop.Reset();
		GameObject holder = new GameObject("MapController");
		holder.SetActive(false);
		MapController mc = holder.AddComponent<MapController>();
		mc.column = Size;
		mc.row = Size;
		maps = new Map[Size, Size];
		mc.maps = maps;
		MapController.mIns = mc;
		for (int c = 0; c < Size; c++)
		{
			for (int r = 0; r < Size; r++)
			{
				GameObject go = new GameObject("Map" + c + "_" + r);
				go.SetActive(false);
				go.transform.position = new Vector3(c * mc.widthy, -r * mc.height, 0);
				Map m = go.AddComponent<Map>();
				m.column = c;
				m.row = r;
				maps[c, r] = m;
			}
		}
		new GameObject("AStar").AddComponent<AStarController>();
	}

	public void Dispose()
	{
		MapController.mIns = null;
		AStarController.mIns = null;
		PlayerLoop.Reset();
	}

	// Opens every cell but the listed ones, as dug ground does.
	void OpenAllBut(params int[] blocked)
	{
		HashSet<int> closed = new HashSet<int>(blocked);
		foreach (Map m in maps)
			m.walkAble = !closed.Contains(m.column * 10 + m.row);
	}

	Vector3[] Positions(params int[] cells)
	{
		Vector3[] p = new Vector3[cells.Length];
		for (int i = 0; i < cells.Length; i++)
			p[i] = maps[cells[i] / 10, cells[i] % 10].transform.position;
		return p;
	}

	[Fact]
	public void PathGoesAroundBlockedCells()
	{
		// Cells are column*10+row; (0,1) and (1,1) are rock, so the way from (0,0) to (0,2) runs
		// along column 2.
		OpenAllBut(01, 11);
		Vector3[] path = AStarController.mIns.PathFind(maps[0, 0].transform.position, 0, 2);
		Assert.Equal(Positions(00, 10, 20, 21, 22, 12, 02), path);
	}

	[Fact]
	public void WalkToClosedTileStopsBesideIt()
	{
		// A farmer sent to dig the closed tile (1,1) walks to the open cell next to it, and the
		// farmer's spot for that dig is that same cell.
		OpenAllBut(01, 11);
		Vector3[] path = AStarController.mIns.PathFind(maps[0, 0].transform.position, 1, 1);
		Assert.Equal(Positions(00, 10), path);
		Assert.Equal(maps[1, 0].transform.position, AStarController.mIns.FindClosedPoint(0, 0, 1, 1));
	}

	[Fact]
	public void FightPathCrossesTheTargetsOwnCellsOnly()
	{
		// A building covers (1,1) and (1,2), both blocked; its target cell is (1,2). The fight path
		// may cross the building's own cells, which are blocked again afterwards; a walled-off
		// cell gives no path.
		OpenAllBut(11, 12);
		List<Vector2P> building = new List<Vector2P> { new Vector2P(1, 1), new Vector2P(1, 2) };
		Vector3[] path = AStarController.mIns.FightPathFind(maps[1, 0].transform.position, 1, 2, building);
		Assert.Equal(Positions(11, 12), path);
		Assert.False(AStarController.mIns.monsterAstar.IsCanPatrol(1, 1));

		OpenAllBut(01, 10, 11);
		Assert.Null(AStarController.mIns.FightPathFind(maps[0, 0].transform.position, 2, 2, new List<Vector2P>()));
	}
}
