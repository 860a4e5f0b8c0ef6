/*
 * Video ad subclass for Adstir. Start only defers to the base class, and ShowAd and the private
 * Load have empty bodies.
 */
using UnityEngine;

namespace LansaNo.Ad.Adstir
{
    /// <summary>CM広告</summary>
    public class AdVideo : LansaNo.Ad.AdVideo
    {
        #region 定数
        private const int Spot = 1;
        private const string MediaUserId = "";
        #endregion

        #region フィールド
        private bool _IsCompleted;
        #endregion

        #region メソッド
        protected override void Start()
        {
            // Keeps the parent's startup work and adds no setup of its own.
            base.Start();
        }

        protected override void ShowAd()
        {
        }
        #endregion

        #region プライベートメソッド
        private void Load()
        {
        }
        #endregion
    }
}
