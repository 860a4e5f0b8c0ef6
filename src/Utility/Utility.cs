namespace LansaNo.Utility
{
    /// <summary>
    /// Small helpers shared by the game.
    /// </summary>
    public static class Utility
    {
        /// <summary>A value in [0, max).</summary>
        public static int GetRandom(int max)
        {
            return UnityEngine.Random.Range(0, max);
        }

        /// <summary>A value in [min, max).</summary>
        public static int GetRandom(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>Does nothing: a callback for callers that need none.</summary>
        public static void Nothing()
        {
        }
    }
}
