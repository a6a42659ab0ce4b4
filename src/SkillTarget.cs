/// <summary>
/// Self is 0 and the default value, Enemy is 1 and HeroTeam is 2.
/// </summary>
public enum SkillTarget : byte
{
	Self,
	Enemy,
    HeroTeam
}
