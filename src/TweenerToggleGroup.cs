/// <summary>
/// Counts 0 to 10 up to MonsterBarItem. MusicSet is pinned at 20 and MSoundSet is 21. Music then
/// restarts at 11, which makes Sound 12, UIMutex 13 and MonsterSort 14. TrapDescrip names DescripPanelAlpha (3).
/// </summary>
public enum TweenerToggleGroup : byte
{
	None,
	MenuToggle,
    TrapBarToggleItem,
    DescripPanelAlpha,
    TrapBarAlpha,
    DialogAlpha,
    CompDetailAlpha,
    CompDetailPosition,
    InfoPanelAlpha,
    MonsterSkiillUpgrade,
    MonsterBarItem,
    MusicSet = 20,
    MSoundSet,
    Music = 11,
    Sound,
    UIMutex,
    MonsterSort,
    TrapDescrip = DescripPanelAlpha
}
