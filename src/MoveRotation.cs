/// <summary>
/// Up is 0, Left is 1, Right is 2 and Down is 3. Up is the default value.
/// </summary>
public enum MoveRotation : byte
{
	Up,
	Left,
	Right,
	Down
}
