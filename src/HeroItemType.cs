/// <summary>
/// Team is 0 and the default value, Storage is 1 and Button is 2. InTeam names Team.
/// </summary>
public enum HeroItemType : byte
{
    Team,
	Storage,
	Button,
	InTeam = Team
}
