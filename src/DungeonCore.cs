/*
 * Serializable record of per-level dungeon limits and counts; it holds data only and runs no
 * checks on the values.
 */
using System;
using UnityEngine;

[Serializable]
public class DungeonCore
{
    public int DungeonLevel;

    public int Goldlimit;

    public int Ironlimit;

    public int Powerlimit;

    public int Populationlimit;

    public int Levellimit;

    public int LevelHerolimit;

    public int Trapcount;

    public int Girdcount;

    public int Deepcount;

    public int MonsterStorage;

    public string MonsterSummon1;
}
