/// <summary>
/// Bound starts at 1, NoBound is 2, World is 3 and WorldAndFollow is pinned at 5.
/// </summary>
public enum ParticalType : byte
{
    Bound = 1,
    NoBound,
    World,
    WorldAndFollow = 5

}
