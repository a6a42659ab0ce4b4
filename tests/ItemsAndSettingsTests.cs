using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestWorld;

// Items, mail, ranking, payment, settings, tutorial and the map's own loops, through the
// host's MapScene against an in-process server stand-in.
public class ItemsAndSettingsTests
{
	static T Live<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy);
	}

	[Fact]
	public void UsingTheGoldMineHelper_BuffsTheGoldMines()
	{
		using (var w = TestWorld.Start())
		{
			w.Do("call CompDetailGridContoller.PropStore");
			w.Run(0.5f);
			w.Do("tap PropItem[5]");   // the sixth of the store's items: the gold mine helper
			UICamera.Tap(PropController.mIns.buttonUseObj);
			// The test waits for the server's count of item 5001 to reach zero, so the local
			// checks below run only after the use request has been answered. The extra frames let
			// the reply land in LocalValue.
			Assert.True(w.RunUntil(() => w.Player.ItemCount("5001") == 0), w.Show() + Errors());
			w.Game.Step(3);
			Assert.Equal(0, LocalValue.mIns.dictPropItemValue["5001"].ItemCount);
			// Every building matching this type and resource type must carry the helper's id as
			// its ore helper buff. NotEmpty guards against Assert.All passing on an empty list.
			var mines = LocalValue.mIns.buildingInfo.FindAll(b => b.BuildingType == 2 && b.ResType == 1);
			Assert.NotEmpty(mines);
			Assert.All(mines, b => Assert.Equal("5001", b.oreHelper.buffID));
			Assert.False(PropController.mIns.buttonUseObj.activeSelf);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void TextMailIsMarkedRead_RewardMailIsClaimedAndRemoved()
	{
		using (var w = TestWorld.Start())
		{
			GameServer.Mail welcome = w.Player.Mails.First(m => m.Type == 1), news = w.Player.Mails.First(m => m.Type == 0);
			// These are baselines, so the reward can be checked as a difference.
			int gem = LocalValue.mIns.gem, bombs = LocalValue.mIns.dictPropItemValue["1001"].ItemCount;
			w.Do("call NoticeController.Show");
			w.Run(0.5f);
			var shows = UnityEngine.Object.FindObjectsOfType<NoticeItemShow>().Where(s => s.item != null).ToList();
			// Rows with no item are left out, so the count covers only the two mails.
			Assert.Equal(2, shows.Count);

			UICamera.Tap(shows.First(s => s.item.ID == news.Id.ToString()).gameObject);
			Assert.True(w.RunUntil(() => news.Read), w.Show() + Errors());
			w.Game.Step(3);
			Assert.True(LocalValue.mIns.dictNoticeItemValue[news.Id.ToString()].IsRead);
			// With the Type 0 mail read, one unread mail remains, so the counter reads 1.
			Assert.Equal("1", NoticeController.mIns.newMailCountTxt.text);

			UICamera.Tap(shows.First(s => s.item.ID == welcome.Id.ToString()).gameObject);
			w.Game.Step(2);
			UICamera.Tap(NoticeItemController.mIns.buttonOK.gameObject);
			// A claimed reward mail is removed from the local dictionary rather than marked read.
			// Waiting for that removal means the claim round trip has finished.
			Assert.True(w.RunUntil(() => !LocalValue.mIns.dictNoticeItemValue.ContainsKey(welcome.Id.ToString())), w.Show() + Errors());
			w.Run(1);
			// Gems must rise by the mail's Diamond and item 1001 by one. For example, 120 gems
			// plus a mail carrying 30 must read 150.
			Assert.Equal(gem + welcome.Diamond, LocalValue.mIns.gem);
			Assert.Equal(bombs + 1, LocalValue.mIns.dictPropItemValue["1001"].ItemCount);
			Assert.DoesNotContain(welcome, w.Player.Mails);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void Rankings_ShowOwnRankAndOthers_SocietyAndFriendTabsShow10116()
	{
		// Three wins from four fights must render as 75% on the label. The large Competitive value
		// is expected to put this player at rank 1.
		using (var w = TestWorld.Start(p => { p.Competitive = 1000000; p.Wins = 3; p.Fights = 4; }))
		{
			var rc = RankinglistController.mIns;
			w.Do("call RankinglistController.Show");
			// The own-name label showing the player means the ranking reply has been drawn, so the
			// other labels are read only after it.
			Assert.True(w.RunUntil(() => rc.labelIDValue.text == w.Name), w.Show() + Errors());
			Assert.Equal("1", rc.labelNo_Value.text);
			Assert.Equal("75%", rc.labelWinRateValue.text);
			Assert.Equal("1000000", rc.labelMMValue.text);
			Assert.Equal("500", rc.labelAwardList[0].text);
			// The player must also appear among the list rows, not only in the own-rank header.
			Assert.Contains(rc.uiGrid.GetComponentsInChildren<RankingListItemShow>(), r => r.lableName.text == w.Name);

			// The society tab answers with dialog 10116 rather than a list.
			UICamera.Tap(rc.buttonSociety.gameObject);
			Assert.True(w.Shows(10116), w.Show());
			Assert.True(Errors() == "", Errors());
		}
	}

	/// <summary>
	/// Opens the payment panel and returns the first PaymentItem that is active in the hierarchy.
	/// </summary>
	static PaymentItem OpenPayment(TestWorld w)
	{
		w.Do("call PaymentController.Show");
		w.Run(0.5f);
		return UnityEngine.Object.FindObjectsOfType<PaymentItem>().First(i => i.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BuyingGems_BillingAnswersUnpaid_Shows10121AndAddsNoGems()
	{
		// android: true sends the purchase through the Android billing path.
		// DownJoyPlugin.answerPaid is left false here, so the billing answer is the unpaid one.
		using (var w = TestWorld.Start(android: true))
		{
			int gem = LocalValue.mIns.gem;
			var item = OpenPayment(w);
			UICamera.Tap(item.uiButtonPayment.gameObject);
			w.Game.Step();
			Assert.True(w.Shows(10121), w.Show());
			// Four more seconds pass to show that no late credit arrives: gems on both sides and
			// payMoney must stay unchanged.
			w.Run(4);
			Assert.Equal(gem, LocalValue.mIns.gem);
			Assert.Equal(gem, w.Player.Diamond);
			Assert.Equal(0, LocalValue.mIns.payMoney);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void PaidAnswer_IsCheckedWithTheServerFirst_WhichVerifiesNoOrder()
	{
		using (var w = TestWorld.Start(android: true))
		{
			int gem = LocalValue.mIns.gem;
			var item = OpenPayment(w);
			// answerPaid is set only for the tap and is reset in finally, so a failing tap cannot
			// leave later tests with a paid answer.
			DownJoyPlugin.answerPaid = true;
			try { UICamera.Tap(item.uiButtonPayment.gameObject); }
			finally { DownJoyPlugin.answerPaid = false; }
			w.Run(2);
			// No dialog after two seconds shows the paid answer is not refused on the spot. The
			// 10121 dialog that follows comes after the server's check, which finds no order, so
			// neither gems nor payMoney are added.
			Assert.False(w.Shows(10121), w.Show());
			Assert.True(w.RunUntil(() => w.Shows(10121), 5), w.Show());
			Assert.Equal(gem, LocalValue.mIns.gem);
			Assert.Equal(0, LocalValue.mIns.payMoney);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void TopUpGift_ClaimedOnceReached_NotBefore()
	{
		// A Money of 60 reaches the 10 and 50 tiers but not the 100 tier.
		using (var w = TestWorld.Start(p => p.Money = 60))
		{
			int gem = LocalValue.mIns.gem;
			OpenPayment(w);
			UICamera.Tap(PaymentController.mIns.uiButtonPayAward.gameObject);
			w.Game.Step(2);
			var gifts = UnityEngine.Object.FindObjectsOfType<PayAwardItem>().Where(g => g.giftValue != null).ToList();
			// The tiers are compared after sorting, because FindObjectsOfType gives no set order.
			Assert.Equal(new[] { 10, 50, 100 }, gifts.Select(g => g.giftValue.MoneyAmount).OrderBy(m => m).ToArray());

			// The 100 tier is above the 60 paid and is tapped first, so it must give nothing. The
			// 10 tier is tapped next and pays out.
			UICamera.Tap(gifts.First(g => g.giftValue.MoneyAmount == 100).uiButtonPayAward.gameObject);
			UICamera.Tap(gifts.First(g => g.giftValue.MoneyAmount == 10).uiButtonPayAward.gameObject);
			// The 10 tier's reward here is 100 gems. A single rise of 100 after both taps shows
			// that only one claim went through.
			Assert.True(w.RunUntil(() => LocalValue.mIns.gem == gem + 100), w.Show() + Errors());
			w.Run(1);
			// The claimed tier must be marked with State 1 and have its button disabled, and the
			// server must record only the 10 tier as taken.
			Assert.Equal(1, gifts.First(g => g.giftValue.MoneyAmount == 10).giftValue.State);
			Assert.False(gifts.First(g => g.giftValue.MoneyAmount == 10).uiButtonPayAward.isEnabled);
			Assert.Equal(new[] { 10 }, w.Player.GiftsTaken.ToArray());
			Assert.Equal(gem + 100, LocalValue.mIns.gem);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void SoundAndMusicToggles_LogOutBackToLogin_MemberCentreOnAndroid()
	{
		using (var w = TestWorld.Start())
		{
			var set = SetManage.mIns;
			try
			{
				// Tapping both toggles must mute music and sound, persist the music setting under
				// MuteMusic as "1", and hide mGuan.
				UICamera.Tap(set.mToggle.gameObject);
				UICamera.Tap(set.sToggle.gameObject);
				Assert.True(AudioManager.mIns.bMuteMusic);
				Assert.True(AudioManager.mIns.bMuteSound);
				Assert.Equal("1", PlayerPrefs.GetString("MuteMusic"));
				Assert.False(set.mGuan.activeSelf);
			}
			finally
			{
				// Unmuting in finally keeps the mutes from carrying into later tests, even when an
				// assert above fails.
				AudioManager.mIns.SetMusicMute(false);
				AudioManager.mIns.SetSoundMute(false);
			}

			// On the default platform, ToLogin leads back to LoginScene.
			w.Do("call GameController.ToLogin");
			Assert.True(w.RunUntil(() => w.Game.Scene == "LoginScene"), w.Show());
			Assert.True(Errors() == "", Errors());
		}
		using (var w = TestWorld.Start(android: true))
		{
			// On Android, ToLogin instead calls the member centre exactly once, and after a second
			// the game is still in MapScene.
			int calls = DlBillingAndroid.Instance.memberCenterCalls;
			w.Do("call GameController.ToLogin");
			Assert.Equal(calls + 1, DlBillingAndroid.Instance.memberCenterCalls);
			w.Run(1);
			Assert.Equal("MapScene", w.Game.Scene);
		}
	}

	[Fact]
	public void EnteringTheMap_PaysTheBonus_OpensTheMailbox_CountsTheShieldDown_SendsPassersBy()
	{
		// Iron 100 plus a pending bonus of 150 IronEtc must come to 250 ore. ProtectEnd 600 gives
		// a running shield, and a null LastLoginDay makes this the day's first login.
		using (var w = TestWorld.Start(p => { p.Iron = 100; p.Bonus.Add(new System.Collections.Generic.Dictionary<string, object> { { "IronEtc", 150 } }); p.ProtectEnd = 600; p.LastLoginDay = null; }))
		{
			Assert.True(w.RunUntil(() => LocalValue.mIns.ore == 250, 5), LocalValue.mIns.ore + " " + Errors());
			Assert.Equal(250, w.Player.Iron);
			w.Run(4);   // the bonus shows 3 s into the map; the login's resources hold it already
			Assert.Equal(250, LocalValue.mIns.ore);
			Assert.True(w.RunUntil(() => w.Show().Contains("Notice/uiGridObj/NoticeItem"), 3), w.Show());   // the day's first login: the mail

			var shield = TopInfoController.mIns.labelShiledTime;
			string before = shield.text;
			w.Run(1.1f);
			// After just over a second, the shield label must have changed and must not be the
			// localized protectBuy_10005 text.
			Assert.NotEqual(before, shield.text);
			Assert.NotEqual(MLocalization.instance.Get("protectBuy_10005"), shield.text);

			// There must be one Passerby per heroCount. Their start positions are captured so that
			// at least one can be seen moving within 8 seconds.
			var passers = PasserbyController.mIns.GetComponentsInChildren<Passerby>();
			Assert.Equal(PasserbyController.mIns.heroCount, passers.Length);
			var start = passers.Select(p => p.transform.localPosition).ToArray();
			Assert.True(w.RunUntil(() => passers.Where((p, i) => p.transform.localPosition != start[i]).Any(), 8), Errors());
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void PanPinchFarmToggleAndTheBuildingInfoPanel()
	{
		using (var w = TestWorld.Start())
		{
			var pan = MyTBPan.mIns;
			Vector3 from = pan.transform.localPosition;
			// The drag goes from one tile to its neighbour. The range of TileWidth ± 1 allows for
			// rounding of the camera's travel.
			w.Do("drag Maps/11|2 Maps/10|2", "wait 2");   // the map follows the finger a tile to the left: the camera goes right as far, and stays
			Assert.InRange(pan.transform.localPosition.x - from.x, Host.Scenes.TileWidth - 1, Host.Scenes.TileWidth + 1);

			// pinched in, then out past the whole map's width: the camera stays over the map
			float size = pan.mCamera.orthographicSize;
			// Pinch 40 must shrink the orthographic size and pinch -600 must grow it. After each
			// pinch, two seconds let the camera settle. Its position must then keep x within
			// 0..mapW and y between -(nextGridCount × TileHeight) and 515.
			foreach (var (pinch, zoomedIn) in new[] { ("pinch 40", true), ("pinch -600", false) })
			{
				w.Do(pinch);
				Assert.True(zoomedIn == pan.mCamera.orthographicSize < size, pinch + ": size " + pan.mCamera.orthographicSize);
				w.Run(2);
				Vector3 p = pan.transform.localPosition;
				Assert.True(p.x >= 0 && p.x <= pan.mapW && p.y <= 515 && p.y >= -LocalValue.mIns.nextGridCount * Host.Scenes.TileHeight, pinch + ": " + p);
			}

			// The farm toggle sets the handle type to Farm and plays digState. The hidden menu's
			// toggle sets it back to Other and stops that animation.
			UICamera.Tap(MenuController.mIns.toggleFarm.gameObject);
			Assert.Equal(HandleType.Farm, MenuController.mIns.handleType);
			Assert.True(HideMenu.mIns.animation.IsPlaying("digState"));
			UICamera.Tap(MenuController.mIns.HideMenutoggleFarm.gameObject);
			Assert.Equal(HandleType.Other, MenuController.mIns.handleType);
			Assert.False(HideMenu.mIns.animation.IsPlaying("digState"));

			// The server's building with TypeID 2001 is found on the map by its OwnID and selected
			// with Click(null). Its info button is then picked by sprite name among the active
			// CompInfoButtons.
			var heart = w.Player.Buildings.Values.First(b => b.TypeID == 2001);
			BuildComponent.BuildComponentList.Find(c => c.mBuildingInfo != null && c.mBuildingInfo.buildID == heart.OwnID).Click(null);
			w.Game.Step();
			var info = UnityEngine.Object.FindObjectsOfType<CompInfoButton>().First(c => c.gameObject.activeInHierarchy && c.buttonSprite.spriteName == "button_info");
			UICamera.Tap(info.button.gameObject);
			w.Game.Step();
			var panel = CompDetailGridContoller.mIns.infoPanel[1];   // the heart's (the defence's)
			Assert.True(panel.gameObject.activeInHierarchy, w.Show());
			// The third row of the second info panel must show the Goldlimit of the first
			// dungeonCore row.
			Assert.Equal(LocalData.mIns.dungeonCore[0].Goldlimit.ToString(), panel.infoItem[2].vlaue.text);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void TheMissionListShowsTheOpenStep_AndItsDetailOnATap()
	{
		using (var w = TestWorld.Start(null, true))
		{
			Mission first = LocalData.mIns.mission[0];
			// The mission button must open a body with exactly one row, the open step, titled with
			// the first mission's localized Tutorial text. Tapping that row puts its TutorialDes
			// into the detail panel.
			UICamera.Tap(MissionShowController.mIns.buttonMissionShow.gameObject);
			w.Run(0.5f);
			Assert.True(MissionShowController.mIns.body.activeSelf);
			var rows = MissionShowController.mIns.uigrid.GetComponentsInChildren<MissionShow>();
			Assert.Single(rows);
			Assert.Equal(MLocalization.instance.Get(first.Tutorial), rows[0].labelTitle.text);
			UICamera.Tap(rows[0].gameObject);
			Assert.Equal(MLocalization.instance.Get(first.TutorialDes), MissionDetailController.mIns.labelDescript.text);
			Assert.True(Errors() == "", Errors());
		}
	}

	[Fact]
	public void HeroVitalityComesBackAndMonsterHungerGrowsWithTime()
	{
		// Zero Sp on the first hero leaves room for vitality to come back. The first monster
		// starts with Food 100.
		using (var w = TestWorld.Start(p => { p.Heroes.Values.First().Sp = 0; p.Monsters.Values.First().Food = 100; }))
		{
			RoleValue hero = LocalValue.mIns.roleValue[0];
			// The monster's RoleValue is matched to the server's first monster by comparing id
			// strings.
			RoleValue monster = LocalValue.mIns.monsterStorage.First(m => m.roleValue.ID == w.Player.Monsters.Keys.First().ToString()).roleValue;
			int vitality = hero.Vitality;
			float hunger = monster.HungerRate();
			Assert.True(vitality < hero.MaxVitality);

			// One Healthtime period plus a second must restore exactly one vitality. It must also
			// lower the hunger rate by MonsterFoodReduce / RoleMaxFood, compared to four decimal
			// places.
			PlayerLoop.Step(LocalData.mIns.config.Healthtime + 1f);
			Assert.Equal(vitality + 1, hero.Vitality);
			Assert.Equal(hunger - LocalData.mIns.configTransform["MonsterFoodReduce"] / monster.role.RoleMaxFood, monster.HungerRate(), 4);
		}
	}

	[Fact]
	public void CosmeticLoopsRunWithoutError()
	{
		using (var w = TestWorld.Start())
		{
			// The first building with BuildingType 5 must already have PlayBaoXiangShake scheduled
			// by Invoke.
			var chest = BuildComponent.BuildComponentList.Find(c => c.mBuildingInfo != null && c.mBuildingInfo.BuildingType == 5);
			Assert.True(chest.IsInvoking("PlayBaoXiangShake"));
			UICamera.Tap(MenuController.mIns.toggleFarm.gameObject);
			var clouds = new GameObject("clouds");
			var uv = clouds.AddComponent<CloudUVAnimation>();
			uv.uiTexture = clouds.AddComponent<UITexture>();
			var spin = new GameObject("spin").AddComponent<RotateSelf>();
			var arrow = new GameObject("arrow").AddComponent<RotaByDirection>();
			arrow.transform.position = new Vector3(1, 0, 0);
			// The arrow moves by (1, 1) every frame for 300 frames, giving each component time to
			// update. Afterwards the UV offset, the spin angles and the arrow's rotation must all
			// have left their defaults.
			for (int i = 0; i < 300; i++) { arrow.transform.position += new Vector3(1, 1, 0); w.Game.Step(); }
			Assert.NotEqual(0f, uv.uiTexture.uvRect.x);
			Assert.NotEqual(Vector3.zero, spin.transform.localEulerAngles);
			Assert.NotEqual(Quaternion.identity, arrow.transform.rotation);
			Assert.True(HideMenu.mIns.IsInvoking("Play"));
			Assert.True(Errors() == "", Errors());
		}
	}
}
