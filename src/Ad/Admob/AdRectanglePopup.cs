/*
 * Rectangle popup ad subclass whose load, show and hide overrides have empty bodies, so none of
 * them affects the screen.
 */
using UnityEngine;

namespace LansaNo.Ad.Admob
{
    /// <summary>バナー広告</summary>
    public class AdRectanglePopup : LansaNo.Ad.AdRectanglePopup
    {
        #region メソッド
        protected override void LoadAd(bool isSetup)
        {
        }

        protected override void ShowAd()
        {
        }

        protected override void HideAd()
        {
        }

        /// <summary>
        /// Any post-hide step is just a call to the empty HideAd.
        /// </summary>
        protected override void PostHideAd()
        {
            HideAd();
        }
        #endregion
    }
}
