using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J38-J45 and B7, B8, B13: items, mail, ranking, payment, settings, tutorial and the map's own loops, through the
// host's MapScene against an in-process server stand-in.
public class ItemsAndSettingsTests
{
	static string Errors() { return string.Join("\n", PlayerLoop.exceptions.Select(e => e.ToString())); }

	static T Live<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
	}

	[Fact]
	public void J38_UsingTheGoldMineHelper_BuffsTheGoldMines()
	{
		using (var w = TestWorld.Start())
		{
			w.Do("call CompDetailGridContoller.PropStore");
			w.Run(0.5f);
			var item = UnityEngine.Object.FindObjectsOfType<PropItemShow>().First(p => p.item != null && p.item.ItemID == "5001");
			UICamera.Tap(item.gameObject);
			w.Game.Step();
			UICamera.Tap(PropController.mIns.buttonUseObj);
			Assert.True(w.RunUntil(() => w.Player.ItemCount("5001") == 0), w.Show() + Errors());
			w.Game.Step(3);
			Assert.Equal(0, LocalValue.mIns.dictPropItemValue["5001"].ItemCount);
			var mines = LocalValue.mIns.buildingInfo.FindAll(b => b.BuildingType == 2 && b.ResType == 1);
			Assert.NotEmpty(mines);
			Assert.All(mines, b => Assert.Equal("5001", b.oreHelper.buffID));
			Assert.False(PropController.mIns.buttonUseObj.activeSelf);
			Assert.True(Errors() == "", Errors());
		}
	}
}
