/*
 * Fills the summon list with one item per comma-separated ID in MonsterSummon1, for the dungeon
 * core whose level matches the heart building. "a,b,c,d" gives four items. More than three items
 * turns on the right arrow, and three or fewer hides both arrows.
 */
using UnityEngine;

public class SummonMonsterManager : BaseAnimation {
	public GameObject grid;
	public GameObject item;
	public UISprite leftA;
	public UISprite rightA;
	public int scrollViewOffsetMin;
	public GameObject Panel;
	public int ProsCount;
	
	#region 继承函数
	public static SummonMonsterManager mIns = null;
	#endregion

	#region 其他函数
	public void Show()
	{
		// mIns is set by the first Show call, not at load.
		if(mIns == null)
		{
			mIns = this;
		}
		string[] ss = LocalData.mIns.dungeonCore.Find (p=>p.DungeonLevel == LocalValue.mIns.heartBuilding.BuildingLevel).MonsterSummon1.Split (',');
		ProsCount = ss.Length;
		foreach(string str in ss)
		{
			GameObject g = NGUITools.AddChild(grid, item);
			SummonMonsterItem s = g.GetComponent<SummonMonsterItem>();
			s.Init(str);
		}
		if(ProsCount <= 3)
		{
			leftA.gameObject.SetActive(false);
			rightA.gameObject.SetActive(false);
		}
		else
		{
			leftA.gameObject.SetActive(false);
			rightA.gameObject.SetActive(true);
		}
		grid.GetComponent<UIGrid>().repositionNow = true;
		ShowActive ();
	}

	public void Hide()
	{
		ShowInactive ();
	}
	#endregion
}
