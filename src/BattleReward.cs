using UnityEngine;

/// <summary>
/// Pairs one produced resource type with its amount as a battle reward.
/// </summary>
public class BattleReward
{
    /// <summary>
    /// 产出资源类型
    /// </summary>
    public ResType Type;

    /// <summary>
    /// 产出资源数量
    /// </summary>
    public int Count;
}
