/*
 * Unity Ads rewarded-video binding registered through the base Start.
 */
namespace LansaNo.Ad.UnityAds {

	public class AdVideo : Ad.AdVideo {

		private const string PlacementId = "rewardedVideo";

		protected override void Start() {
			base.Start();
		}
		protected override void ShowAd() {
		}
	}
}
