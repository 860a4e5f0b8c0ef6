/*
 * Initializes the IronSource SDK in Awake for rewarded video, interstitial and banner units, and
 * forwards app pause and resume to it.
 */
using UnityEngine;

namespace LansaNo.Ad.IS {

	//! IROSSの広告生成・削除
	public class AdIronSource : MonoBehaviour {

		private void Awake() {
			IronSource.Agent.init(App.DefineSdk.AdIronSource, new[]{ IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER });
		}
		private void OnApplicationPause( bool isPaused ) {
			IronSource.Agent.onApplicationPause( isPaused );
		}
	}
}
