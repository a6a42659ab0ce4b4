/*
 * Serializable record of a grid type's cooldown and its gold, ore, sulfur, spring and gem costs.
 */
using System;
using UnityEngine;

[Serializable]
public class GroundCondition
{
    public int id;

    public int GridType;

    public int Cdtime;

    public int GoldRequire;

    public int OreRequire;

    public int SulfurRequire;

    public int SpringRequire;

    public int GemRequire;
}
