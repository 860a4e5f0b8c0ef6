namespace Sdk
{
    using IgaworksUnityAOS;
    using LansaNo.App.Scene;

    /// <summary>
    /// The game's analytics events, sent to Adbrix through the Igaworks plugin.
    /// </summary>
    public static class Adbrix
    {
        /// <summary>What the player did; 1 to 3 are the hint pages.</summary>
        public enum Type
        {
            Hint1 = 1,
            Hint2,
            Hint3,
            Select,
            Clear,
            Retry
        }

        public static void FirstTimeExperience(string name)
        {
            IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name);
        }

        public static void Retention(string name)
        {
            IgaworksUnityPluginAOS.Adbrix.retention(name);
        }

        public static void FirstTimeExperience(Type type, Stage.Level level, int levelNo)
        {
            FirstTimeExperience(Name(type, level, levelNo));
        }

        public static void Retention(Type type, Stage.Level level, int levelNo)
        {
            Retention(Name(type, level, levelNo));
        }

        /// <summary>For example "Select_3_1": the first EASY stage selected.</summary>
        static string Name(Type type, Stage.Level level, int levelNo)
        {
            return $"{type}_{Stage.AdbrixLevelNum(level)}_{levelNo}";
        }
    }
}
