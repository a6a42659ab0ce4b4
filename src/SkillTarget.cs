/// <summary>
/// Self is 0 and the default value, Enemy is 1, HeroTeam is 2 and EnemyAOE is 3.
/// </summary>
public enum SkillTarget : byte
{
	Self,
	Enemy,
    HeroTeam,
	EnemyAOE
}
