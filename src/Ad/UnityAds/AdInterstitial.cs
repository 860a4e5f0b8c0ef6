/*
 * Unity Ads interstitial registered through the base Start for the static Show.
 */
namespace LansaNo.Ad.UnityAds {

	public class AdInterstitial : Ad.AdInterstitial {
		
		private const string PlacementId = "video";
		
		protected override void Start() {
			base.Start();
		}
		protected override void ShowAd() {
		}
	}
}
