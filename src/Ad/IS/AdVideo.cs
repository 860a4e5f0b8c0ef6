/*
 * Maps IronSource rewarded-video events onto the AdVideo base: reward to Complete, open and close
 * to OpenAd and CloseAd, and availability into the load stream.
 */
namespace LansaNo.Ad.IS {

	//! IROSSのビデオ広告
	public class AdVideo : Ad.AdVideo {

		protected override void Start() {
			base.Start();
			IronSourceEvents.onRewardedVideoAdRewardedEvent += ( IronSourcePlacement placement ) => {
				Complete();
			};
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += ( bool available ) =>  {
				_StreamLoad.Value = available;
			};
			IronSourceEvents.onRewardedVideoAdOpenedEvent += () => {
				OpenAd();
			};
			IronSourceEvents.onRewardedVideoAdClosedEvent += () => {
				CloseAd();
			};
		}
		protected override void ShowAd() {
			// When unavailable nothing plays, so no callbacks fire.
			if( IronSource.Agent.isRewardedVideoAvailable()) {
				IronSource.Agent.showRewardedVideo();
			}
		}
	}
}
