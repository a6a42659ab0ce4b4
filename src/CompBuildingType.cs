/// <summary>
/// Counts up from Remains at 0 to ContractCabin at 21. The explicit Barrier = 22, MagicFactory = 23
/// and HeavyFactory = 24 continue that sequence with no gap.
/// </summary>
public enum CompBuildingType : byte
{
	Remains,
    UnderDevelopmentOre,
    DevelopedOre,
    Trap,
    Heart,
    Treasure,
    MonsterComp,
    EternityStone,
	CostStone,
	Study,
	Hatch,
	DragonEgg,
    Storage,
    EquipmentStorage,
    TrainingArea,
    MonsterPub,
    BlacMarket,
    Arena,
    Lab,
    Adventures,
    Factory,
    ContractCabin,
    Barrier = 22,
    MagicFactory = 23,
    HeavyFactory = 24,
}
