/// <summary>
/// Byte-backed values 0 to 4, with Normal at 0 as the default value.
/// </summary>
public enum GameState : byte
{
	Normal,
	AttackOffline,
	BeAttacked,
	BeAttackedByMonster,
	Event
}
