/// <summary>
/// Byte-backed, where Close is 0 and the default value, Open is 1 and Opening is 2.
/// </summary>
public enum GroundState : byte
{
	Close,
	Open,
	Opening
}
