namespace LansaNo.Analytics
{
    /// <summary>
    /// The game's events for Firebase Analytics.
    /// </summary>
    public static class Firebase
    {
        public static void LogEvent(string name)
        {
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(name);
        }
    }
}
