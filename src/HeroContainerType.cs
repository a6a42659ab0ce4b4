/// <summary>
/// Left is 0 and the default value, Mid is 1 and Right is 2.
/// </summary>
public enum HeroContainerType : byte
{
	Left,
	Mid,
	Right
}
