/// <summary>
/// Plain record of a building's id, resource count, timers and level.
/// </summary>
public class BuildValue
{
    public int buildID;

    public int BuildingID;

    public int ResourceCount;

    public int RemainTime;

    public int NextTime;

    public int Level;
}
