/*
 * Banner ad subclass whose load, show and hide overrides have empty bodies.
 */
namespace LansaNo.Ad.Admob
{
    /// <summary>バナー広告</summary>
    public class AdBanner : LansaNo.Ad.AdBanner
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
        /// Any post-hide step is just a call to HideAd, which is empty here.
        /// </summary>
        protected override void PostHideAd()
        {
            HideAd();
        }
        #endregion
    }
}
