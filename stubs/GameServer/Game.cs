// Stand-in for the game's server: the answers to every module/action the game's WebServer sends, computed from
// each player's state in memory. It keeps the state the requests change; it does not re-check the game's rules.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>The form fields of one request.</summary>
	public class Req
	{
		readonly NameValueCollection fields;
		public Req(NameValueCollection fields) { this.fields = fields ?? new NameValueCollection(); }
		public string S(string name) => fields[name];
		public int I(string name, int def = 0)
		{
			string s = fields[name];
			return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;
		}
		public bool B(string name)
		{
			string s = fields[name];
			return s != null && (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1");
		}
	}

	public class Game
	{
		// Error codes this server answers with (shown by the game as a dialog id).
		public const int NoSuchUser = 504, WrongPassword = 505, NameTaken = 506, NotAllowed = 507, NoOpponent = 511;
		public const int NotActivated = 501, BadActivationCode = 502, PayNotVerified = 10121;

		public readonly Tables T;
		public int HttpPort;
		/// <summary>The client version file/getVersion announces (a test may set a newer one), and the update package served at /ApkName.</summary>
		public string Version = "1.0.0";
		public const string ApkName = "monster.apk";
		public byte[] Apk = System.Text.Encoding.UTF8.GetBytes("update package");
		public Func<int, bool> IsOnline;

		readonly object gate = new object();
		readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
		readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		int nextUser = 10000, nextOwn = 1000, nextMail = 1, roleTurn;

		public Game(Tables tables) { T = tables; }

		public double Now => clock.Elapsed.TotalSeconds;

		static Dictionary<string, object> D(params object[] kv)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < kv.Length; i += 2) if (kv[i + 1] != null) d[(string)kv[i]] = kv[i + 1];
			return d;
		}

		static Dictionary<string, object> Msg(object id) => D("msgid", id.ToString());
		static Dictionary<string, object> Message(object id) => D("message", D("msgid", id is int i ? (object)i : id.ToString()));
		static Dictionary<string, object> Success() => D("message", D("megContext", "Success", "msgid", 200));
		static Dictionary<string, object> Failure(int id) => D("message", D("megContext", "Fail", "msgid", id));
		/// <summary>An array the game casts to Dictionary[]: absent (null) when empty.</summary>
		static List<object> Arr(IEnumerable<object> items) { List<object> l = items.ToList(); return l.Count > 0 ? l : null; }
		static int Left(double end, double now) => end > now ? (int)Math.Ceiling(end - now) : 0;

		public string Handle(string module, string action, Req q)
		{
			object answer;
			lock (gate) answer = Dispatch(module, action, q);
			return JsonSerializer.Serialize(answer);
		}

		object Dispatch(string module, string action, Req q)
		{
			switch (module + "/" + action)
			{
				case "user/login": return Login(q);
				case "user/regUser": return Register(q);
				case "user/dLogin": return Msg(NotActivated);           // no channel account is activated here
				case "user/actiongame": return Msg(BadActivationCode);  // every activation code is refused
				case "file/getVersion": return D("version", Version, "url", "http://127.0.0.1:" + HttpPort + "/" + ApkName);
			}
			Player p = Find(q.S("userid"));
			if (module == "item" && p == null) p = Find(UserInData(q.S("data")));
			if (p == null) return module == "hero" && action == "getFriend" ? new List<object>() : Msg(NoSuchUser);
			Settle(p);
			switch (module + "/" + action)
			{
				case "file/GetInitTab": return InitTab(p);
				case "soil/digSoil": return DigSoil(p, q);
				case "soil/digFinish": return DigFinish(p, q);
				case "soil/cancel": return DigCancel(p, q);
				case "res/harvest": return Harvest(p, q);
				case "res/buyFarmer": p.Add(0, 0, 0, -q.I("diamond")); p.TotalFarmers++; return Msg(200);
				case "res/buyProtect": return BuyProtect(p, q);
				case "res/readMail": return ReadMail(p, q);
				case "build/build": return Build(p, q);
				case "build/move": return Move(p, q);
				case "build/update": return Upgrade(p, q);
				case "build/finish": return Finish(p, q, 0);
				case "build/fastFinish": return Finish(p, q, q.I("diamond"));
				case "build/cancel": return CancelBuild(p, q);
				case "build/delete": return p.Buildings.Remove(q.I("id")) ? Msg(200) : Msg(NotAllowed);
				case "build/openBox": return OpenBox(p, q);
				case "produce/produce": return Produce(p, q);
				case "produce/fastFinish": return ProduceFast(p, q);
				case "produce/cancel": return p.Productions.Remove(q.I("buildid")) ? Success() : Failure(NotAllowed);
				case "produce/finish": return ProduceFinish(p, q);
				case "produce/moveMonster": return MoveMonster(p, q);
				case "monster/buy": return Summon(p, q);
				case "monster/update": return Feed(p, q);
				case "monster/evolve": return Evolve(p, q);
				case "monster/deductFood": return DeductFood(p, q);
				case "hero/getFriend": return Friends(p);
				case "hero/buyByDia": p.Add(0, 0, 0, -(int)T.Config("herozs", 0)); return NewHeroAnswer(p);
				case "hero/buyByGold":
					p.Add(-(int)T.Config("heromoney", 0), 0, 0, 0);
					p.HeroTimeEnd = Now + T.Config("herotime", 0);
					return NewHeroAnswer(p);
				case "hero/updateHero": return HeroLevelUp(p, q);
				case "hero/evolution": return HeroEvolve(p, q);
				case "hero/exchange": return Exchange(p, q);
				case "hero/getMap": return GetMap(p);
				case "hero/getMyMap": return MapOf(p, p, null);
				case "fight/fight":   // an offline attack: each own hero in heroid ("id,id,") spends its vitality
					foreach (string id in (q.S("heroid") ?? "").Split(','))
						if (int.TryParse(id, out int n) && p.Heroes.TryGetValue(n, out Hero h)) UseVitality(h, Now);
					return Msg(200);
				case "fight/settlement": return Settlement(p, q);
				case "fight/delTrap": return DelTrap(p, q.I("trapid"));
				case "fight/giveUp": return GiveUp(p);
				case "fight/teamReturn": return TeamReturn(p, q);
				case "item/useItem": return UseItem(p, q);
				case "item/getAll": return p.Items.Select(i => (object)D("ItemID", i.Key, "Quantity", i.Value)).ToList();
				case "rank/getAll": return Ranking(p);
				case "pay/check": return Message(PayNotVerified);   // no payment is ever verified here
				case "pay/getBonus": return GiftBonus(p, q);
				case "user/tutorial": p.Tutorial[q.I("id")] = q.I("status"); return Msg(200);
			}
			return Msg(NotAllowed);
		}

		Player Find(string id) => id != null && int.TryParse(id, out int n) && players.TryGetValue(n, out Player p) ? p : null;

		static string UserInData(string data)
		{
			if (data == null) return null;
			Match m = Regex.Match(data, "userid\"?\\s*[:=]\\s*\"?(\\d+)");
			return m.Success ? m.Groups[1].Value : null;
		}

		public Player PlayerById(int id) { lock (gate) return players.TryGetValue(id, out Player p) ? p : null; }

		// ------------------------------------------------------------------ user

		object Login(Req q)
		{
			string name = q.S("name"), password = q.S("password");
			Player p = players.Values.FirstOrDefault(x => x.Name == name);
			if (p == null) return Msg(NoSuchUser);
			if (password != p.Password && password != p.Token) return Msg(WrongPassword);
			Settle(p);
			PayBonus(p, false);
			return LoginAnswer(p);
		}

		object Register(Req q)
		{
			string name = q.S("name"), password = q.S("password");
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) return Msg(NotAllowed);
			if (players.Values.Any(x => x.Name == name)) return Msg(NameTaken);
			Player p = NewPlayer(name, password);
			return LoginAnswer(p);
		}

		object LoginAnswer(Player p)
		{
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			bool first = p.LastLoginDay != today;
			p.LastLoginDay = today;
			p.Token = Guid.NewGuid().ToString("N");
			double now = Now;
			return D("userid", p.Id.ToString(), "serviceID", p.ServiceID, "name", p.Name, "token", p.Token,
				"value", D("GoldEtc", p.Gold, "IronEtc", p.Iron, "PowerEtc", p.Power, "DiamondEtc", p.Diamond,
					"TotalFarmers", p.TotalFarmers, "Farmers", Math.Max(0, p.TotalFarmers - p.Busy(now)),
					"HeroTime", Left(p.HeroTimeEnd, now), "Competitive", p.Competitive, "Money", p.Money,
					"ProtectTime", Left(p.ProtectEnd, now), "firstLoginToday", first ? (object)1 : null),
				"mapArray", MapArray(p));
		}

		/// <summary>Open tiles as [x, y, decoration, building]: each building's tiles together, its top-left first.</summary>
		List<int[]> MapArray(Player p)
		{
			List<int[]> tiles = new List<int[]>();
			HashSet<(int, int)> used = new HashSet<(int, int)>();
			foreach (Building b in p.Buildings.Values.Where(b => b.OnMap))
			{
				(int w, int h) = Tables.Size(T.Building(b.TypeID));
				for (int dy = 0; dy < h; dy++)
					for (int dx = 0; dx < w; dx++)
					{
						(int, int) t = (b.X + dx, b.Y + dy);
						if (!used.Add(t)) continue;
						p.Open.TryGetValue(t, out int little);
						tiles.Add(new[] { t.Item1, t.Item2, little, b.OwnID });
					}
			}
			foreach (KeyValuePair<(int x, int y), int> t in p.Open.OrderBy(t => t.Key.y).ThenBy(t => t.Key.x))
				if (!used.Contains(t.Key)) tiles.Add(new[] { t.Key.x, t.Key.y, t.Value, 0 });
			return tiles;
		}

		// A new account: the entrance (1001) at the top, the heart (2001) below it on open ground (columns 6-14, rows 1-5),
		// a gold mine, a hatchery with its egg, a chest, an item store, a training ground, a monster pool, a crystal pipe and a
		// gem rock under the soil where the tables have them; starting resources, two farmers, two monsters, one hero in
		// team 1, a few items, a welcome mail with a reward and a text mail; a chest and a hatchery buried beside the open ground.
		Player NewPlayer(string name, string password)
		{
			Player p = new Player { Id = ++nextUser, Name = name, Password = password, Gold = 3000, Iron = 2000, Power = 2000, Diamond = 500 };
			players[p.Id] = p;
			for (int y = 1; y <= 5; y++)
				for (int x = 6; x <= 14; x++)
					p.Open[(x, y)] = 0;
			AddBuilding(p, 1001, 10, 0);
			p.Open[(10, 0)] = 0;
			AddBuilding(p, 2001, 9, 1);
			Row mine = T.FirstOfType(2, r => r.Int("ResType") == 1) ?? T.FirstOfType(2);
			if (mine != null) AddBuilding(p, mine.Int("BuildingID"), 6, 1);
			Row hatchery = T.FirstOfType(10);
			if (hatchery != null)
			{
				AddBuilding(p, hatchery.Int("BuildingID"), 12, 1);
				Row egg = T.FirstOfType(11);
				if (egg != null) AddBuilding(p, egg.Int("BuildingID"), -1, -1).OnMap = false;
			}
			Row chest = T.FirstOfType(5);
			if (chest != null) AddBuilding(p, chest.Int("BuildingID"), 7, 4);
			// item store (13), training ground (14), monster pool (15) and crystal pipe (19): the screens the round menu opens
			foreach ((int type, int x, int y) in new[] { (13, 6, 3), (14, 8, 3), (15, 12, 4), (19, 14, 4) })
			{
				Row row = T.FirstOfType(type);
				if (row != null) AddBuilding(p, row.Int("BuildingID"), x, y);
			}
			Row rock = T.FirstOfType(8);   // a gem rock under the soil, for the dig bomb (item 1001)
			if (rock != null) AddBuilding(p, rock.Int("BuildingID"), 12, 6, false);
			// finds under the soil beside the open ground: a chest left of it, and to its right a hatchery with its egg (found
			// under construction, keeping a farmer busy until it is built)
			foreach ((Row find, int x, int y) in new[] { (T.FirstOfType(5, r => r.Int("BuildingID") != chest?.Int("BuildingID")) ?? chest, 5, 2), (hatchery, 15, 1) })
				if (find != null) p.Buried[(x, y)] = find.Int("BuildingID");
			Row monster = MonsterRoles().FirstOrDefault();
			if (monster != null) for (int i = 0; i < 2; i++) NewMonster(p, monster.Int("RoleID"));
			Row hero = HeroRoles().FirstOrDefault();
			if (hero != null) p.Heroes[++nextOwn] = new Hero { OwnID = nextOwn, RoleID = hero.Int("RoleID"), Place = 1, Team = 1, Sp = hero.Int("RoleSpMax") };
			// dig bomb, hunger medicine, gold-mine helper and the summon item of the third summon offer
			foreach (string item in new[] { "1001", "1005", "5001", T["summon"].Select(r => r.Str("ItemReq1")).FirstOrDefault(i => T.HasItem(i)) })
				if (T.HasItem(item)) p.AddItem(item, item == "1001" || item == "1005" ? 2 : 1);
			Row trap = T.FirstOfType(3, r => T.HasItem(r.Str("ItemID")));
			if (trap != null) p.AddItem(trap.Str("ItemID"), 2);
			Mail welcome = new Mail { Id = nextMail++, Title = "Welcome", Sender = "Server", Content = "Welcome, " + name + ".", Type = 1, Diamond = 10, Gold = 100 };
			if (T.HasItem("1001")) welcome.Items["1001"] = 1;
			welcome.Time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm");
			p.Mails.Add(welcome);
			p.Mails.Add(new Mail { Id = nextMail++, Title = "News", Sender = "Server", Content = "Dig beside your base: the soil hides chests and mines.", Time = welcome.Time });
			return p;
		}

		Building AddBuilding(Player p, int typeID, int x, int y, bool open = true)
		{
			Building b = new Building { OwnID = ++nextOwn, TypeID = typeID, X = x, Y = y, HarvestFrom = Now };
			p.Buildings[b.OwnID] = b;
			if (open && x >= 0 && y >= 0)
			{
				(int w, int h) = Tables.Size(T.Building(typeID));
				for (int dy = 0; dy < h; dy++)
					for (int dx = 0; dx < w; dx++)
						if (!p.Open.ContainsKey((x + dx, y + dy))) p.Open[(x + dx, y + dy)] = 0;
			}
			return b;
		}

		/// <summary>Monsters: roles of the kind (RoleType) the monster raid teams (table team) are made of; heroes: the other owned roles.</summary>
		List<Row> MonsterRoles()
		{
			List<Row> own = T.OwnableRoles();
			HashSet<int> kinds = MonsterKinds();
			List<Row> monsters = own.Where(r => kinds.Contains(r.Int("RoleType"))).ToList();
			return monsters.Count > 0 ? monsters : own;
		}

		List<Row> HeroRoles()
		{
			List<Row> own = T.OwnableRoles();
			HashSet<int> kinds = MonsterKinds();
			List<Row> heroes = own.Where(r => !kinds.Contains(r.Int("RoleType"))).ToList();
			return heroes.Count > 0 ? heroes : own;
		}

		HashSet<int> MonsterKinds()
		{
			HashSet<int> kinds = new HashSet<int>();
			foreach (Row team in T["team"])
				for (int i = 1; i <= 5; i++)
				{
					Row role = T.Role(team.Int("MonsterID" + i));
					if (role != null) kinds.Add(role.Int("RoleType"));
				}
			return kinds;
		}

		/// <summary>Timers that ran out while nobody asked: digs open, upgrades complete.</summary>
		void Settle(Player p)
		{
			double now = Now;
			foreach (var d in p.Digging.Where(d => d.Value <= now).ToList())
			{
				p.Digging.Remove(d.Key);
				p.Open[d.Key] = 0;
			}
			foreach (Building b in p.Buildings.Values.ToList())
			{
				if (b.UpgradeEnd > 0 && b.UpgradeEnd <= now) CompleteUpgrade(p, b);
				if (b.BuildEnd > 0 && b.BuildEnd <= now) b.BuildEnd = 0;
			}
			foreach (Hero h in p.Heroes.Values)
				while (h.SpNext > 0 && h.SpNext <= now)
				{
					h.Sp++;
					h.SpNext = h.Sp < (T.Role(h.RoleID)?.Int("RoleSpMax") ?? 0) ? h.SpNext + SpEvery() : 0;
				}
		}

		/// <summary>An own hero leaves for a battle: config healthcon vitality, as HeroListShow.UseVitality, its return starting.</summary>
		void UseVitality(Hero h, double now)
		{
			if (h.SpNext <= 0) h.SpNext = now + SpEvery();
			h.Sp = Math.Max(0, h.Sp - (int)T.Config("healthcon", 0));
		}

		/// <summary>Seconds a hero takes to get one vitality point back (as LocalData reads config healthtime and healthrep).</summary>
		double SpEvery() => T.Config("healthtime", 5) * T.Config("healthrep", 60);

		Building HeartOf(Player p) => p.Buildings.Values.FirstOrDefault(b => b.TypeID == 2001 || T.Building(b.TypeID)?.Int("BuildingType") == 4);

		int HeartLevel(Player p)
		{
			Building h = HeartOf(p);
			return h == null ? 1 : Math.Max(1, T.Building(h.TypeID)?.Int("BuildingLevel", 1) ?? 1);
		}

		// ------------------------------------------------------------------ file

		object InitTab(Player p)
		{
			double now = Now;
			return D(
				"mapIndex", Arr(p.Buildings.Values.Select(b => (object)D("typeID", b.TypeID, "ownID", b.OwnID,
					"buffID", b.BuffEnd > now ? b.BuffID : null, "buffTime", b.BuffEnd > now ? (object)(float)(b.BuffEnd - now) : null))),
				"storage", Arr(p.Monsters.Values.Select(m => (object)MonsterDict(m, "Place", m.Place))),
				"soil", Arr(p.Digging.Select(d => (object)D("inletX", d.Key.x, "inletY", d.Key.y, "time", Math.Max(1, Left(d.Value, now))))),
				"harvest", Arr(p.Buildings.Values.Where(b => MineGain(b) > 0).Select(b => (object)D("buildID", b.OwnID, "total", Stock(b, now),
					"time", Math.Max(1, Period() - (int)((now - b.HarvestFrom) % Period()))))),
				"notFinish", Arr(p.Buildings.Values.Where(b => b.BuildEnd > now).Select(b => (object)D("ownID", b.OwnID, "time", Left(b.BuildEnd, now)))),
				"notFinishUpdate", Arr(p.Buildings.Values.Where(b => b.UpgradeEnd > now).Select(b => (object)D("ownID", b.OwnID, "time", Left(b.UpgradeEnd, now)))),
				"team", Arr(p.TeamsOut.Select(t => (object)D("TeamID", t.Key, "time", Left(t.Value, now), "IsFight", 1))),
				"hero", Arr(p.Heroes.Values.Select(h => (object)D("OwnID", h.OwnID.ToString(), "RoleID", h.RoleID, "HeroPlace", h.Place,
					"HeroLevel", h.Level, "Team", h.Team, "IsLocked", h.Locked, "HeroSkillLevel", h.SkillLevel, "RoleSpCurr", h.Sp, "SpTime", Left(h.SpNext, now)))),
				"item", Arr(p.Items.Select(i => (object)D("ItemID", i.Key, "Num", i.Value))),
				"gift", Arr(T["gift"].Where(g => g.Int("MoneyAmount") <= p.Money && !p.GiftsTaken.Contains(g.Int("MoneyAmount")))   // reached, not claimed
					.Select(g => (object)D("id", g.Int("MoneyAmount")))),
				"mailBox", Arr(p.Mails.Select(m => (object)D("id", m.Id.ToString(), "title", m.Title, "sender", m.Sender, "Time", m.Time,
					"content", m.Content, "type", m.Type, "status", m.Read ? "0" : "1",
					"DiamondEtc", m.Diamond != 0 ? (object)m.Diamond : null, "IronEtc", m.Iron != 0 ? (object)m.Iron : null,
					"GoldEtc", m.Gold != 0 ? (object)m.Gold : null, "PowerEtc", m.Power != 0 ? (object)m.Power : null,
					"items", Arr(m.Items.Select(i => (object)D("ItemID", i.Key, "Num", i.Value)))))),
				"production", Arr(p.Productions.Where(x => T.Recipe(x.Value.ProductID) != null)
					.Select(x => (object)D("ProductID", x.Value.ProductID, "Time", (float)Math.Max(0, x.Value.End - now), "ownID", x.Key))),
				"soilNum", p.Open.Count,
				"tutorial", Arr(p.Tutorial.Select(t => (object)D("id", t.Key, "status", t.Value))),
				"protectCD", Arr(p.ProtectCD.Where(c => c.Value > now).Select(c => (object)D("id", c.Key, "time", Left(c.Value, now)))),
				"bonus", Arr(PayBonus(p, true)));
		}

		// Pays the rewards not yet paid (the login reports them in its resources: the game doesn't add them again); when list,
		// hands them all over for GetInitTab's "bonus" and forgets them.
		static List<object> PayBonus(Player p, bool list)
		{
			Func<Dictionary<string, object>, string, int> n = (b, k) => b.TryGetValue(k, out object v) ? Convert.ToInt32(v) : 0;
			foreach (Dictionary<string, object> b in p.Bonus.Skip(p.BonusPaid)) p.Add(n(b, "GoldEtc"), n(b, "IronEtc"), n(b, "PowerEtc"), n(b, "DiamondEtc"));
			p.BonusPaid = p.Bonus.Count;
			if (!list) return null;
			List<object> paid = p.Bonus.Cast<object>().ToList();
			p.Bonus.Clear();
			p.BonusPaid = 0;
			return paid;
		}

		static Dictionary<string, object> MonsterDict(Monster m, params object[] more)
		{
			Dictionary<string, object> d = D("RoleID", m.RoleID, "RoleLevel", m.Level, "OwnID", m.OwnID.ToString(),
				"RolePassiveSkill1", m.Passive1, "RolePassiveSkill1Level", m.Passive1Level, "RoleExpCurr", m.Exp, "RoleFood", m.Food,
				"RoleSpecialSkillLevel", m.SpecialSkillLevel, "FoodTime", m.FoodTime, "RoleHpValue", m.Hp, "RoleAttackValue", m.Attack,
				"RoleDefenseValue", m.Defense, "RoleProduceValue", m.Produce, "RoleResearchValue", m.Research,
				"RoleCreationValue", m.Creation, "BuildID", m.BuildID);
			for (int i = 0; i + 1 < more.Length; i += 2) d[(string)more[i]] = more[i + 1];
			return d;
		}

		Monster NewMonster(Player p, int roleID)
		{
			Monster m = new Monster { OwnID = ++nextOwn, RoleID = roleID };
			p.Monsters[m.OwnID] = m;
			return m;
		}

		// ------------------------------------------------------------------ soil

		object DigSoil(Player p, Req q)
		{
			(int x, int y) t = (q.I("x"), q.I("y"));
			if (p.Open.ContainsKey(t) || p.Digging.ContainsKey(t)) return Message(NotAllowed);
			Row soil = T.Soil(t.y);
			if (soil != null) p.Add(-soil.Int("GoldRequire"), -soil.Int("OreRequire"), -soil.Int("SpringRequire"), -soil.Int("GemRequire"));
			p.Digging[t] = Now + (soil?.Int("Cdtime") ?? 0);
			return Message(200);
		}

		object DigFinish(Player p, Req q)
		{
			(int x, int y) t = (q.I("x"), q.I("y"));
			Building rock = BuildingAt(p, t);
			bool isRock = rock != null && T.Building(rock.TypeID)?.Int("BuildingType") == 8, blasted = isRock || q.I("dia") > 0;   // blasted: no farmer finished it
			if (isRock)
			{
				// a gem rock is blasted with the dig item, not paid in gems
				p.Buildings.Remove(rock.OwnID);
				p.AddItem("1001", -Math.Min(1, p.ItemCount("1001")));
			}
			else p.Add(0, 0, 0, -q.I("dia"));
			int idle = p.TotalFarmers - p.Busy(Now);   // the game's idle farmers: this dig's comes back after the event (Map.DigFinishNow)
			p.Digging.Remove(t);
			if (p.Buried.TryGetValue(t, out int found) && T.Building(found) != null)
			{
				// the find (bounty) is placed on the tile, which stays closed under it
				p.Buried.Remove(t);
				Dictionary<string, object> bounty = Message(200);
				Building b = AddBuilding(p, found, t.x, t.y, false);
				if (T.Building(found).Int("CDtime") > 0) b.BuildEnd = Now + T.Building(found).Int("CDtime");   // found under construction
				Dictionary<string, object> find = D("typeID", found, "ownID", b.OwnID);
				Row egg = T.Building(found).Int("BuildingType") == 10 ? T.FirstOfType(11) : null;   // a hatchery comes with its egg
				if (egg != null)
				{
					Building e = AddBuilding(p, egg.Int("BuildingID"), -1, -1);
					e.OnMap = false;
					(find["attachID"], find["attachTYID"], find["x"], find["y"]) = (e.OwnID, e.TypeID, t.x, t.y);
				}
				bounty["bounty"] = find;
				return bounty;
			}
			bool lengthened = p.Lengthened.Remove(t), counted = !lengthened && !blasted && !p.Open.ContainsKey(t) && !TutorialTile(t);
			Dictionary<string, object> answer = Message(200);
			// Each tile dug outside the tutorial's brings the next kind of dig event in turn (table event, by EventType; of each
			// kind the row nearest the heart's level): the farmer goes away, gold is found, the dig lasts longer or monsters raid.
			// A farmer goes away only when the game has one idle; else that turn waits for the next dig.
			List<Row> kinds = T["event"].GroupBy(e => e.Int("EventType")).OrderBy(g => g.Key)
				.Select(g => g.OrderBy(e => Math.Abs(e.Int("HomeLv") - HeartLevel(p))).First()).ToList();
			Row ev = counted && kinds.Count > 0 ? kinds[p.Digs % kinds.Count] : null;
			if (ev != null && ev.Int("EventType") == 1 && idle <= 0) ev = null;
			else if (counted) p.Digs++;
			int type = ev?.Int("EventType") ?? 0;
			if (type == 3 || type == 4)
			{
				// the dig goes on: the tile opens at the next digFinish, with no event of its own
				answer["event"] = D("timeAdd", ev.Int("Atime"), "goldAdd", type == 4 ? (object)ev.Int("AGold") : null);
				p.Add(type == 4 ? ev.Int("AGold") : 0, 0, 0, 0);
				p.Digging[t] = Now + ev.Int("Atime");
				p.Lengthened.Add(t);
				return answer;
			}
			p.Open[t] = 0;
			if (type == 1)
			{
				answer["event"] = D("farmerDisappear", ev.Int("Atime"));
				p.FarmerAway.Add(Now + ev.Int("Atime"));
			}
			else if (type == 2)
			{
				answer["event"] = D("goldAdd", ev.Int("AGold"));   // the game adds it to its gold (TopInfoController.DigGoldAdd)
				p.Add(ev.Int("AGold"), 0, 0, 0);
			}
			else if (type == 5)
			{
				answer["event"] = D("EventId", ev.Int("EventID"));
				p.AttackedBy = 0;
			}
			// an event's reward comes with a tile dug beside a soil building, whose id the game shows it on (Map.DigFinishNow)
			if (ev != null && ev.Int("Jinbi") + ev.Int("TieKuang") + ev.Int("MoQuan") + ev.Int("Zuanshi") > 0 && BesideSoil(p, t))
			{
				answer["bonus"] = D("GoldEtc", ev.Int("Jinbi"), "IronEtc", ev.Int("TieKuang"), "PowerEtc", ev.Int("MoQuan"), "DiamondEtc", ev.Int("Zuanshi"));
				p.Add(ev.Int("Jinbi"), ev.Int("TieKuang"), ev.Int("MoQuan"), ev.Int("Zuanshi"));
			}
			return answer;
		}

		/// <summary>The tiles the tutorial has the player dig (table tutorial, purpose 2 "x,y").</summary>
		bool TutorialTile((int x, int y) t) => T["tutorial"].Any(r => r.Int("TutorialPurpose1") == 2 && r.Str("PurposeData1") == t.x + "," + t.y);

		bool BesideSoil(Player p, (int x, int y) t) => new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }
			.Select(d => BuildingAt(p, (t.x + d.Item1, t.y + d.Item2))).Any(b => b != null && T.Building(b.TypeID).Int("BuildingType") is 101 or 102);

		Building BuildingAt(Player p, (int x, int y) t) => p.Buildings.Values.FirstOrDefault(b =>
		{
			(int w, int h) = Tables.Size(T.Building(b.TypeID));
			return b.OnMap && t.x >= b.X && t.x < b.X + w && t.y >= b.Y && t.y < b.Y + h;
		});

		object DigCancel(Player p, Req q)
		{
			(int x, int y) t = (q.I("x"), q.I("y"));
			if (!p.Digging.Remove(t)) return Msg(NotAllowed);
			Row soil = T.Soil(t.y);
			if (soil != null) p.Add(soil.Int("GoldRequire") >> 1, soil.Int("OreRequire") >> 1, soil.Int("SpringRequire") >> 1, soil.Int("GemRequire") >> 1);
			return Msg(200);
		}

		// ------------------------------------------------------------------ res

		int Period() => Math.Max(1, (int)T.Config("RecOutPutTime", 60));

		/// <summary>What one production round of a mine yields (0 for buildings that aren't mines).</summary>
		int MineGain(Building b)
		{
			Row row = T.Building(b.TypeID);
			if (row == null || row.Int("BuildingType") != 2) return 0;
			Row recipe = T.Recipe(row.Str("BuildinglistID"));
			if (recipe == null) return 0;
			switch (row.Int("ResType"))
			{
				case 1: return recipe.Int("GoldGain");
				case 2: return recipe.Int("IronGain");
				case 3: return recipe.Int("MagicGain");
			}
			return 0;
		}

		int Stock(Building b, double now)
		{
			int gain = MineGain(b);
			return (int)Math.Min((long)gain * 1200, (long)((now - b.HarvestFrom) / Period()) * gain);
		}

		object Harvest(Player p, Req q)
		{
			if (!p.Buildings.TryGetValue(q.I("buildid"), out Building b) || MineGain(b) <= 0) return D();
			double now = Now;
			// The game asks only once a round has ended on its clock: at least one round is paid.
			int once = Math.Max(MineGain(b), Stock(b, now));
			b.HarvestFrom = now;
			switch (T.Building(b.TypeID).Int("ResType"))
			{
				case 1: p.Add(once, 0, 0, 0); break;
				case 2: p.Add(0, once, 0, 0); break;
				case 3: p.Add(0, 0, once, 0); break;
			}
			return D("once", once, "time", Period());
		}

		object BuyProtect(Player p, Req q)
		{
			Row row = T["protectBuy"].FirstOrDefault(r => r.Int("protectID") == q.I("id"));
			if (row == null) return Msg(NotAllowed);
			double now = Now;
			p.ProtectEnd = Math.Max(now, p.ProtectEnd) + row.Int("protectTime");
			p.ProtectCD[row.Int("protectID")] = now + row.Int("protectLtime");
			p.Add(0, 0, 0, -row.Int("protectNum"));
			return Msg(200);
		}

		object ReadMail(Player p, Req q)
		{
			Mail m = p.Mails.FirstOrDefault(x => x.Id.ToString() == q.S("id"));
			if (m == null) return Message(NotAllowed);
			m.Read = true;
			if (m.Type < 1) return D("message", D("msgid", 200), "bonus", D());
			p.Mails.Remove(m);
			p.Add(m.Gold, m.Iron, m.Power, m.Diamond);
			foreach (var i in m.Items) p.AddItem(i.Key, i.Value);
			return D("message", D("msgid", 200), "bonus", D("DiamondEtc", m.Diamond, "GoldEtc", m.Gold, "IronEtc", m.Iron, "PowerEtc", m.Power,
				"items", Arr(m.Items.Select(i => (object)D("ItemID", i.Key, "Num", i.Value)))));
		}

		// ------------------------------------------------------------------ build

		object Build(Player p, Req q)
		{
			Row row = T.Building(q.I("typeID"));
			if (row == null) return Msg(NotAllowed);
			Building b = AddBuilding(p, row.Int("BuildingID"), q.I("x"), q.I("y"));
			string item = row.Str("ItemID");
			if (p.ItemCount(item) > 0) p.AddItem(item, -1);
			if (row.Int("CDtime") > 0) b.BuildEnd = Now + row.Int("CDtime");
			return D("buildID", b.OwnID);
		}

		object Move(Player p, Req q)
		{
			if (!p.Buildings.TryGetValue(q.I("id"), out Building b)) return Msg(NotAllowed);
			b.X = q.I("x");
			b.Y = q.I("y");
			(int w, int h) = Tables.Size(T.Building(b.TypeID));
			for (int dy = 0; dy < h; dy++)
				for (int dx = 0; dx < w; dx++)
					if (!p.Open.ContainsKey((b.X + dx, b.Y + dy))) p.Open[(b.X + dx, b.Y + dy)] = 0;
			return Msg(200);
		}

		object Upgrade(Player p, Req q)
		{
			if (!p.Buildings.TryGetValue(q.I("id"), out Building b)) return Msg(NotAllowed);
			Row row = T.Building(b.TypeID);
			if (row == null) return Msg(NotAllowed);
			p.Add(-row.Int("GoldRequire"), -row.Int("OreRequire"), -row.Int("SpringRequire"), -row.Int("GemRequire"));
			b.UpgradeEnd = Now + Math.Max(1, row.Int("CDtime"));
			return Msg(200);
		}

		/// <summary>The game's countdown decides when an upgrade ends: finish always completes it.</summary>
		object Finish(Player p, Req q, int diamond)
		{
			if (!p.Buildings.TryGetValue(q.I("id"), out Building b)) return Msg(NotAllowed);
			p.Add(0, 0, 0, -diamond);
			if (b.BuildEnd > 0) b.BuildEnd = 0;
			else if (b.UpgradeEnd > 0) CompleteUpgrade(p, b);
			return Msg(200);
		}

		void CompleteUpgrade(Player p, Building b)
		{
			b.UpgradeEnd = 0;
			Row next = T.Building(T.Building(b.TypeID)?.Int("BuildingRequire", -1) ?? -1);
			if (next == null) return;
			b.TypeID = next.Int("BuildingID");
			if (next.Int("BuildingType") != 4) return;
			// Buildings whose level follows the heart's move up with it.
			HashSet<string> follow = new HashSet<string>((T["config"].FirstOrDefault(c => c.Str("key") == "BuildingLevelnot")?.Str("value") ?? "").Split(','));
			int level = next.Int("BuildingLevel");
			foreach (Building o in p.Buildings.Values)
			{
				Row r = T.Building(o.TypeID);
				if (r == null || o == b || !follow.Contains(r.Int("BuildingType").ToString())) continue;
				Row up = T["building"].FirstOrDefault(x => x.Int("BuildingType") == r.Int("BuildingType") && x.Int("BuildingLevel") == level);
				if (up != null) o.TypeID = up.Int("BuildingID");
			}
		}

		object CancelBuild(Player p, Req q)
		{
			if (!p.Buildings.TryGetValue(q.I("id"), out Building b)) return Msg(NotAllowed);
			Row row = T.Building(b.TypeID);
			if (row != null) p.Add(row.Int("GoldRequire") >> 1, row.Int("OreRequire") >> 1, row.Int("SpringRequire") >> 1, row.Int("GemRequire") >> 1);
			if (b.UpgradeEnd > 0) b.UpgradeEnd = 0;
			else if (b.BuildEnd > 0) p.Buildings.Remove(b.OwnID);   // a building still under construction goes
			return Msg(200);
		}

		object OpenBox(Player p, Req q)
		{
			if (!p.Buildings.TryGetValue(q.I("id"), out Building b)) return Msg(NotAllowed);
			Row row = T.Building(b.TypeID);
			int type = row?.Int("BuildingType") ?? 0;
			if (type == 11)
			{
				// A full egg hatches: the monster comes out below the hatchery and the egg starts again.
				Role(row.Int("MonsterID", -1), out int roleID);
				Monster m = NewMonster(p, roleID);
				Row first = T.FirstOfType(11);
				if (first != null) b.TypeID = first.Int("BuildingID");
				Building hatchery = p.Buildings.Values.FirstOrDefault(x => T.Building(x.TypeID)?.Int("BuildingType") == 10);
				(int w, int h) = Tables.Size(hatchery == null ? null : T.Building(hatchery.TypeID));
				int ix = hatchery?.X ?? 10, iy = (hatchery?.Y ?? 1) + h;
				p.Open[(ix, iy)] = p.Open.TryGetValue((ix, iy), out int l) ? l : 0;
				return D("monsters", new List<object> { MonsterDict(m, "InletX", ix, "InletY", iy) });
			}
			if (type != 5) return Msg(NotAllowed);
			p.Buildings.Remove(b.OwnID);
			int level = Math.Max(1, row.Int("BuildingLevel", 1));
			int gold = 200 * level, diamond = 5 * level;
			p.Add(gold, 0, 0, diamond);
			return D("GoldEtc", gold, "DiamondEtc", diamond);   // no "id": the game would name the building a dig found
		}

		/// <summary>The role a new monster gets: the given one when the role table has it, else the next monster role.</summary>
		bool Role(int wanted, out int roleID)
		{
			if (T.Role(wanted) != null) { roleID = wanted; return true; }
			List<Row> roles = MonsterRoles();
			roleID = roles.Count > 0 ? roles[roleTurn++ % roles.Count].Int("RoleID") : wanted;
			return roles.Count > 0;
		}

		// ------------------------------------------------------------------ produce

		object Produce(Player p, Req q)
		{
			Row recipe = T.Recipe(q.S("productid"));
			if (recipe == null) return Failure(NotAllowed);
			p.Add(-recipe.Int("GoldReq"), -recipe.Int("IronReq"), -recipe.Int("MagicReq"), -recipe.Int("DiamondReq"));
			string item = recipe.Str("ItemReq");
			if (p.ItemCount(item) > 0) p.AddItem(item, -Math.Min(p.ItemCount(item), recipe.Int("ItemReqCount")));
			p.Productions[q.I("buildid")] = new Production { ProductID = recipe.Str("ProductID"), End = Now + recipe.Int("Cdtime") };
			return Success();
		}

		object ProduceFast(Player p, Req q)
		{
			if (!p.Productions.TryGetValue(q.I("buildid"), out Production x)) return Failure(NotAllowed);
			p.Add(0, 0, 0, -GemsFor(Left(x.End, Now)));   // the client sends no price: the one it charges itself
			x.End = Now;
			return Success();
		}

		/// <summary>Gems for skipping the given seconds, reckoned as the client does (LocalValue.DiamonCost, from the config rows cdtime and diamondper).</summary>
		int GemsFor(int time)
		{
			float[] t = Floats("cdtime"), n = Floats("diamondper");
			if (t.Length < 5 || n.Length < t.Length) return 0;
			if (time <= t[0]) return (int)(n[0] / t[0]);
			if (time > t[4]) return (int)(time / t[4]);
			for (int i = 1; i < t.Length; i++)
				if (time < t[i]) return (int)((time - t[i - 1]) / n[i] + t[i - 1] / n[i - 1]);
			return 0;
		}

		float[] Floats(string key) => (T["config"].FirstOrDefault(c => c.Str("key") == key)?.Str("value") ?? "")
			.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

		object ProduceFinish(Player p, Req q)
		{
			int buildid = q.I("buildid");
			if (!p.Productions.TryGetValue(buildid, out Production x)) return Failure(NotAllowed);
			p.Productions.Remove(buildid);
			Row recipe = T.Recipe(x.ProductID);
			if (recipe == null) return Success();
			int gold = recipe.Int("GoldGain"), iron = recipe.Int("IronGain"), power = recipe.Int("MagicGain");
			p.Add(gold, iron, power, 0);
			Dictionary<string, object> bonus = D("GoldEtc", gold, "IronEtc", iron, "PowerEtc", power, "DiamondEtc", 0);
			string item = recipe.Str("ItemGain");
			if (T.HasItem(item) && recipe.Int("ItemGainCount") > 0)
			{
				p.AddItem(item, recipe.Int("ItemGainCount"));
				bonus["item"] = D("ItemID", item, "Num", recipe.Int("ItemGainCount"));
			}
			int exp = recipe.Int("ExpGain");
			List<object> trained = new List<object>();
			if (exp > 0)
				foreach (Monster m in p.Monsters.Values.Where(m => m.BuildID == buildid))
				{
					AddExp(m, exp);
					trained.Add(D("OwnID", m.OwnID.ToString(), "RoleLevel", m.Level, "RoleExpCurr", m.Exp));
				}
			if (trained.Count > 0) bonus["monsters"] = trained;
			if (T.Role(recipe.Int("BonusID")) != null)   // a recipe with a bonus brings a monster of that role
				bonus["newMonster"] = new List<object> { MonsterDict(NewMonster(p, recipe.Int("BonusID"))) };
			Dictionary<string, object> answer = Success();
			answer["bonus"] = bonus;
			return answer;
		}

		void AddExp(Monster m, int exp)
		{
			Row role = T.Role(m.RoleID);
			int max = role?.Int("RoleLevelMax") ?? 0;
			m.Exp += exp;
			while (max <= 0 || m.Level < max)
			{
				Row g = T["rolegrowing"].FirstOrDefault(r => r.Int("ExpType") == role?.Int("RoleExpType") && r.Int("RoleLevel") == m.Level);
				int need = g?.Int("RoleExp") ?? 0;
				if (need <= 0 || m.Exp < need) break;
				m.Exp -= need;
				m.Level++;
			}
		}

		object MoveMonster(Player p, Req q)
		{
			int buildid = q.I("buildid");
			string[] ids = (q.S("monster") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
			string[] places = (q.S("place") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
			foreach (Monster m in p.Monsters.Values.Where(m => m.BuildID == buildid)) m.BuildID = 0;
			for (int i = 0; i < ids.Length; i++)
				if (int.TryParse(ids[i], out int id) && p.Monsters.TryGetValue(id, out Monster m))
				{
					m.BuildID = buildid;
					m.Place = i < places.Length && int.TryParse(places[i], out int place) ? place : 0;
				}
			return D();
		}

		// ------------------------------------------------------------------ monster

		object Summon(Player p, Req q)
		{
			Row s = T["summon"].FirstOrDefault(r => r.Str("SummonID") == q.S("id"));
			if (s == null) return D();
			p.Add(0, 0, -s.Int("MagicReq"), -s.Int("GemReq"));
			for (int i = 1; i <= 3; i++)
			{
				string item = s.Str("ItemReq" + i);
				if (p.ItemCount(item) > 0) p.AddItem(item, -Math.Min(p.ItemCount(item), s.Int("ItemCount" + i)));
			}
			Role(-1, out int roleID);
			if (T.Role(roleID) == null) return D();
			return D("monsters", new List<object> { MonsterDict(NewMonster(p, roleID)) });
		}

		/// <summary>Feeding, reckoned as the client previews it (MonsterUpgradePanelManager.GainLevelUp/levelCalculate, GainHungerUp).</summary>
		object Feed(Player p, Req q)
		{
			if (!p.Monsters.TryGetValue(q.I("id"), out Monster m)) return Failure(NotAllowed);
			Row role = T.Role(m.RoleID);
			float exp = 0;
			int foods = 0;
			foreach (string f in (q.S("food") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
				if (int.TryParse(f, out int id) && id != m.OwnID && p.Monsters.Remove(id, out Monster food))
				{
					Row fr = T.Role(food.RoleID);
					exp += (Growing(fr, food.Level)?.Int("RoleExpAll") ?? 0) * 0.8f + (fr?.Int("RoleExp") ?? 0);
					foods++;
				}
			Row cost = Growing(role, m.Level);
			if (cost != null) p.Add(-cost.Int("RoleGold"), -cost.Int("RoleIron"), -cost.Int("RoleMagic"), -cost.Int("RoleGem"));
			int max = Math.Min(role?.Int("RoleLevelMax") ?? 0, T["dungeon_core"].FirstOrDefault(r => r.Int("DungeonLevel") == HeartLevel(p))?.Int("Levellimit") ?? 0);
			float have = m.Exp + exp, need = (Growing(role, m.Level)?.Int("RoleExp") ?? 0) * (role?.Float("RoleExpRate") ?? 0);
			while (have >= need && m.Level < max)
			{
				have -= need;
				m.Level++;
				need = (Growing(role, m.Level)?.Int("RoleExp") ?? 0) * role.Float("RoleExpRate");
			}
			m.Exp = have >= need ? 0 : (int)have;
			m.Food = Math.Min(m.Food + T.Config("MonsterFood", 0) * foods, role?.Float("RoleMaxFood") ?? 0);
			m.FoodTime = (int)Now;
			Dictionary<string, object> answer = Success();
			answer["monster"] = D("RoleLevel", m.Level, "RoleExpCurr", m.Exp, "RoleFood", m.Food, "FoodTime", m.FoodTime,
				"RoleSpecialSkillLevel", m.SpecialSkillLevel);
			return answer;
		}

		Row Growing(Row role, int level) => T["rolegrowing"].FirstOrDefault(r => r.Int("ExpType") == role?.Int("RoleExpType") && r.Int("RoleLevel") == level);

		object Evolve(Player p, Req q)
		{
			if (!p.Monsters.TryGetValue(q.I("id"), out Monster m)) return Failure(NotAllowed);
			if (int.TryParse(q.S("food"), out int food) && food != m.OwnID) p.Monsters.Remove(food);
			Row next = T.Role(T.Role(m.RoleID)?.Int("RoleEvolutionID", -1) ?? -1);
			if (next != null) m.RoleID = next.Int("RoleID");
			return Success();
		}

		object DeductFood(Player p, Req q)
		{
			if (!p.Monsters.TryGetValue(q.I("id"), out Monster m) || p.ItemCount("1005") <= 0) return D("megContext", "Fail", "msgid", NotAllowed.ToString());
			p.AddItem("1005", -1);
			m.Food = 0;
			return D("megContext", "Success");
		}

		// ------------------------------------------------------------------ hero

		object Friends(Player p) => players.Values.Where(o => o != p && o.Heroes.Count > 0).Take(5).Select(o =>
		{
			Hero h = o.Heroes.Values.OrderByDescending(x => x.Level).First();
			return (object)D("UserID", o.Id.ToString(), "loginName", o.Name, "Ownid", h.OwnID.ToString(), "RoleID", h.RoleID,
				"HeroLevel", h.Level, "Quality", T.Role(h.RoleID)?.Int("RoleRank") ?? 1, "SkillLevel", h.SkillLevel);
		}).ToList();

		object NewHeroAnswer(Player p)
		{
			List<Row> roles = HeroRoles();
			if (roles.Count == 0) return Msg(NotAllowed);
			Row role = roles[roleTurn++ % roles.Count];
			Hero h = new Hero { OwnID = ++nextOwn, RoleID = role.Int("RoleID"), Place = p.Heroes.Count + 1, Sp = role.Int("RoleSpMax") };
			p.Heroes[h.OwnID] = h;
			return D("OwnID", h.OwnID.ToString(), "HeroID", h.RoleID);
		}

		object HeroLevelUp(Player p, Req q)
		{
			if (!p.Heroes.TryGetValue(q.I("heroid"), out Hero h)) return Msg(NotAllowed);
			// the price is the first resource the level's rolegrowing row names, times the role's RoleExpRate
			Row role = T.Role(h.RoleID);
			Row g = T["rolegrowing"].FirstOrDefault(r => r.Int("ExpType") == role?.Int("RoleExpType") && r.Int("RoleLevel") == h.Level);
			if (g != null)
			{
				float rate = role.Float("RoleExpRate");
				int[] cost = new int[4];
				string[] names = { "RoleGold", "RoleIron", "RoleMagic", "RoleGem" };
				int first = Array.FindIndex(names, n => g.Int(n) > 0);
				if (first >= 0) cost[first] = (int)(g.Int(names[first]) * rate);
				p.Add(-cost[0], -cost[1], -cost[2], -cost[3]);
			}
			h.Level++;
			return Msg(200);
		}

		object HeroEvolve(Player p, Req q)
		{
			if (!p.Heroes.TryGetValue(q.I("heroid"), out Hero h)) return Msg(NotAllowed);
			if (q.I("heroid1") != h.OwnID) p.Heroes.Remove(q.I("heroid1"));
			Row next = T.Role(T.Role(h.RoleID)?.Int("RoleEvolutionID", -1) ?? -1);
			if (next != null) h.RoleID = next.Int("RoleID");
			return Msg(200);
		}

		object Exchange(Player p, Req q)
		{
			try
			{
				using JsonDocument doc = JsonDocument.Parse(q.S("heros") ?? "{}");
				if (doc.RootElement.TryGetProperty("hero", out JsonElement list) && list.ValueKind == JsonValueKind.Array)
					foreach (JsonElement e in list.EnumerateArray())
					{
						Row r = new Row(e);
						if (p.Heroes.TryGetValue(r.Int("ID", -1), out Hero h))
						{
							h.Team = r.Int("Team");
							h.Place = r.Int("Position");
						}
					}
			}
			catch (JsonException)
			{
				return Msg(NotAllowed);
			}
			return Msg(200);
		}

		/// <summary>Each search finds the next other player in turn.</summary>
		object GetMap(Player p)
		{
			List<Player> others = players.Values.Where(o => o != p).OrderBy(o => o.Id).ToList();
			if (others.Count == 0) return Msg(NoOpponent);
			Player d = others.FirstOrDefault(o => o.Id > p.LastOpponent) ?? others[0];
			p.LastOpponent = d.Id;
			Settle(d);
			return MapOf(d, p, null);
		}

		/// <summary>A player's base as the battle reads it; heroes (the attackers) only when given.</summary>
		public Dictionary<string, object> MapOf(Player defender, Player attacker, List<object> heroes)
		{
			int rate = RobRate(HeartLevel(defender), HeartLevel(attacker));
			double now = Now;
			Building heart = HeartOf(defender);
			return D(
				"userValue", D("name", defender.Name, "mapArray", MapArray(defender),
					"value", D("Competitive", defender.Competitive, "DungeonLevel", HeartLevel(attacker))),
				"build", Arr(defender.Buildings.Values.Where(b => b.OnMap).Select(b =>
				{
					Dictionary<string, object> d = D("typeID", b.TypeID, "ownID", b.OwnID);
					int res = T.Building(b.TypeID)?.Int("ResType") ?? 0;
					if (MineGain(b) > 0) d[res == 1 ? "gold" : res == 2 ? "iron" : "power"] = Stock(b, now) * rate / 100;
					if (b == heart)
					{
						d["gold"] = defender.Gold * rate / 100;
						d["iron"] = defender.Iron * rate / 100;
						d["power"] = defender.Power * rate / 100;
					}
					return (object)d;
				})),
				"monster", Arr(defender.Monsters.Values.Select(m => (object)D("RoleID", m.RoleID, "OwnID", m.OwnID.ToString(), "RoleLevel", m.Level))),
				"hero", heroes != null ? Arr(heroes) : null);
		}

		/// <summary>The share (percent) a defender of heart level <paramref name="defLevel"/> loses to an attacker of <paramref name="atkLevel"/> (table res).</summary>
		int RobRate(int defLevel, int atkLevel)
		{
			Row r = T["res"].FirstOrDefault(x => x.Int("Lv") == defLevel);
			return r == null ? 0 : r.Int("aLv" + Math.Clamp(atkLevel, 1, 10));
		}

		// ------------------------------------------------------------------ fight

		object Settlement(Player p, Req q)
		{
			int gold = 0, iron = 0, power = 0;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(q.S("data")) ? "{}" : q.S("data"));
				if (doc.RootElement.TryGetProperty("resourceRob", out JsonElement list) && list.ValueKind == JsonValueKind.Array)
					foreach (JsonElement e in list.EnumerateArray())
					{
						Row r = new Row(e);
						gold += r.Int("goldRob");
						iron += r.Int("mineRob");
						power += r.Int("springRob");
					}
			}
			catch (JsonException)
			{
			}
			bool win = q.B("isSuccess");
			switch (q.I("type"))
			{
				case 1:     // this player attacked the base hero/getMap found
					p.Add(gold, iron, power, 0);
					p.Fights++;
					if (win) p.Wins++;
					p.Competitive = Math.Max(0, p.Competitive + q.I("point"));
					if (players.TryGetValue(p.LastOpponent, out Player d)) d.Add(-gold, -iron, -power, 0);
					break;
				case 2:     // this player was raided online: the raider's team brings it home
					p.Add(-gold, -iron, -power, 0);
					if (players.TryGetValue(p.AttackedBy, out Player a))
					{
						a.LootGold += gold;
						a.LootIron += iron;
						a.LootPower += power;
					}
					break;
				case 3:     // monsters from a dig
					p.Add(-gold, -iron, -power, 0);
					break;
			}
			return Msg(200);
		}

		/// <summary>A trap used up in battle: the player's own (defending) or the one of the base it attacks.</summary>
		object DelTrap(Player p, int id)
		{
			foreach (Player owner in new[] { p, players.TryGetValue(p.LastOpponent, out Player d) ? d : null })
				if (owner != null && owner.Buildings.TryGetValue(id, out Building b) && T.Building(b.TypeID)?.Int("BuildingType") == 3)
				{
					owner.Buildings.Remove(id);
					return Msg(200);
				}
			return Msg(NotAllowed);
		}

		object GiveUp(Player p)
		{
			Player a = players.TryGetValue(p.AttackedBy, out Player x) ? x : null;
			int rate = RobRate(HeartLevel(p), a != null ? HeartLevel(a) : HeartLevel(p));
			int gold = p.Gold * rate / 100, iron = p.Iron * rate / 100, power = p.Power * rate / 100;
			p.Add(-gold, -iron, -power, 0);
			if (a != null)
			{
				a.LootGold += gold;
				a.LootIron += iron;
				a.LootPower += power;
			}
			return Msg(200);
		}

		object TeamReturn(Player p, Req q)
		{
			p.TeamsOut.Remove(q.I("team"));
			int gold = p.LootGold, iron = p.LootIron, power = p.LootPower;
			p.LootGold = p.LootIron = p.LootPower = 0;
			p.Add(gold, iron, power, 0);
			return D("bonus", D("GoldEtc", gold, "IronEtc", iron, "PowerEtc", power));
		}

		/// <summary>
		/// A raid (socket 192) by <paramref name="attackerId"/>: its team leaves for config ReturnHour, for WarMoney and each
		/// own hero's healthcon vitality (what BattleBeforeController and HeroListShow take), and the raid reaches
		/// the first other player online without a shield. Returns the defender's id (0 = nobody) and the packet text for it.
		/// </summary>
		public (int defender, string json) Raid(int attackerId, string heroesJson)
		{
			lock (gate)
			{
				if (!players.TryGetValue(attackerId, out Player a)) return (0, null);
				double now = Now;
				List<object> heroes = new List<object>();
				try
				{
					using JsonDocument doc = JsonDocument.Parse(heroesJson);
					if (doc.RootElement.TryGetProperty("Heros", out JsonElement list) && list.ValueKind == JsonValueKind.Array)
						foreach (JsonElement e in list.EnumerateArray())
						{
							Row r = new Row(e);
							int id = r.Int("ID", -1);
							Hero h = a.Heroes.TryGetValue(id, out Hero own) ? own
								: players.Values.SelectMany(o => o.Heroes.Values).FirstOrDefault(x => x.OwnID == id);
							if (h == null) continue;
							if (a.Heroes.ContainsKey(id))
							{
								if (h.Team > 0) a.TeamsOut[h.Team] = now + T.Config("ReturnHour", 3600);
								UseVitality(h, now);
							}
							heroes.Add(D("OwnID", h.OwnID.ToString(), "RoleID", h.RoleID, "HeroPlace", r.Int("Pos", h.Place),
								"HeroLevel", h.Level, "IsLocked", h.Locked));
						}
				}
				catch (JsonException)
				{
					return (0, null);
				}
				if (heroes.Count == 0) return (0, null);
				a.Add(-(int)T.Config("WarMoney", 0), 0, 0, 0);   // the team has left, whether or not it finds a defender
				Player d = players.Values.Where(o => o != a && o.ProtectEnd <= now && (IsOnline == null || IsOnline(o.Id)))
					.OrderBy(o => o.Id).FirstOrDefault();
				if (d == null) return (0, null);
				Settle(d);
				d.AttackedBy = a.Id;
				Dictionary<string, object> map = MapOf(d, a, heroes);
				((Dictionary<string, object>)map["userValue"])["name"] = a.Name;
				return (d.Id, JsonSerializer.Serialize(map));
			}
		}

		// ------------------------------------------------------------------ item, rank, pay

		object UseItem(Player p, Req q)
		{
			string id = null;
			try
			{
				using JsonDocument doc = JsonDocument.Parse(q.S("data") ?? "{}");
				id = new Row(doc.RootElement).Str("itemID");
			}
			catch (JsonException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			if (p.ItemCount(id) <= 0) return Msg(NotAllowed);
			p.AddItem(id, -1);
			if (id == "5001" || id == "5002" || id == "5003")
			{
				Row item = T["item"].FirstOrDefault(r => r.Str("ItemID") == id);
				Row buff = T["buff"].FirstOrDefault(r => r.Int("BuffID") == (item?.Int("ItemBuffID") ?? -1));
				foreach (Building b in p.Buildings.Values.Where(b => (T.Building(b.TypeID)?.Int("BuildingType") ?? 0) > 1
					&& T.Building(b.TypeID).Int("ResType") == item?.Int("ResType")))
				{
					b.BuffID = buff?.Str("BuffID");
					b.BuffEnd = Now + (buff?.Float("BuffTime") ?? 0);
				}
			}
			return D();
		}

		object Ranking(Player p)
		{
			List<Player> all = players.Values.OrderByDescending(o => o.Competitive).ThenBy(o => o.Id).ToList();
			Func<Player, object> entry = o => D("rank", all.IndexOf(o) + 1, "id", o.Id.ToString(), "name", o.Name,
				"winning", o.Fights == 0 ? 0 : o.Wins * 100 / o.Fights, "competitive", o.Competitive);
			List<object> list = new List<object> { entry(p) };
			list.AddRange(all.Take(50).Select(entry));
			return D("player", D("commonValue", D("first", "500", "secend", "300", "third", "100"), "rankValue", list));
		}

		object GiftBonus(Player p, Req q)
		{
			int amount = q.I("id");
			Row gift = T["gift"].FirstOrDefault(g => g.Int("MoneyAmount") == amount);
			if (gift == null || p.Money < amount || !p.GiftsTaken.Add(amount)) return Message(NotAllowed);
			Dictionary<string, object> bonus = D("DiamondEtc", 0, "GoldEtc", 0, "IronEtc", 0, "PowerEtc", 0);
			List<object> items = new List<object>();
			for (int i = 1; i <= 5; i++)
			{
				int n = gift.Int("Number" + i);
				string key = gift.Int("SendType" + i) switch { 1 => "DiamondEtc", 2 => "GoldEtc", 3 => "IronEtc", 4 => "PowerEtc", _ => null };
				if (key != null) bonus[key] = (int)bonus[key] + n;
				else if (T.HasItem(gift.Str("GiftID" + i)) && n > 0)
				{
					items.Add(D("ItemID", gift.Str("GiftID" + i), "Num", n));
					p.AddItem(gift.Str("GiftID" + i), n);
				}
			}
			p.Add((int)bonus["GoldEtc"], (int)bonus["IronEtc"], (int)bonus["PowerEtc"], (int)bonus["DiamondEtc"]);
			if (items.Count > 0) bonus["items"] = items;
			return D("message", D("msgid", 200), "bonus", bonus);
		}
	}
}
