/// <summary>
/// Comp is 0 and the default value, Monster is 1 and Hero is 2. Tower names Comp.
/// </summary>
public enum RolesType : byte
{
	Comp,
	Monster,
	Hero,
	// Buildings fight as towers.
	Tower = Comp
}
