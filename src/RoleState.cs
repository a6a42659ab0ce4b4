/// <summary>
/// Int-backed values from Idle at 0, the default value, to Patrol at 4.
/// </summary>
public enum RoleState : int
{
	Idle,
	Move,
	Attack,
	Dead,
    Patrol
}
