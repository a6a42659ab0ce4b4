/// <summary>
/// Byte-backed choice where Online is 0 and the default value, and Offline is 1.
/// </summary>
public enum BattleType : byte
{
    Online,
    Offline
}
