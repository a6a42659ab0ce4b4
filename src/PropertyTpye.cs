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
    RoleCreation
}
