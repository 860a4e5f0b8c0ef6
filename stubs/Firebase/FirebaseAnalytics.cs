// Stand-in for the Firebase Analytics SDK: it sends nothing and records the events it is given.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static List<string> Events { get; } = new List<string>();
        public static void LogEvent(string name) => Events.Add(name);
    }
}
