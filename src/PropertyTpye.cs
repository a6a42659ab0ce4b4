/*
 * Lists property kinds as byte values 0 to 17, with HP first at 0 and RoleCreation last. MaxHP, at
 * 14, is a separate member from HP.
 */
using System;


public enum PropertyTpye : byte
{
    HP,
	Attack,
	Defense,
	HpRecover,
	Speed,
    AttackRate,
    Range,
    CritRate,
    RoleSpecialDamage,
    RoleDamageRate,
    RoleDamageReduce,
    RoleDefenseIgnore,
    Vampire,
    Against,
    MaxHP,
    RoleProduce,
    RoleResearch,
    RoleCreation,
    // Names the battle and production code uses for the codes above.
    RoleAtk = Attack,
    RoleDef = Defense,
    AttackRang = Range,
    RoleCritRate = CritRate,
    RoleDefIgnore = RoleDefenseIgnore,
    RoleVampire = Vampire,
    RoleAgainst = Against,
    Produce = RoleProduce,
    Research = RoleResearch,
    Creation = RoleCreation
}
