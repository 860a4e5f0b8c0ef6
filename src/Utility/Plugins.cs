namespace LansaNo.Utility
{
    using UnityEngine;

    /// <summary>
    /// The device features the game asks the platform for.
    /// </summary>
    public static class Plugins
    {
        /// <summary>Opens the store page where the player can review the app.</summary>
        public static void ShowReviewPage(string appleId)
        {
            Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer
                ? $"itms-apps://itunes.apple.com/app/id{appleId}?action=write-review"
                : $"market://details?id={Application.identifier}");
        }

        /// <summary>
        /// Shows the device's alert; the answer is sent to the named object's method, "0" for
        /// decide and "1" for cancel.
        /// </summary>
        public static void ShowAlert(string title, string message, string cancel, string decide, string objectName, string method)
        {
            NativeAlert.Show(title, message, cancel, decide, objectName, method);
        }

        /// <summary>Dots per inch over the 160 dpi baseline.</summary>
        public static float GetDensity()
        {
            return Screen.dpi / 160f;
        }
    }
}
