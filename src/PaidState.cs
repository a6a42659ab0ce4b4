/// <summary>
/// None is 0 and the default value, Purchased is 1 and NotPaid is 2.
/// </summary>
public enum PaidState : byte
{
	None,
	Purchased,
	NotPaid
}
