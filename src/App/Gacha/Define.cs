/*
 * Holds the gacha item and ticket code strings and maps a capsule item to its Rare tier.
 */
using UnityEngine;
using LansaNo.Utility;

namespace LansaNo.App.Gacha
{
    public static class Define
    {
        
        // アイテムレア設定
        public static string CodeMedal = "blank";
        public static string CodeGoods = "goods";
        public static string CodeVoiceimage = "voiceimage";
        
        public static string CodeTicketNormal = "normal";
        public static string CodeTicketGold = "gold";
        public static string CodeTicketExchange = "game_console";

        /// <summary>
        /// The flags are tested in the order medal, voice, goods, exchange, and the first true one
        /// wins. An item with none of them set falls back to Rare1, the same as a medal.
        /// </summary>
        public static Rare GetRare(Network.Api.CapsuleItem data)
        {
            var rare = Rare.Rare1;
            if (data.IsMedal)
            {
                rare = Rare.Rare1;
            }
            else if (data.IsVoice)
            {
                rare = Rare.Rare2;
            }
            else if (data.IsGoods)
            {
                rare = Rare.Rare3;
            }
            else if (data.IsExchange)
            {
                rare = Rare.Rare4;
            }
            return rare;
        }
        

        // 固定演出に表示させるキャラ
        public const string FixedVoiceImageCode = "voiceimage_0001";
    }
}
