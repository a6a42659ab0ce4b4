/// <summary>
/// Explicit byte values 0 to 2 separate a Normal, Cancel or FastFinish ending.
/// </summary>
public enum FarmerOverType : byte
{
    Normal = 0,
    Cancel = 1,
    FastFinish = 2,
    // The countdown ran out: StartFarm's result reports Normal.
    Success = Normal
}
