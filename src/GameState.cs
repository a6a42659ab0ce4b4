/// <summary>
/// Byte-backed values 0 to 5, with Normal at 0 as the default value. None, Map, Home and LOBBY
/// name that same 0.
/// </summary>
public enum GameState : byte
{
	Normal,
	AttackOffline,
	BeAttacked,
	BeAttackedByMonster,
	Event,
	AttackFriend,
	// The home map is the state nothing sets: the default value a new LocalValue starts with.
	None = Normal,
	Map = Normal,
	Home = Normal,
	LOBBY = Normal
}
