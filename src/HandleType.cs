/// <summary>
/// Byte-backed split where Farm is 0 and the default value, and Other is 1.
/// </summary>
public enum HandleType : byte
{
    Farm,
    Other
}
