/// <summary>
/// None is -1, so Diamond starts at 0 and Item ends at 5.
/// </summary>
public enum ResType : int
{
    None = -1,
	Diamond,
	Gold,
	Iron,
	Spring,
	Sulfur,
	Item
}
