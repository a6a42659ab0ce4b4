/// <summary>
/// Int-backed enum with a single member, Success, fixed at 200.
/// </summary>
public enum NetMessageType : int
{
	Success = 200
}
