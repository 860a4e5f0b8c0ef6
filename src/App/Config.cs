/*
 * Global mutable flags shared across the app; each starts false.
 */
namespace LansaNo.App
{
    public static class Config
    {
        public static bool IsCheckVersion;

        public static bool IsOnceRun;

        public static bool IsShowGameCampaign;
    }
}
