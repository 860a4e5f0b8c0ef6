/*
 * Static Show forwards to the last instance whose Start ran; before any has, Show does nothing.
 */
using UnityEngine;

namespace LansaNo.Ad {

	//! インタースティシャル
	public abstract class AdInterstitial : MonoBehaviour {

		private static AdInterstitial _Instance;
		protected abstract void ShowAd();

		protected virtual void Start() {
			_Instance = this;
		}
		public static void Show() {
			_Instance?.ShowAd();
		}
	}
}
