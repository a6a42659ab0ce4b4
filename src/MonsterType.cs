/// <summary>
/// Farmer is 0 and the default value, Miner is 1 and Hero is 2.
/// </summary>
public enum MonsterType : byte
{
	Farmer,
	Miner,
	Hero
}
