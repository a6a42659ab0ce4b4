/// <summary>
/// Byte-backed list numbered 0 to 19, from Information to OperationMonster. Information is the
/// default value.
/// </summary>
public enum CompPopupItem : byte
{
	Information,
	Upgrade,
	Summon,
	SpeedUp,
	Cancel,
    Destruction,
    MonsterUpgrade,
    MonsterRecall,
	MonsterEvolution,
	Study,
	Hatch,
    DigMap,
    PropStore,
    HeroUpgrade,
    HeroEvo,
    HeroProp,
    HeroSkill,
    Bomb,
    MonsterPub,
    OperationMonster
}
