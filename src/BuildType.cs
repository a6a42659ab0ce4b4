/*
 * The building types the map, menu and info code compares with BuildingInfo.BuildingType, an int
 * from the building table, so these are int constants. The numbers are CompBuildingType's, the
 * table's numbering: 1 undeveloped ore, 2 mine, 3 trap, 4 heart, 5 chest, 6 monster, 7 a tile a
 * monster team holds, 8 a rock opened with gems, 10 hatch, 12 storage, 13 item store, 14
 * training, 15 monster pub, 18 lab. Several names stand for one type: the heart is also the
 * defence tower, the hatch the monster warehouse, the storage the upgradable building the menu
 * calls EnemeyDefence, the rock opened with gems the Reserve whose menu offers the bomb. The dig-map kinds from 100
 * have no CompBuildingType and no table row.
 */
public static class BuildType
{
	public const int Wild = (int)CompBuildingType.UnderDevelopmentOre;
	public const int Mine = (int)CompBuildingType.DevelopedOre;
	public const int Produce = (int)CompBuildingType.DevelopedOre;
	public const int Trap = (int)CompBuildingType.Trap;
	public const int Heart = (int)CompBuildingType.Heart;
	public const int Defence = (int)CompBuildingType.Heart;
	public const int Container = (int)CompBuildingType.Treasure;
	public const int Monster = (int)CompBuildingType.MonsterComp;
	public const int Hatching = (int)CompBuildingType.Hatch;
	public const int Monster_Warehouse = (int)CompBuildingType.Hatch;
	public const int Storage = (int)CompBuildingType.Storage;
	public const int EnemeyDefence = (int)CompBuildingType.Storage;
	public const int Training = (int)CompBuildingType.TrainingArea;
	public const int MosterPool = (int)CompBuildingType.MonsterPub;
	public const int Plunder = (int)CompBuildingType.EquipmentStorage;
	public const int ResearchLabBuilding = (int)CompBuildingType.Lab;
	public const int Team = (int)CompBuildingType.EternityStone;
	public const int Gem = (int)CompBuildingType.CostStone;
	public const int Reserve = (int)CompBuildingType.CostStone;

	public const int ChildMap = 100;
	public const int Soil = 101;
	public const int Soil_Guide = 102;
	public const int Furnace = 103;
	public const int Altar = 105;
}
