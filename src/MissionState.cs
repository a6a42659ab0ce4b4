/// <summary>
/// Numbering starts at 1, so New is 1 and Complete is 3. The default value 0 names no member.
/// </summary>
public enum MissionState : byte
{
	New = 1,
	Running,
	Complete
}
