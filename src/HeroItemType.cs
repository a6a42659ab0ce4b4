/// <summary>
/// Team is 0 and the default value, and Storage is 1.
/// </summary>
public enum HeroItemType : byte
{
    Team,
	Storage
}
