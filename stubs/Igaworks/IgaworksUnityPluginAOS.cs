// Stand-in for the Igaworks (Adbrix) analytics plugin: it sends nothing and records what it is
// given, in order, in Events.
using System.Collections.Generic;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static List<string> Events { get; } = new List<string>();

        public static void InitPlugin() => Events.Add("InitPlugin");

        public static class Common
        {
            public static void startApplication() => Events.Add("startApplication");
            public static void startSession() => Events.Add("startSession");
        }

        public static class Adbrix
        {
            public static void firstTimeExperience(string activityName) => Events.Add("firstTimeExperience:" + activityName);
            public static void retention(string activityName) => Events.Add("retention:" + activityName);
        }
    }
}
