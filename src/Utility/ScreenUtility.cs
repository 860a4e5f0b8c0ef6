namespace LansaNo.Utility
{
    using UnityEngine;

    /// <summary>
    /// The screen's shape and scale against the 1080x1920 layout the game is drawn for.
    /// </summary>
    public static class ScreenUtility
    {
        const float BaseWidth = 1080f;
        const float BaseHeight = 1920f;

        static float Aspect => (float)Screen.height / Screen.width;

        /// <summary>A 2:3 screen, as the oldest phones have.</summary>
        public static bool IsIphone4()
        {
            return Aspect < 1.6f;
        }

        /// <summary>A 16:9 screen.</summary>
        public static bool IsIphone5()
        {
            return Mathf.Abs(Aspect - BaseHeight / BaseWidth) < 0.02f;
        }

        /// <summary>Taller than 16:9.</summary>
        public static bool IsVerticallyLong()
        {
            return Aspect > BaseHeight / BaseWidth + 0.02f;
        }

        /// <summary>Pixels below the safe area.</summary>
        public static float SafeAreaMarginFooter => Screen.safeArea.y;

        /// <summary>Dots per inch over the 160 dpi baseline.</summary>
        public static float GetDensity()
        {
            return Screen.dpi / 160f;
        }

        /// <summary>The screen's size in the device's own pixels.</summary>
        public static int GetNativeWidth()
        {
            return Screen.width;
        }

        public static int GetNativeHeight()
        {
            return Screen.height;
        }

        public static int ScalingWidth(int value)
        {
            return (int)(value * Screen.width / BaseWidth);
        }

        public static int ScalingHeight(int value)
        {
            return (int)(value * Screen.height / BaseHeight);
        }

        /// <summary>How much wider than 9:16 the screen is, in the width over height ratio.</summary>
        public static float ScalingAspect2()
        {
            return BaseWidth / BaseHeight / ((float)Screen.width / Screen.height);
        }
    }
}
