/// <summary>
/// Two codes of a buff row. Friendly 0 and Enemy 1 are BuffInfo.BuffType, whom an aura buff
/// reaches; invincibility refuses the Enemy kind (BattleInfo.AddBuff). Dizzy 1, Invincible 2 and
/// Quite 3 are BuffInfo.SpecialType, where 0 is a buff with no special effect.
/// </summary>
public enum BuffType : byte
{
	Friendly = 0,
	Enemy = 1,
	Dizzy = 1,
	Invincible = 2,
	Quite = 3
}
