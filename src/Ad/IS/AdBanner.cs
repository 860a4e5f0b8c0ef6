/*
 * IronSource binding of the banner front; it plugs LoadAd, ShowAd, HideAd and ChangeInstance into
 * the AdBase flow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaNo.Ad.IS {

	public class AdBanner : Ad.AdBanner {

		private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";

		protected override void LoadAd( bool isSetup ) {
		}
		protected override void ShowAd() {
		}
		protected override void HideAd() {
		}
		protected override void ChangeInstance() {
		}
	}
}
