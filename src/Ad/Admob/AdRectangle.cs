/*
 * Rectangle ad subclass whose load, show and hide overrides have empty bodies.
 */
namespace LansaNo.Ad.Admob
{
    /// <summary>レクタングル広告</summary>
    public class AdRectangle : LansaNo.Ad.AdRectangle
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
