/*
 * Describes one store purchase offer: a purchase ID, a float price, diamond and magic-stone
 * counts, a picture ID and a scaling value.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

/// <summary>
/// Serializable lets Unity save and edit a Payment's public fields.
/// </summary>
[System.Serializable ]
public class Payment
{
    /// <summary>
    /// 内购ID
    /// </summary>
    public int MoneyID;
    /// <summary>
    /// 钱数（人民币）
    /// </summary>
    public float MonetaryAmount;
    /// <summary>
    /// 钻石数量
    /// </summary>
    public int DiamondsNum;
    /// <summary>
    /// 魔石数量
    /// </summary>
    public int SDiamondsNum;

	/// <summary>
	/// 内购图片资源ID
	/// </summary>
	public string PictureID;

    public float LightScaling;
}
