/// <summary>
/// Byte-backed values 0 to 3, with Team at 0 as the default value.
/// </summary>
public enum HeroItemMode : byte
{
	Team,
    evolution,
    LevelUpgrade,
    SkillUpgrade
}
