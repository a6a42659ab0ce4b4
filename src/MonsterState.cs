/// <summary>
/// Byte-backed values 0 to 8, from GoToTarget at 0 to Die at 8.
/// </summary>
public enum MonsterState : byte
{
	GoToTarget,
	Working,
	GoBack,
	Fighting,
	Wait,
	Dizzy,
	Patrol,
    Moving,
    Die
}
