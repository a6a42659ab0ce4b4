/// <summary>
/// Byte-backed values 0 to 5, from Rank at 0 to SkillUpgrade at 5. None names Rank, the plain list.
/// </summary>
public enum CastleState : byte
{
    Rank,
    Sell,
    Lock,
    Upgrade,
    Evolution,
    SkillUpgrade,
    None = Rank
}
