/*
 * Grid A* over map[column,row]: 1 is a blocked cell, 0 a walkable one (AStarController starts every
 * cell at 1 and Map opens the cells it makes walkable). Steps go to the four neighbours at cost 1.
 * The start is always left and the target always entered, even when blocked, so a walker can set
 * off from where it stands and reach a closed tile or a building. PathFind lists the cells from the
 * target back to the step after the start: [target, ..., first step]. SetExpection opens blocked
 * cells for the next searches until ClearExpection closes them again.
 */
using System.Collections.Generic;

[System.Serializable]
public class MAstar
{
	public int[,] map;

	private List<Vector2P> expection = new List<Vector2P>();

	public void Initial(int[,] _map)
	{
		map = _map;
		expection.Clear();
	}

	public void SetNode(int _x, int _y, bool _walkable)
	{
		if (IsInside(_x, _y))
		{
			map[_x, _y] = _walkable ? 0 : 1;
		}
	}

	public bool IsCanPatrol(int _x, int _y)
	{
		return IsInside(_x, _y) && map[_x, _y] == 0;
	}

	/// <summary>
	/// Opens each blocked cell of _list and remembers it; returns whether any was opened, so the
	/// caller clears only what it added.
	/// </summary>
	public bool SetExpection(List<Vector2P> _list)
	{
		if (_list == null)
			return false;
		foreach (Vector2P v in _list)
		{
			if (IsInside(v.x, v.y) && map[v.x, v.y] == 1)
			{
				map[v.x, v.y] = 0;
				expection.Add(new Vector2P(v));
			}
		}
		return expection.Count > 0;
	}

	public void ClearExpection()
	{
		foreach (Vector2P v in expection)
		{
			map[v.x, v.y] = 1;
		}
		expection.Clear();
	}

	/// <summary>
	/// Returns the shortest path as [target, ..., first step], [target] when start and target are
	/// the same cell, or null when either lies off the grid or no path exists.
	/// </summary>
	public List<Vector2P> PathFind(int _startX, int _startY, int _endX, int _endY)
	{
		if (map == null || !IsInside(_startX, _startY) || !IsInside(_endX, _endY))
			return null;
		List<Vector2P> result = new List<Vector2P>();
		if (_startX == _endX && _startY == _endY)
		{
			result.Add(new Vector2P(_endX, _endY));
			return result;
		}

		int width = map.GetLength(0);
		int height = map.GetLength(1);
		int[,] cost = new int[width, height];
		int[,] parent = new int[width, height];
		bool[,] closed = new bool[width, height];
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				cost[i, j] = int.MaxValue;
				parent[i, j] = -1;
			}
		}

		// Open cells in the order they were reached; ties on f then h go to the earliest.
		List<int> open = new List<int>();
		cost[_startX, _startY] = 0;
		open.Add(_startX * height + _startY);
		int[] dx = { 0, -1, 0, 1 };
		int[] dy = { -1, 0, 1, 0 };
		while (open.Count > 0)
		{
			int best = 0;
			int bestF = int.MaxValue, bestH = int.MaxValue;
			for (int i = 0; i < open.Count; i++)
			{
				int cx = open[i] / height, cy = open[i] % height;
				int h = Distance(cx, cy, _endX, _endY);
				int f = cost[cx, cy] + h;
				if (f < bestF || (f == bestF && h < bestH))
				{
					best = i;
					bestF = f;
					bestH = h;
				}
			}
			int node = open[best];
			open.RemoveAt(best);
			int x = node / height, y = node % height;
			if (closed[x, y])
				continue;
			closed[x, y] = true;
			if (x == _endX && y == _endY)
				break;

			for (int k = 0; k < 4; k++)
			{
				int nx = x + dx[k], ny = y + dy[k];
				if (!IsInside(nx, ny) || closed[nx, ny])
					continue;
				if (map[nx, ny] != 0 && !(nx == _endX && ny == _endY))
					continue;
				if (cost[x, y] + 1 < cost[nx, ny])
				{
					cost[nx, ny] = cost[x, y] + 1;
					parent[nx, ny] = node;
					open.Add(nx * height + ny);
				}
			}
		}

		if (!closed[_endX, _endY])
			return null;
		int start = _startX * height + _startY;
		int step = _endX * height + _endY;
		while (step != start)
		{
			result.Add(new Vector2P(step / height, step % height));
			step = parent[step / height, step % height];
		}
		return result;
	}

	bool IsInside(int _x, int _y)
	{
		return map != null && _x >= 0 && _y >= 0 && _x < map.GetLength(0) && _y < map.GetLength(1);
	}

	static int Distance(int _x1, int _y1, int _x2, int _y2)
	{
		return System.Math.Abs(_x1 - _x2) + System.Math.Abs(_y1 - _y2);
	}
}
