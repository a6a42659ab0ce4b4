/// <summary>
/// None is 0 and the default value, Horizontal is 1, Vertical is 2 and OutOfPanel is 3.
/// </summary>
public enum DragPanelDirection : byte
{
	None,
	Horizontal,
	Vertical,
    OutOfPanel
}
