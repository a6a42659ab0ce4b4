/*
 * Lists one summon's costs (magic, gems and three item slots with counts) plus an icon resource
 * and a description.
 */
using UnityEngine;

/// <summary>
/// 召唤符需求
/// </summary>
public class SummonReq
{
    public string SummonID;
    public int MagicReq;
    public int GemReq;
    public string ItemReq1;
    public string ItemReq2;
    public string ItemReq3;

    public int ItemCount1;
    public int ItemCount2;
    public int ItemCount3;

    public string IconRes;
    public string Description;
}
