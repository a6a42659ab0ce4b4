/*
 * Shows one battle reward as an icon plus its count; Gold and Iron get their own sprites, and any
 * other ResType falls back to the magic icon.
 */
using System;
using UnityEngine;

public class Reward : MonoBehaviour
{
    public UISprite sprite;
    public UILabel label;
    public void Show(BattleReward br)
    {
        if (br.Type == ResType.Gold)
        {
            sprite.spriteName = "icon_gaingold";
        }
        else if (br.Type == ResType.Iron)
        {
            sprite.spriteName = "icon_gainiron";
        }
        else
        {
            sprite.spriteName = "icon_gainmagic";
        }
        label.text = br.Count.ToString();
    }
}
