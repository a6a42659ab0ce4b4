/// <summary>
/// Numbering starts at 1, so FarmerDisappear is 1 and MonsterAggress is 5. The value 0 names no
/// member.
/// </summary>
public enum DigEventType : byte
{
    FarmerDisappear = 1,
    GoldAdd,
    TimeAdd,
    GoldTimeAdd,
    MonsterAggress
}
