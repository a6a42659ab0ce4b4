/// <summary>
/// None is 0 and the default value, followed by Moving at 1, Attach at 2 and Used at 3.
/// </summary>
public enum TouchState : byte
{
	None,
	Moving,
	Attach,
    Used
}
