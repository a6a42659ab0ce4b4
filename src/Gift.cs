/*
 * Holds the contents of one gift bag as flat public fields: an amount, a text ID, and five fixed
 * slots that each carry a send type, an item ID and a number. The slots are separate numbered
 * fields rather than an array, so code that reads them must name each set, and a bag can hold at
 * most five. Nothing here checks or fills values, so unset fields keep the default of zero or
 * null.
 */
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The Serializable attribute lets Unity save a Gift's public fields and show them in the
/// Inspector.
/// </summary>
[System.Serializable]
public class Gift
{
        #region 领取内容
        /// <summary>
        /// Unlike the five slots, this amount has no send type or item ID next to it.
        /// </summary>
        public int MoneyAmount;
        /// <summary>
        /// 描述
        /// </summary>
        public string TextID;

        /// <summary>
        /// 发放类型1
        /// </summary>
        public int SendType1;
        /// <summary>
        /// 发放物品ID1
        /// </summary>
        public int GiftID1;
        /// <summary>
        /// 发放数量1
        /// </summary>
        public int Number1;

        /// <summary>
        /// 发放类型2
        /// </summary>
        public int SendType2;
        /// <summary>
        /// 发放物品ID2
        /// </summary>
        public int GiftID2;
        /// <summary>
        /// 发放数量2
        /// </summary>
        public int Number2;

        /// <summary>
        /// 发放类型3
        /// </summary>
        public int SendType3;
        /// <summary>
        /// 发放物品ID3
        /// </summary>
        public int GiftID3;
        /// <summary>
        /// 发放数量3
        /// </summary>
        public int Number3;

        /// <summary>
        /// 发放类型4
        /// </summary>
        public int SendType4;
        /// <summary>
        /// 发放物品ID4
        /// </summary>
        public int GiftID4;
        /// <summary>
        /// 发放数量4
        /// </summary>
        public int Number4;

        /// <summary>
        /// 发放类型5
        /// </summary>
        public int SendType5;
        /// <summary>
        /// 发放物品ID5
        /// </summary>
        public int GiftID5;
        /// <summary>
        /// 发放数量5
        /// </summary>
        public int Number5;
        #endregion
}
