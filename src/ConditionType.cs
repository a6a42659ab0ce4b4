/// <summary>
/// Numbered in two blocks. HitButton starts at 1 and the count runs to ServerBack at 20.
/// MissionComplete restarts at 101, so GuideClick is 104. The value 0 names no member.
/// </summary>
public enum ConditionType : byte
{
	HitButton = 1,
	Dig,
	ClickUpdateButton,
	DungenLevel,
	MonsterMaxLevel,
	HeroMaxLevel,
	FormulaComplete,
	ComponentHasMonster,
	UseItem,
	ClickProduceButton,
	GroupHasHero,
	HasTrap,
	ClickMosterPos,
	ClickComponent,
	ClickAny,
	SelectSoil,
	ClickSpeedUp,
	Battle,
	BattleOver,
	ServerBack,

	MissionComplete = 101,
	ActiveComponent,
	FirstLogin,
    GuideClick
}
