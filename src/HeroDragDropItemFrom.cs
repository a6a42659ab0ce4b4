/// <summary>
/// HeroList is 0 and the default value, LeftContainer is 1 and RightContainer is 2.
/// </summary>
public enum HeroDragDropItemFrom : byte
{
	HeroList,
	LeftContainer,
	RightContainer
}
