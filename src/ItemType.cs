/// <summary>
/// Byte-backed values 0 to 4, with Gold first at 0 and Boom last at 4.
/// </summary>
public enum ItemType : byte
{
	Gold,
	Gem,
    Ore,
    Spring,
    Boom,
}
