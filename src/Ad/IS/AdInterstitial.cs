/*
 * IronSource interstitial: a load at start and a fresh load after each close keep an ad ready for
 * the static Show.
 */
namespace LansaNo.Ad.IS
{
	using UnityEngine;

	public class AdInterstitial : Ad.AdInterstitial
	{
		protected override void Start () {
			base.Start();
			IronSourceEvents.onInterstitialAdClosedEvent += () => { Load(); };
			Load();
		}

		private static void Load() {
			IronSource.Agent.loadInterstitial();
		}

		protected override void ShowAd () {
			if (IronSource.Agent.isInterstitialReady())
			{
				IronSource.Agent.showInterstitial();
			}
			else
			{
				// When no ad is ready, this Show displays nothing and only requests a load.
				Load();
			}
		}
	}
}
