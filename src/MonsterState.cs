/// <summary>
/// Byte-backed values 0 to 8, from GoToTarget at 0 to Die at 8. Walking and Digging name
/// GoToTarget; Attacking and GoBackAttack name GoBack.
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
    Die,
	// A farmer walking to a tile gets WalkEnd on arrival; one walking back is despawned or reused.
	Walking = GoToTarget,
	Digging = GoToTarget,
	Attacking = GoBack,
	GoBackAttack = GoBack
}
