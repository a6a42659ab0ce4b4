/// <summary>
/// Pairs a string type with an int value. Because this is a struct, assigning it copies both
/// fields.
/// </summary>
public struct  mutationStruct
{
    public string type;

    public int value;
}
