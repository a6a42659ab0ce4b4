// Stand-in for the game's server: one player's state, kept in memory and changed by the requests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class Building
	{
		public int OwnID;
		public int TypeID;
		public int X, Y;               // top-left tile
		public bool OnMap = true;      // false: the hatchery's egg, which has no tiles
		public double UpgradeEnd;      // server seconds; 0 = not upgrading
		public double BuildEnd;        // server seconds; 0 = built
		public double HarvestFrom;     // mines: production counted since this time
		public string BuffID;          // ore helper buff
		public double BuffEnd;
	}

	public class Monster
	{
		public int OwnID;
		public int RoleID;
		public int Level = 1;
		public int Exp;
		public float Food;
		public int FoodTime;
		public int SpecialSkillLevel = 1;
		public int Passive1 = 1, Passive1Level = 1;
		public int Hp, Attack, Defense, Produce, Research, Creation;
		public int BuildID;            // home building, 0 = none
		public int Place;
	}

	public class Hero
	{
		public int OwnID;
		public int RoleID;
		public int Place;
		public int Level = 1;
		public int Team;
		public int Locked;
		public int SkillLevel = 1;
		public int Sp;
		public double SpNext;          // when the next vitality point comes back while below RoleSpMax (0: none pending)
	}

	public class Mail
	{
		public int Id;
		public string Title, Sender, Content, Time;
		public int Type;               // 0 = text, 1 = with attachments
		public bool Read;
		public int Diamond, Gold, Iron, Power;
		public Dictionary<string, int> Items = new Dictionary<string, int>();
	}

	public class Production
	{
		public string ProductID;
		public double End;
	}

	public class Player
	{
		public int Id;
		public string Name, Password, Token;
		public string ServiceID = "1";
		public int Gold, Iron, Power, Diamond;
		public int TotalFarmers = 2;           // LocalValue.BuyFarmerCost prices the third farmer first (farmCost[maxFarmer-2])
		public int Competitive, Money, Wins, Fights, Digs;
		public double HeroTimeEnd, ProtectEnd;
		public string LastLoginDay;

		/// <summary>Open tiles: (x, y) -> decoration id.</summary>
		public Dictionary<(int x, int y), int> Open = new Dictionary<(int, int), int>();
		/// <summary>What a finished dig finds under a tile: (x, y) -> building type (a chest, a hatchery).</summary>
		public Dictionary<(int x, int y), int> Buried = new Dictionary<(int, int), int>();
		/// <summary>Digs a dig event lengthened (timeAdd): they open at their next finish.</summary>
		public HashSet<(int x, int y)> Lengthened = new HashSet<(int, int)>();
		/// <summary>Return times of farmers a dig event sent away (farmerDisappear).</summary>
		public List<double> FarmerAway = new List<double>();
		/// <summary>Tiles being dug: (x, y) -> end time.</summary>
		public Dictionary<(int x, int y), double> Digging = new Dictionary<(int, int), double>();
		public SortedDictionary<int, Building> Buildings = new SortedDictionary<int, Building>();
		public SortedDictionary<int, Monster> Monsters = new SortedDictionary<int, Monster>();
		public SortedDictionary<int, Hero> Heroes = new SortedDictionary<int, Hero>();
		public SortedDictionary<string, int> Items = new SortedDictionary<string, int>(StringComparer.Ordinal);
		public List<Mail> Mails = new List<Mail>();
		public Dictionary<int, Production> Productions = new Dictionary<int, Production>();
		public Dictionary<int, double> TeamsOut = new Dictionary<int, double>();   // team -> return time
		public HashSet<int> GiftsTaken = new HashSet<int>();
		/// <summary>Rewards ({GoldEtc, IronEtc, PowerEtc, DiamondEtc}) paid at the next user/login, in the resources it reports, and
		/// listed by the file/GetInitTab after it ("bonus"); BonusPaid of them are paid.</summary>
		public List<Dictionary<string, object>> Bonus = new List<Dictionary<string, object>>();
		public int BonusPaid;
		public Dictionary<int, double> ProtectCD = new Dictionary<int, double>();
		/// <summary>Tutorial missions the player has reached: id -> status (1 new, 2 running, 3 complete).</summary>
		public Dictionary<int, int> Tutorial = new Dictionary<int, int>();
		public int LootGold, LootIron, LootPower;     // robbed by this player's raids, paid on fight/teamReturn
		public int LastOpponent;                      // last player hero/getMap answered with
		public int AttackedBy;                        // last player whose raid reached this one

		public int Busy(double now)
		{
			int busy = 0;
			foreach (double end in Digging.Values.Concat(FarmerAway)) if (end > now) busy++;
			foreach (Building b in Buildings.Values) if (b.UpgradeEnd > now || b.BuildEnd > now) busy++;
			return busy;
		}

		public int ItemCount(string id) => id != null && Items.TryGetValue(id, out int n) ? n : 0;

		public void AddItem(string id, int n)
		{
			int have = ItemCount(id) + n;
			if (have > 0) Items[id] = have; else Items.Remove(id);
		}

		public void Add(int gold, int iron, int power, int diamond)
		{
			Gold = Math.Max(0, Gold + gold);
			Iron = Math.Max(0, Iron + iron);
			Power = Math.Max(0, Power + power);
			Diamond = Math.Max(0, Diamond + diamond);
		}
	}
}
