/*
 * Game-wide tuning constants: the starting and hint coin amounts, how many stages unlock at first
 * and on a clear, the review clear count, and the interstitial frequency thresholds in the nested
 * Ad class.
 */
namespace LansaNo.App
{
    public static class Define
    {
        #region 定数
#region フィールド
        public const int InitialSetCoin = 150;
		public const int HintSetCoin = 100;
		public const int InitialReleaseStageCount = 3;
		public const int ClearReleaseStageCount = 3;
		public const int ReviewClearCount = 5;
        #endregion
        #endregion

        #region メソッド
        /// <summary>
        /// Returns true only for levels past the initially unlocked stages; with
        /// InitialReleaseStageCount 3, level 3 gives false and level 4 gives true.
        /// </summary>
        public static bool DisableAdInterstitial(int levelNo)
        {
            return levelNo > InitialReleaseStageCount;
        }
        #endregion

        public class Ad
        {
            #region 定数
            /// <summary>プレイ回数</summary>
            public const int InterstitialHubCount = 2;
            /// <summary>ゲームオーバー回数</summary>
            public const int InterstitialGameOverCount = 4;
            /// <summary>ゲームクリア回数</summary>
            public const int InterstitialGameClearCount = 2;
            #endregion
        }
    }
}
