/*
 * Holds the Apple app id and the IronSource and Tenjin SDK keys as compile-time string constants.
 */
namespace LansaNo.App
{
    public class DefineSdk
    {
        #region 定数
        #region フィールド
        public const string AppleId = "YOUR_APPLE_APP_ID";
        public const string AdIronSource = "YOUR_IRONSOURCE_APP_KEY";
		public const string TenjinApiKey = "YOUR_TENJIN_API_KEY";
        #endregion
        #endregion
    }
}
