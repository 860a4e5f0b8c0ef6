namespace LansaNo.Utility
{
    using UnityEngine;

    /// <summary>
    /// Stops the game's clock while a pause or hint screen is open, and starts it again.
    /// </summary>
    public static class TimeScaler
    {
        public static void Pause()
        {
            Time.timeScale = 0f;
        }

        public static void Resume()
        {
            Time.timeScale = 1f;
        }
    }
}
