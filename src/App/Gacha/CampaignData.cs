/*
 * Pairs the server campaign payload with the deadline that Campaign computes for it: 23:59:59 on
 * the coming Sunday.
 */
using System;
using static LansaNo.App.Network.Api;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーンデータ
    /// </summary>
    public class CampaignData
    {
        public LansaNo.App.Network.Api.CampaignData Campaign { get; set; }
        public DateTime LimitDate { get; set; }
    }
}
