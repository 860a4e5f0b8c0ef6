/*
 * Interstitial ad subclass whose show and load bodies are empty; Start runs the base setup first
 * and then calls Load.
 */
namespace LansaNo.Ad.Admob
{
    public class AdInterstitial : LansaNo.Ad.AdInterstitial
    {
        protected override void Start()
        {
            base.Start();
            Load();
        }

        protected override void ShowAd()
        {
        }

        private static void Load()
        {
        }
    }
}
