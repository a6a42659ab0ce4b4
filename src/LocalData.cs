/*
 * Loads the game's static data tables from JSON text assets under Resources/Json into one
 * component that survives scene loads, and exposes it through the static mIns. Awake registers the
 * instance and runs Load. Load fills the seventeen table lists through MMtool.LoadJson_List if
 * groundCondition is still empty, then parses the config, item, summon and hero skill upgrade
 * tables into dictionaries, lists and the Config object. ClearText and LoadText touch only those
 * seventeen lists, so the dictionaries and config values filled by Load stay as they are. The
 * private Load* parsers read the same files field by field, each following one shared pattern.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using System.Globalization;

public class LocalData : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it stays null until a LocalData has woken. A later instance's Awake
	/// overwrites it with that instance.
	/// </summary>
	public static LocalData 	mIns;

	/// <summary>
	/// Raw, unparsed value of the ProductBuilding config row. It keeps its previous value if the
	/// config has no such row.
	/// </summary>
	public  string 				production;
    /// <summary>
    /// Raw, unparsed value of the BuildingLevelnot config row, set by LoadConfigTransform.
    /// </summary>
    public string BuildingLevelnot;
    /// <summary>
    /// This list and the other table lists down to robRate, leaving out the three dictionaries, are
    /// the seventeen that UpdateText fills, ClearText empties and LoadText reloads, each from its
    /// own Json resource.
    /// </summary>
    public List<GroundCondition> 		groundCondition 	= new List<GroundCondition>();
	public List<BuildingInfo> 			buildingInfoList 	= new List<BuildingInfo>();
	public List<NetMessage> 			netMessage 			= new List<NetMessage>();
	public List<DungeonCore> 			dungeonCore 		= new List<DungeonCore>();
	public List<Role> 					role 				= new List<Role>();
	public List<DialogMessage>			dialogMessage 		= new List<DialogMessage>();
	public List<Skill>					skill 				= new List<Skill>();
	public List<BuffInfo>				buff 				= new List<BuffInfo> ();
	public List<RoleGrowing>			RoleGrowingList 	= new List<RoleGrowing>();
    public List<OperateRecipe> OperateRecipeList = new List<OperateRecipe> ();
    /// <summary>
    /// Keyed by the ItemID string. ItemName and Description are stored after passing through
    /// MLocalization, not as the raw keys from the file.
    /// </summary>
    public Dictionary<string, PropItem>	dictPropItem		= new Dictionary<string, PropItem>();
	/// <summary>
	/// Keyed by SummonID. Each value is coerced directly from one row of Json/summon.
	/// </summary>
	public Dictionary<string, SummonReq>  summonReqDic  	= new Dictionary<string, SummonReq>();
	/// <summary>
	/// The outer key is the row's heroism column. The inner keys are "1" to "5", one per quality
	/// column, filled in the order whiteism, greemism, blueism, purpleism, orangeism.
	/// </summary>
	public Dictionary<string, Dictionary<string, int>>  dictHeroSkillUpgrade  	= new Dictionary<string, Dictionary<string, int>>();
	public List<DigEvent>				digEvent		 	= new List<DigEvent>();
	public List<MonsterTeam>			monsterTeam 		= new List<MonsterTeam>();
	public List<Mission>				mission 			= new List<Mission>();
	public List<Gift> 					listGift 			= new List<Gift>();
	public List<Payment> 				listPayment 		= new List<Payment>();
	public List<ProtectShiled>			listShiled 			= new List<ProtectShiled>();
    public List<RobRate> robRate = new List<RobRate> ();
    /// <summary>
    /// Catch-all for config rows whose key matches no named branch in LoadConfigTransform. Each
    /// value is parsed as a float under its own key.
    /// </summary>
    public Dictionary<string, float> configTransform = new Dictionary<string, float> ();
    /// <summary>
    /// Integers from the comma-separated BuildingDig config value, in file order.
    /// </summary>
    public List<int> buildingDig = new List<int> ();
	/// <summary>
	/// Gathers the named config values (fight buildings, rob rates, hero out rates, health and war
	/// settings) that LoadConfigTransform writes into.
	/// </summary>
	public Config config = new Config();
    /// <summary>
    /// Floats from the comma-separated diamondper config value; "1,2.5" becomes [1, 2.5].
    /// </summary>
    public List<float> diamondperTransform = new List<float>();
    /// <summary>
    /// Floats from the comma-separated cdtime config value, parsed the same way as
    /// diamondperTransform.
    /// </summary>
    public List<float> diamondperTimeTransform = new List<float>();
    /// <summary>
    /// Integers from the comma-separated FarmerDiamond config value.
    /// </summary>
    public List<int> farmCost = new List<int> ();
	/// <summary>
	/// mIns is assigned before Load, so it is already set even if a loader below throws partway
	/// through.
	/// </summary>
	void Awake()
	{
		mIns = this;
		Load ();	
	}
    
	public void Load()
	{		
		// Keeps this GameObject, and so every table below, alive when a new scene is loaded.
		DontDestroyOnLoad (gameObject);

        // Only groundCondition is tested. If it already has entries, UpdateText is skipped
        // entirely, even when other table lists are empty.
        if(groundCondition.Count == 0)
        {
            UpdateText();
        }
		// These four loaders append with List.Add and Dictionary.Add. Running Load twice on one
		// instance appends the config lists again and re-adds existing keys, and Dictionary.Add
		// throws ArgumentException on a duplicate key.
		LoadConfigTransform ();
		LoadDictItem();
		LoadSummonReq();
		LoadDictHeroSkillUpgrade ();
	}

	/// <summary>
	/// Each list is checked and loaded on its own, so only empty lists are refilled. For example,
	/// after robRate.Clear() a call here reloads Json/res and leaves the other sixteen lists
	/// untouched.
	/// </summary>
	public void UpdateText()
	{
		if(groundCondition.Count == 0)
		{
			MMtool.LoadJson_List<GroundCondition>("Json/soil",groundCondition);
		}
		if(buildingInfoList.Count == 0)
		{
			MMtool.LoadJson_List<BuildingInfo>("Json/building",buildingInfoList);
		}
		if(netMessage.Count == 0)
		{
			MMtool.LoadJson_List<NetMessage>("Json/message",netMessage);
		}
		if(dungeonCore.Count == 0)
		{
			MMtool.LoadJson_List<DungeonCore>("Json/dungeon_core",dungeonCore);
		}
		if(role.Count == 0)
		{
			MMtool.LoadJson_List<Role>("Json/role",role);
		}
		if(dialogMessage.Count == 0)
		{
			MMtool.LoadJson_List<DialogMessage>("Json/info",dialogMessage);
		}
		if(skill.Count == 0)
		{
			MMtool.LoadJson_List<Skill>("Json/skill",skill);
		}
		if(RoleGrowingList.Count == 0)
		{
			MMtool.LoadJson_List<RoleGrowing>("Json/rolegrowing",RoleGrowingList);
		}
		if(buff.Count == 0)
		{
			MMtool.LoadJson_List<BuffInfo>("Json/buff",buff);
		}
		if(digEvent.Count == 0)
		{
			MMtool.LoadJson_List<DigEvent>("Json/event",digEvent);
		}
        if(OperateRecipeList.Count == 0)
        {
            MMtool.LoadJson_List<OperateRecipe> ("Json/list",OperateRecipeList);
        }
		if(monsterTeam.Count == 0)
		{
			MMtool.LoadJson_List<MonsterTeam>("Json/team",monsterTeam);
		}
		if(mission.Count == 0)
		{
			MMtool.LoadJson_List<Mission>("Json/tutorial",mission);
		}
		if(listGift.Count == 0)
		{
			MMtool.LoadJson_List<Gift>("Json/gift",listGift);
		}
		if(listPayment.Count == 0)
		{
			MMtool.LoadJson_List<Payment>("Json/money",listPayment);
		}
		if(listShiled.Count == 0)
		{
			MMtool.LoadJson_List<ProtectShiled>("Json/protectBuy",listShiled);
		}
		if(robRate.Count == 0 )
		{
			MMtool.LoadJson_List<RobRate>("Json/res",robRate);
		}
	}

	/// <summary>
	/// Builds GroundCondition entries by hand from Json/soil. The top level must be a JSON object
	/// whose "item" entry holds the row objects. If the asset is missing, or has no "item" key,
	/// nothing is added.
	/// </summary>
	void LoadGroundCondition()
	{
		TextAsset asset = Resources.Load("Json/soil") as TextAsset;
		if(asset)
		{
			// If the text does not deserialize to an object, the as-cast gives null and the
			// ContainsKey call below throws NullReferenceException.
			Dictionary<string, System.Object>  nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object> ;
			if(nHash.ContainsKey("item"))
			{
				Dictionary<string,System.Object>[] array = nHash["item"] as Dictionary<string,System.Object>[];
				for(int i = 0; i < array.Length; i++)
				{
					GroundCondition temp = new GroundCondition();
					// Every column must be present and hold an integer. A missing key throws
					// KeyNotFoundException and non-numeric text throws FormatException; this stops
					// the loop, but rows added before that point stay in the list.
					temp.id = int.Parse(array[i]["id"].ToString());
					temp.GridType = int.Parse(array[i]["GridType"].ToString());
					temp.Cdtime = int.Parse(array[i]["Cdtime"].ToString());
					temp.GoldRequire = int.Parse(array[i]["GoldRequire"].ToString());
					temp.OreRequire = int.Parse(array[i]["OreRequire"].ToString());
					temp.SulfurRequire = int.Parse(array[i]["SulfurRequire"].ToString());
					temp.SpringRequire = int.Parse(array[i]["SpringRequire"].ToString());
					temp.GemRequire = int.Parse(array[i]["GemRequire"].ToString());
					groundCondition.Add(temp);
				}
			}
		}
	}

	/// <summary>
	/// Same parsing pattern as LoadGroundCondition, for Json/building. String columns are copied
	/// through ToString, and every other column must parse as an int.
	/// </summary>
	void LoadBuildingInfo()
	{
		TextAsset asset = Resources.Load("Json/building") as TextAsset;
		if(asset)
		{
			Dictionary<string, System.Object>  nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object> ;
			if(nHash.ContainsKey("item"))
			{
				Dictionary<string,System.Object>[] array = nHash["item"] as Dictionary<string,System.Object>[];
				for(int i = 0; i < array.Length; i++)
				{
					BuildingInfo temp = new BuildingInfo();
					temp.BuildingID = int.Parse(array[i]["BuildingID"].ToString());
					temp.BuildingName = array[i]["BuildingName"].ToString();
					temp.BuildingLevel = int.Parse(array[i]["BuildingLevel"].ToString());
					temp.DungeonLevel = int.Parse(array[i]["DungeonLevel"].ToString());
					temp.BuildingPopulation = int.Parse(array[i]["BuildingPopulation"].ToString());
					temp.BuildingCount = int.Parse(array[i]["BuildingCount"].ToString());
					temp.BuildingRequire = int.Parse(array[i]["BuildingRequire"].ToString());
					temp.BuildingLevelMax = int.Parse(array[i]["BuildingLevelMax"].ToString());
					temp.CDtime = int.Parse(array[i]["CDtime"].ToString());
					temp.GemRequire = int.Parse(array[i]["GemRequire"].ToString());
					temp.GoldRequire = int.Parse(array[i]["GoldRequire"].ToString());
					temp.OreRequire = int.Parse(array[i]["OreRequire"].ToString());
					temp.SulfurRequire = int.Parse(array[i]["SulfurRequire"].ToString());
					temp.SpringRequire = int.Parse(array[i]["SpringRequire"].ToString());
					temp.BuildingType = int.Parse(array[i]["BuildingType"].ToString());
					temp.TrapType = int.Parse(array[i]["TrapType"].ToString());
					temp.BuildingMove = int.Parse(array[i]["BuildingMove"].ToString());
					temp.Layer = int.Parse(array[i]["Layer"].ToString());
					temp.MonsterMutex = int.Parse(array[i]["MonsterMutex"].ToString());
					// Place is copied as raw text; this method does not split or interpret it.
					temp.Place = array[i]["Place"].ToString();
					temp.FightBlock = int.Parse(array[i]["FightBlock"].ToString());
					temp.Block = int.Parse(array[i]["Block"].ToString());
					temp.AttackBlock = int.Parse(array[i]["AttackBlock"].ToString());
					temp.MonsterID = int.Parse(array[i]["MonsterID"].ToString());
					temp.FightType = int.Parse(array[i]["FightType"].ToString());
					temp.FightRange = int.Parse(array[i]["FightRange"].ToString());
					temp.EventRange = int.Parse(array[i]["EventRange"].ToString());
					temp.EventRate = int.Parse(array[i]["EventRate"].ToString());
					temp.EventScriptID = int.Parse(array[i]["EventScriptID"].ToString());
					temp.SkillID = int.Parse(array[i]["SkillID"].ToString());
					temp.Lighting = int.Parse(array[i]["Lighting"].ToString());
					temp.ResType = int.Parse(array[i]["ResType"].ToString());
					temp.ResOutput = int.Parse(array[i]["ResOutput"].ToString());
					temp.ResStorage = int.Parse(array[i]["ResStorage"].ToString());							
					temp.Description = array[i]["Description"].ToString();
					temp.Icon = array[i]["Icon"].ToString();
					temp.Sound = array[i]["Sound"].ToString();
					buildingInfoList.Add(temp);
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern for Json/message: an integer ID and Type plus the Info text for each row.
	/// </summary>
	void LoadMessage()
	{
		TextAsset asset = Resources.Load("Json/message") as TextAsset;
		if(asset)
		{
			Dictionary<string, System.Object>  nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object> ;
			if(nHash.ContainsKey("item"))
			{
				Dictionary<string,System.Object>[] array = nHash["item"] as Dictionary<string,System.Object>[];
				for(int i = 0; i < array.Length; i++)
				{
					NetMessage temp = new NetMessage();
					temp.ID = int.Parse(array[i]["ID"].ToString());
					temp.Type = int.Parse(array[i]["Type"].ToString());
					temp.Info = array[i]["Info"].ToString();
					netMessage.Add(temp);
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern for Json/dungeon_core. Each row holds the limits and counts for one
	/// DungeonLevel, all read as integers.
	/// </summary>
	void LoadDungeonCore()
	{
		TextAsset asset = Resources.Load("Json/dungeon_core") as TextAsset;
		if(asset)
		{
			Dictionary<string, System.Object>  nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object> ;
			if(nHash.ContainsKey("item"))
			{
				Dictionary<string,System.Object>[] array = nHash["item"] as Dictionary<string,System.Object>[];
				for(int i = 0; i < array.Length; i++)
				{
					DungeonCore temp = new DungeonCore();
					temp.DungeonLevel = int.Parse(array[i]["DungeonLevel"].ToString());
					temp.Goldlimit = int.Parse(array[i]["Goldlimit"].ToString());
					temp.Ironlimit = int.Parse(array[i]["Ironlimit"].ToString());
					temp.Powerlimit = int.Parse(array[i]["Powerlimit"].ToString());
					temp.Populationlimit = int.Parse(array[i]["Populationlimit"].ToString());
					temp.Levellimit = int.Parse(array[i]["Levellimit"].ToString());
					temp.Trapcount = int.Parse(array[i]["Trapcount"].ToString());
					temp.Girdcount = int.Parse(array[i]["Girdcount"].ToString());
					temp.Deepcount = int.Parse(array[i]["Deepcount"].ToString());
					temp.MonsterStorage = int.Parse(array[i]["MonsterStorage"].ToString());	
					dungeonCore.Add(temp);
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern for Json/role, but the growth, rate and range columns are parsed as floats
	/// rather than ints.
	/// </summary>
	void LoadRole()
	{
		TextAsset asset = Resources.Load("Json/role") as TextAsset;
		if(asset)
		{
			Dictionary<string, System.Object>  nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object> ;
			if(nHash.ContainsKey("item"))
			{
				Dictionary<string,System.Object>[] array = nHash["item"] as Dictionary<string,System.Object>[];
				for(int i = 0; i < array.Length; i++)
				{
					Role temp = new Role();
					temp.RoleID = int.Parse(array[i]["RoleID"].ToString());
					temp.RoleName = array[i]["RoleName"].ToString();
					temp.RoleType = int.Parse(array[i]["RoleType"].ToString());
					temp.RoleSex = int.Parse(array[i]["RoleSex"].ToString());
					temp.RolePopulation = int.Parse(array[i]["RolePopulation"].ToString());
					temp.RolePlace = array[i]["RolePlace"].ToString();
					// float.Parse with no culture argument reads the text under the thread's
					// current culture, unlike the InvariantCulture parses in LoadConfigTransform.
					temp.RoleGrow = float.Parse(array[i]["RoleGrow"].ToString());
					temp.RoleExpRate = float.Parse(array[i]["RoleExpRate"].ToString());
					temp.RoleLevel = int.Parse(array[i]["RoleLevel"].ToString());
					temp.RoleLevelMax = int.Parse(array[i]["RoleLevelMax"].ToString());
					temp.RoleHpGrow = float.Parse(array[i]["RoleHpGrow"].ToString());
					temp.RoleAttackGrow = float.Parse(array[i]["RoleAttackGrow"].ToString());
					temp.RoleHp = int.Parse(array[i]["RoleHp"].ToString());
					temp.RoleAttack = int.Parse(array[i]["RoleAttack"].ToString());
					temp.RoleDefense = int.Parse(array[i]["RoleDefense"].ToString());
					temp.RoleRecover = int.Parse(array[i]["RoleRecover"].ToString());
					temp.RoleSpeed = int.Parse(array[i]["RoleSpeed"].ToString());
					temp.RolePatrol = int.Parse(array[i]["RolePatrol"].ToString());
					temp.RoleRangetype = int.Parse(array[i]["RoleRangetype"].ToString());
					temp.RoleRange = float.Parse(array[i]["RoleRange"].ToString());
					temp.RoleAttackRate = float.Parse(array[i]["RoleAttackRate"].ToString());
					temp.RoleSpecialDamage = int.Parse(array[i]["RoleSpecialDamage"].ToString());
					temp.RoleDamageRate = int.Parse(array[i]["RoleDamageRate"].ToString());
					temp.RoleCritRate = int.Parse(array[i]["RoleCritRate"].ToString());
					temp.RoleDamageReduce = int.Parse(array[i]["RoleDamageReduce"].ToString());
					temp.RoleDefenseIgnore = int.Parse(array[i]["RoleDefenseIgnore"].ToString());
					temp.RoleVampire = int.Parse(array[i]["RoleVampire"].ToString());
					temp.RoleAgainst = int.Parse(array[i]["RoleAgainst"].ToString());
					temp.RoleAttackSkill = int.Parse(array[i]["RoleAttackSkill"].ToString());
					temp.RoleSpecialSkill = int.Parse(array[i]["RoleSpecialSkill"].ToString());
					temp.RolePassiveSkill1 = int.Parse(array[i]["RolePassiveSkill1"].ToString());
					temp.RolePassiveSkill2 = int.Parse(array[i]["RolePassiveSkill2"].ToString());
					temp.RolePassiveSkill3 = int.Parse(array[i]["RolePassiveSkill3"].ToString());
					temp.RoleEvolutionID = int.Parse(array[i]["RoleEvolutionID"].ToString());
					temp.EvolutionRes = int.Parse(array[i]["EvolutionResGold"].ToString());
					temp.Description = array[i]["Description"].ToString();
					temp.SkillDescription = array[i]["SkillDescription"].ToString();
					temp.RoleIconRes = array[i]["RoleIconRes"].ToString();
					temp.RoleRes = array[i]["RoleRes"].ToString();							
					temp.RoleExpType = int.Parse(array[i]["RoleExpType"].ToString());							
					temp.EvolutionResGold = int.Parse(array[i]["EvolutionResGold"].ToString());							
					temp.EvolutionResIron = int.Parse(array[i]["EvolutionResIron"].ToString());							
					temp.EvolutionResMagic = int.Parse(array[i]["EvolutionResMagic"].ToString());							
					temp.RoleDungeoncore = int.Parse(array[i]["RoleDungeoncore"].ToString());							
					temp.ResType = int.Parse(array[i]["ResType"].ToString());							
					temp.ResNum = int.Parse(array[i]["ResNum"].ToString());							
					temp.RoleRank = int.Parse(array[i]["RoleRank"].ToString());							
					role.Add(temp);
				}
			}
		}

	}
	
	/// <summary>
	/// Same pattern for Json/info: an id, an outputtype, and the title and contents text of each
	/// dialog entry.
	/// </summary>
	void LoadDialogMessage()
	{
		TextAsset asset = Resources.Load("Json/info") as TextAsset;
		if (asset) {
			Dictionary<string, System.Object> nHash = new JsonReader (asset.text).Deserialize () as Dictionary<string, System.Object>;
			if (nHash.ContainsKey ("item")) {
				Dictionary<string, System.Object>[] array = nHash ["item"] as Dictionary<string, System.Object>[];
				for (int i = 0; i < array.Length; i++) {
					DialogMessage temp = new DialogMessage ();
					temp.id = int.Parse (array [i] ["id"].ToString ());
					temp.outputtype = int.Parse (array [i] ["outputtype"].ToString ());
					temp.title = array [i] ["title"].ToString ();
					temp.contents = array [i] ["contents"].ToString ();
					dialogMessage.Add (temp);
				}
			}
		}
	}
	
	/// <summary>
	/// Same pattern for Json/skill. The effect, sound, animation and data columns are kept as
	/// strings; the rest are parsed as ints, except the cast rate and range size, which are floats.
	/// </summary>
	void LoadSkill()
	{
		TextAsset asset = Resources.Load("Json/skill") as TextAsset;
		if (asset) {
			Dictionary<string, System.Object> nHash = new JsonReader (asset.text).Deserialize () as Dictionary<string, System.Object>;
			if (nHash.ContainsKey ("item")) {
				Dictionary<string, System.Object>[] array = nHash ["item"] as Dictionary<string, System.Object>[];
				for (int i = 0; i < array.Length; i++) {
					Skill temp = new Skill ();
					temp.SkillID = int.Parse (array [i] ["SkillID"].ToString ());
					temp.SkillName = array [i] ["SkillName"].ToString ();
					temp.SkillLevel = int.Parse (array [i] ["SkillLevel"].ToString ());
					temp.LaboratoryRequire = int.Parse (array [i] ["LaboratoryRequire"].ToString ());
					temp.SkillType = int.Parse (array [i] ["SkillType"].ToString ());
					temp.SkillUpgradeCD = int.Parse (array [i] ["SkillUpgradeCD"].ToString ());
					temp.SkillUpgradeGold = int.Parse (array [i] ["SkillUpgradeGold"].ToString ());
					temp.SkillTrigger = int.Parse (array [i] ["SkillTrigger"].ToString ());
					temp.SkillTriggerParm = int.Parse (array [i] ["SkillTriggerParm"].ToString ());
					temp.SkillCastRate = float.Parse (array [i] ["SkillCastRate"].ToString ());
					temp.SkillRangeType = int.Parse (array [i] ["SkillRangeType"].ToString ());
					temp.SkillRangeSize = float.Parse (array [i] ["SkillRangeSize"].ToString ());
					temp.SkillDamageTpye = int.Parse (array [i] ["SkillDamageTpye"].ToString ());
					temp.SkillAttack = int.Parse (array [i] ["SkillAttack"].ToString ());
					temp.SkillRate = int.Parse (array [i] ["SkillRate"].ToString ());
					// SkillBuffID1 is stored as text, while the buff level and time columns around
					// it are parsed as ints.
					temp.SkillBuffID1 = array [i] ["SkillBuffID1"].ToString ();
					temp.SkillBuffLevel1 = int.Parse (array [i] ["SkillBuffLevel1"].ToString ());
					temp.SkillBuffTime1 = int.Parse (array [i] ["SkillBuffTime1"].ToString ());
					temp.SkillBuffLevel2 = int.Parse (array [i] ["SkillBuffLevel2"].ToString ());
					temp.SkillBuffTime2 = int.Parse (array [i] ["SkillBuffTime2"].ToString ());
					temp.SkillDescription = array [i] ["SkillDescription"].ToString ();
					temp.CastEffect1 = array [i] ["CastEffect1"].ToString ();
					temp.CastEffect2 = array [i] ["CastEffect2"].ToString ();
					temp.CastEffect3 = array [i] ["CastEffect3"].ToString ();
					temp.CastSound = array [i] ["CastSound"].ToString ();
					temp.ThrowingEffect = array [i] ["ThrowingEffect"].ToString ();
					temp.HitEffect1 = array [i] ["HitEffect1"].ToString ();
					temp.HitEffect2 = array [i] ["HitEffect2"].ToString ();
					temp.HitEffect3 = array [i] ["HitEffect3"].ToString ();
					temp.HitSound = array [i] ["HitSound"].ToString ();
					temp.BuffSite = array [i] ["BuffSite"].ToString ();
					temp.BuffEffect = array [i] ["BuffEffect"].ToString ();
					temp.CastAnimation = array [i] ["CastAnimation"].ToString ();
					temp.SkillTarget = int.Parse (array [i] ["SkillTarget"].ToString ());
					temp.SkillDead = int.Parse (array [i] ["SkillDead"].ToString ());
					temp.SkillRangeAngle = int.Parse (array [i] ["SkillRangeAngle"].ToString ());
					temp.SkillData = array [i] ["SkillData"].ToString ();
					skill.Add (temp);
				}
			}
		} 
	}

	/// <summary>
	/// Same pattern for Json/rolegrowing. Each row gives the experience and resource costs for one
	/// RoleLevel and ExpType pair.
	/// </summary>
	void LoadRoleGrow()
	{
		TextAsset asset = Resources.Load("Json/rolegrowing") as TextAsset;
		if (asset) {
			Dictionary<string, System.Object> nHash = new JsonReader (asset.text).Deserialize () as Dictionary<string, System.Object>;
			if (nHash.ContainsKey ("item")) {
				Dictionary<string, System.Object>[] array = nHash ["item"] as Dictionary<string, System.Object>[];
				for (int i = 0; i < array.Length; i++) {
					RoleGrowing temp = new RoleGrowing ();
					temp.RoleLevel = int.Parse (array [i] ["RoleLevel"].ToString ());
					temp.ExpType = int.Parse (array [i] ["ExpType"].ToString ());
					temp.RoleExp = int.Parse (array [i] ["RoleExp"].ToString ());
					temp.RoleGold = int.Parse (array [i] ["RoleGold"].ToString ());
					temp.RoleIron = int.Parse (array [i] ["RoleIron"].ToString ());
					temp.RoleMagic = int.Parse (array [i] ["RoleMagic"].ToString ());
					temp.RoleGem = int.Parse (array [i] ["RoleGem"].ToString ());
					RoleGrowingList.Add (temp);
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the other parsers, this one serializes the "item" node back to JSON text and lets
	/// JsonFx deserialize it straight into BuffInfo[]. Fields are then matched by name instead of
	/// being assigned one by one.
	/// </summary>
	void LoadBuff()
	{
		TextAsset asset = Resources.Load("Json/buff") as TextAsset;
		if (asset) {
			Dictionary<string, System.Object> nHash = new JsonReader (asset.text).Deserialize () as Dictionary<string, System.Object>;
			if (nHash.ContainsKey ("item")) {
				string json = JsonWriter.Serialize (nHash ["item"]);
				// The whole array is built before anything is added. A conversion failure
				// therefore leaves buff unchanged instead of half-filled.
				BuffInfo[] dataArray = JsonReader.Deserialize<BuffInfo[]> (json);
				for(int i = 0; i < dataArray.Length; i++)
				{
					buff.Add(dataArray[i]);
				}
			}
		}
	}
	
	/// <summary>
	/// Reads Json/config as key/value rows and sends each row to a field chosen by its key.
	/// Comma-separated values are split with no trimming, so a trailing comma leaves an empty piece
	/// and the int or float parse of it throws FormatException.
	/// </summary>
	void LoadConfigTransform()
	{
		TextAsset asset = Resources.Load("Json/config") as TextAsset;
		if (asset) {
			Dictionary<string, System.Object> nHash = new JsonReader (asset.text).Deserialize () as Dictionary<string, System.Object>;
			if (nHash.ContainsKey ("item")) {
				Dictionary<string, System.Object>[] array = nHash ["item"] as Dictionary<string, System.Object>[];
				for (int i = 0; i < array.Length; i++) {
					// The key is turned back into a string for every comparison in this chain; the
					// first match wins, and unmatched keys fall through to the final else.
					if (array [i] ["key"].ToString () == "diamondper") {
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j = 0; j < nArray.Length; j++)
						{
							// InvariantCulture makes "0.5" read as one half whatever the device's
							// regional format is.
							diamondperTransform.Add(float.Parse(nArray[j], CultureInfo.InvariantCulture));
						}
					} else if (array [i] ["key"].ToString () == "cdtime") {
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j = 0; j < nArray.Length; j++)
						{
							diamondperTimeTransform.Add(float.Parse(nArray[j], CultureInfo.InvariantCulture));
						}
					} else if (array [i] ["key"].ToString () == "BuildingDig") {
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j = 0; j < nArray.Length; j++)
						{
							buildingDig.Add(int.Parse(nArray[j]));
						}
					} else if(array [i] ["key"].ToString () == "BuildingFight"){
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j=0;j<nArray.Length;j++)
						{
							config.BuildingFight.Add(int.Parse(nArray[j]));
						}
					} else if(array [i] ["key"].ToString () == "RecRatio"){
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j=0;j<nArray.Length;j++)
						{

							// Only the first three values are used, in the order gold, mine,
							// spring. Extra values are ignored, and with fewer values the
							// remaining rates keep what they had before.
							if(j == 0)
							{
								config.GoleRobRate = int.Parse(nArray[j]);
							}else if(j == 1){
								config.MineRobRate = int.Parse(nArray[j]);
							}else if(j == 2){
								config.SpringRobRate = int.Parse(nArray[j]);
							}
						}
					} else if(array [i] ["key"].ToString () == "outrate"){
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j=0;j<nArray.Length;j++)
						{
							// Index 0 maps to 1 and every later index j maps to j+2, so "10,20,30"
							// gives outrate1=10, outrate3=20 and outrate4=30, and no "outrate2"
							// key is ever produced.
							int nIndex = j == 0 ? j +1 : j+2;
							config.dictHeroOutRate.Add("outrate" +nIndex,int.Parse(nArray[j]));
						}							
					}else if(array [i] ["key"].ToString () == "healthcon"){
						// Single integer settings. Healthtime is stored raw here and scaled after
						// the loop.
						config.Healthcon = int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "healthtime"){
						config.Healthtime= int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "healthrep"){
						config.Healthrep= int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "ProductBuilding") {
                        production = array [i] ["value"].ToString ();
					}else if(array [i] ["key"].ToString () == "WarMoney"){
						config.WarMoney = int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "WarTime"){
						config.WarTime = int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "HeroNum"){
						config.HeroNum = int.Parse(array [i] ["value"].ToString ());
					}else if(array [i] ["key"].ToString () == "BuildingLevelnot"){
                        BuildingLevelnot = array [i] ["value"].ToString ();
					}else if(array [i] ["key"].ToString () == "FarmerDiamond"){
						string[] nArray = array [i] ["value"].ToString ().Split (new char[]{ ',' });
						for(int j = 0; j < nArray.Length; j++)
						{
							farmCost.Add(int.Parse(nArray[j]));
						}
					} else {
						// Any key not matched above must carry a value that parses as a float
						// under the current culture. A repeated key makes Dictionary.Add throw.
						configTransform.Add(array [i] ["key"].ToString(),float.Parse (array [i] ["value"].ToString ()));
					}
				}
				// This runs after every row has been read, so the result does not depend on
				// whether healthtime or healthrep comes first in the file. For example, healthtime
				// 60 with healthrep 3 gives 180.
				config.Healthtime *= config.Healthrep;
				Debug.Log ("config.Healthtime:"+config.Healthtime);
			}
		}
		// Frees the text asset's memory once all rows have been copied into fields.
		Resources.UnloadAsset (asset);
	}

	/// <summary>
	/// Fills dictPropItem from Json/item, one PropItem per row. It returns early with nothing added
	/// if the asset or its "item" key is missing.
	/// </summary>
	void LoadDictItem()
	{
		TextAsset asset = Resources.Load("Json/item") as TextAsset;
		if(asset == null)
			return;
		
		Dictionary<string, System.Object> nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object>;
		if(!nHash.ContainsKey("item"))
			return;
		
		Dictionary<string,System.Object>[] nArray = nHash["item"] as Dictionary<string, System.Object>[];
		for(int i=0;i<nArray.Length;i++)
		{
			PropItem temp = new PropItem();
			temp.ItemID = nArray[i]["ItemID"].ToString();
			temp.ItemBonusID = int.Parse(nArray[i]["ItemBonusID"].ToString());
			temp.ItemBuildingID = nArray[i]["ItemBuildingID"].ToString();
			temp.Sound = int.Parse(nArray[i]["Sound"].ToString());
			temp.ItemSale = int.Parse(nArray[i]["ItemSale"].ToString());
			temp.ItemCount	= int.Parse(nArray[i]["ItemCount"].ToString());
			temp.ItemType = int.Parse(nArray[i]["ItemType"].ToString());
			temp.ItemRank = int.Parse(nArray[i]["ItemRank"].ToString());
			// MLocalization.instance is dereferenced here, so it must already exist whenever Load
			// reaches this method.
			temp.ItemName = MLocalization.instance.Get(nArray[i]["ItemName"].ToString());			
			temp.ResType = int.Parse(nArray[i]["ResType"].ToString());
			temp.ItemBuffID = int.Parse(nArray[i]["ItemBuffID"].ToString());
			temp.Description = MLocalization.instance.Get(nArray[i]["Description"].ToString());
			temp.Icon = nArray[i]["Icon"].ToString();
			// ItemUse becomes true only when the text is exactly "1"; any other value, including
			// "true", gives false.
			temp.ItemUse = nArray[i]["ItemUse"].ToString() == "1" ? true : false;
			// A repeated ItemID makes Dictionary.Add throw and stops loading; items added before
			// it are kept.
			dictPropItem.Add(temp.ItemID, temp);
		}
		Resources.UnloadAsset (asset);
	}
	
	/// <summary>
	/// Fills summonReqDic from Json/summon. JsonFx coerces each row object into a SummonReq by
	/// matching field names.
	/// </summary>
	void LoadSummonReq()
	{
		TextAsset asset = Resources.Load("Json/summon") as TextAsset;
		if(asset == null)
			return;
		
		Dictionary<string, System.Object> nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object>;
		if(!nHash.ContainsKey("item"))
			return;
		
		Dictionary<string,System.Object>[] nArray = nHash["item"] as Dictionary<string, System.Object>[];
		for(int i=0;i<nArray.Length;i++)
		{
			SummonReq nSummonReq = JsonReader.CoerceType<SummonReq>(nArray[i]);
			// SummonID values must be unique across rows, because Dictionary.Add throws on a
			// duplicate key.
			summonReqDic.Add(nSummonReq.SummonID,nSummonReq);
		}
		Resources.UnloadAsset (asset);
	}
	
	/// <summary>
	/// Fills dictHeroSkillUpgrade from Json/heroskilllvup, building one inner dictionary per row
	/// and storing it under that row's heroism value.
	/// </summary>
	void LoadDictHeroSkillUpgrade()
	{
		TextAsset asset = Resources.Load("Json/heroskilllvup") as TextAsset;
		if(asset == null)
			return;
		
		Dictionary<string, System.Object> nHash = new JsonReader(asset.text).Deserialize() as Dictionary<string, System.Object>;
		if(!nHash.ContainsKey("item"))
			return;
		
		Dictionary<string,System.Object>[] nArray = nHash["item"] as Dictionary<string, System.Object>[];
		for(int i=0;i<nArray.Length;i++)
		{
			Dictionary<string, int> nSkillList = new Dictionary<string, int>();
			// j runs from 1 to 5 and becomes the inner key. A row with whiteism 10 and orangeism
			// 50 yields "1"→10 through to "5"→50.
			for(int j=1;j<6;j++)
			{
				if(j == 1)
				{
					nSkillList.Add(j.ToString(),int.Parse(nArray[i]["whiteism"].ToString()));
				}else if(j == 2){
					nSkillList.Add(j.ToString(),int.Parse(nArray[i]["greemism"].ToString()));
				}else if(j == 3){
					nSkillList.Add(j.ToString(),int.Parse(nArray[i]["blueism"].ToString()));
				}else if(j == 4){
					nSkillList.Add(j.ToString(),int.Parse(nArray[i]["purpleism"].ToString()));
				}else if(j == 5){
					nSkillList.Add(j.ToString(),int.Parse(nArray[i]["orangeism"].ToString()));
				}
			}
			// The heroism value must be unique per row, or Dictionary.Add throws.
			dictHeroSkillUpgrade.Add(nArray[i]["heroism"].ToString(),nSkillList);
		}
		Resources.UnloadAsset (asset);
	}

	/// <summary>
	/// Empties the seventeen table lists so that a following UpdateText reloads every one of them.
	/// The dictionaries, config lists and config values are left as they are.
	/// </summary>
	public void ClearText()
	{
		groundCondition.Clear();
		buildingInfoList.Clear();
		netMessage.Clear();
		dungeonCore.Clear();
		role.Clear();
		dialogMessage.Clear();
		skill.Clear();
		RoleGrowingList.Clear();
		buff.Clear();
		digEvent.Clear();
		OperateRecipeList.Clear();
		monsterTeam.Clear();
		mission.Clear();
		listGift.Clear(); 
		listPayment.Clear();
		listShiled.Clear();
		robRate.Clear();
	}
	
	/// <summary>
	/// Clears and then unconditionally reloads the same seventeen lists from their resources, which
	/// has the same effect as ClearText followed by UpdateText.
	/// </summary>
	public void LoadText()
	{
		groundCondition.Clear();
		buildingInfoList.Clear();
		netMessage.Clear();
		dungeonCore.Clear();
		role.Clear();
		dialogMessage.Clear();
		skill.Clear();
		RoleGrowingList.Clear();
		buff.Clear();
		digEvent.Clear();
		OperateRecipeList.Clear();
		monsterTeam.Clear();
		mission.Clear();
		listGift.Clear(); 
		listPayment.Clear();
		listShiled.Clear();
		robRate.Clear();
		MMtool.LoadJson_List<GroundCondition>("Json/soil",groundCondition);
		MMtool.LoadJson_List<BuildingInfo>("Json/building",buildingInfoList);
		MMtool.LoadJson_List<NetMessage>("Json/message",netMessage);
		MMtool.LoadJson_List<DungeonCore>("Json/dungeon_core",dungeonCore);
		MMtool.LoadJson_List<Role>("Json/role",role);
		MMtool.LoadJson_List<DialogMessage>("Json/info",dialogMessage);
		MMtool.LoadJson_List<Skill>("Json/skill",skill);
		MMtool.LoadJson_List<RoleGrowing>("Json/rolegrowing",RoleGrowingList);
		MMtool.LoadJson_List<BuffInfo>("Json/buff",buff);
		MMtool.LoadJson_List<DigEvent>("Json/event",digEvent);
        MMtool.LoadJson_List<OperateRecipe> ("Json/list",OperateRecipeList);
		MMtool.LoadJson_List<MonsterTeam>("Json/team",monsterTeam);
		MMtool.LoadJson_List<Mission>("Json/tutorial",mission);
		MMtool.LoadJson_List<Gift>("Json/gift",listGift);
		MMtool.LoadJson_List<Payment>("Json/money",listPayment);
		MMtool.LoadJson_List<ProtectShiled>("Json/protectBuy",listShiled);
		MMtool.LoadJson_List<RobRate>("Json/res",robRate);
	}
}
