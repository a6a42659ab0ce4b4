using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J17-J25: the monster jobs of MapScene (summon, storage, feed, medicine, evolve, work, produce, speed-up/cancel,
// collect), through the host's MapScene against an in-process server stand-in.
public class MonsterTests
{
	static string Errors() { return string.Join("\n", PlayerLoop.exceptions.Select(e => e.ToString())); }

	[Fact]
	public void J17_SummonWithMagic_AddsTheMonsterAndCharges()
	{
		using (var w = TestWorld.Start(p => p.Power = 1000))
		{
			int before = LocalValue.mIns.monsterStorage.Count, server = w.Player.Monsters.Count;
			w.Do("call CompDetailGridContoller.Summon");
			w.Do("call SummonType.BuyButtonOne");
			Assert.True(w.RunUntil(() => LocalValue.mIns.monsterStorage.Count == before + 1), w.Show() + Errors());
			w.Run(2);
			Assert.True(Errors() == "", Errors());
			Assert.Equal(server + 1, w.Player.Monsters.Count);
			Assert.Equal(800, LocalValue.mIns.spring);
			Assert.True(LocalValue.mIns.monsterStorage.Last().roleValue.newCall);
			w.Run(2);
			Assert.True(Errors() == "", Errors());
		}
	}
}
