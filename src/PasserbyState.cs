/// <summary>
/// Byte-backed state where Idle is 0 and the default value, and Running is 1. Wander names Idle.
/// </summary>
public enum PasserbyState : byte
{
	Idle,
	Running,
	// A passerby at rest wanders off to a random position.
	Wander = Idle
}
