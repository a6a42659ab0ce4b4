/*
 * Loads the design tables and strings through a new LocalData component and checks the ids,
 * cross-links and formatted strings that other code looks up by value.
 */
using UnityEngine;
using Xunit;

// The design tables (src/Resources/Json) and strings (src/Resources/English.txt) as LocalData loads them.
public class DataTests
{
	[Fact]
	public void TablesLoadWithTheIdsAndLinksTheCodeRelyOn()
	{
		// The tables are read right after AddComponent, so they must already be filled by then,
		// with no frame step in between.
		LocalData data = new GameObject("localData").AddComponent<LocalData>();
		MLocalization loc = MLocalization.instance;

		Assert.Equal(4, data.buildingInfoList.Find(p => p.BuildingID == 2001).BuildingType);
		Assert.NotNull(data.buildingInfoList.Find(p => p.BuildingID == 1001));
		Assert.NotNull(data.buildingInfoList.Find(p => p.BuildingType == 11 && p.BuildingRequire == -1));
		foreach (BuildingInfo b in data.buildingInfoList)
		{
			// Each building's BuildingRequire, unless -1, must name another row, so following that
			// chain never reaches a missing id.
			Assert.True(b.BuildingRequire == -1 || data.buildingInfoList.Exists(p => p.BuildingID == b.BuildingRequire), "next level of " + b.BuildingID);
			Assert.True(b.MonsterID == -1 || data.role.Exists(p => p.RoleID == b.MonsterID), "unit of " + b.BuildingID);
			// A name equal to its own key would mean the lookup found no string for it.
			Assert.NotEqual(b.BuildingName, loc.Get(b.BuildingName));
		}
		// dungeon_core is read both by level and by index [heart level - 1]
		for (int i = 0; i < data.dungeonCore.Count; i++)
		{
			Assert.Equal(i + 1, data.dungeonCore[i].DungeonLevel);
			foreach (string summon in data.dungeonCore[i].MonsterSummon1.Split(','))
				Assert.True(data.summonReqDic.ContainsKey(summon), summon);
		}
		// Level L is stored at index L-1, so a type-4 building of level 3 reads dungeonCore[2],
		// which is in range when the table has at least 3 rows.
		Assert.True(data.buildingInfoList.FindAll(p => p.BuildingType == 4).TrueForAll(p => p.BuildingLevel <= data.dungeonCore.Count));
		for (int row = 0; row < 41; row++)
			Assert.NotNull(data.groundCondition.Find(p => p.id == row));
		// item names are looked up while loading, so the strings are there before LocalData
		foreach (string id in new[] { "1001", "1005", "5001", "5002", "5003" })
			Assert.NotEqual("item_name_" + id, data.dictPropItem[id].ItemName);
		Assert.Equal("Finish now for 12 gems?", string.Format(loc.Get(data.dialogMessage.Find(p => p.id == 10005).contents), 12));
		Assert.True(data.configTransform.ContainsKey("RecOutPutTime") && data.diamondperTimeTransform.Count >= 5);
		foreach (Role r in data.role)
			Assert.True(r.RoleSpecialSkill == -1 || data.skill.Exists(p => p.SkillID == r.RoleSpecialSkill), "skill of " + r.RoleID);
	}
}
