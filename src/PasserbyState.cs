/// <summary>
/// Byte-backed state where Idle is 0 and the default value, and Running is 1.
/// </summary>
public enum PasserbyState : byte
{
	Idle,
	Running
}
