/*
 * Logic-free class whose public fields Unity serializes because of [Serializable].
 */
using UnityEngine;
using System;

[Serializable]
public class NetMessage
{
    public int ID;
    public int Type;
    public string Info; //message contents
}
