/// <summary>
/// Int-backed, where Person is 0, Society is 1 and Friend is 2.
/// </summary>
public enum  RankingListType : int
{
    Person = 0,
    Society,
    Friend
}
