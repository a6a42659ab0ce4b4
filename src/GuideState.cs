/// <summary>
/// Byte-backed, where Free is 0 and the default value, and Guide is 1.
/// </summary>
public enum GuideState : byte
{
	Free,
    Guide
}
