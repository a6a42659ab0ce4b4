/// <summary>
/// Byte-backed steps numbered 0 to 3. SelectType, at 0, is the default value.
/// </summary>
public enum BattleBeforeState : byte
{
    SelectType,
    BattleBefore,
    ReGroup,
    Hire
}
