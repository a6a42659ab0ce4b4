/// <summary>
/// Implementers expose a read-only BuildingInfo through the IGetBuildingInfo property.
/// </summary>
public interface IBuildingInfo
{
	BuildingInfo IGetBuildingInfo { get; }
}
