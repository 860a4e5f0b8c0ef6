/*
 * IronSource rectangle ad driven by static flags: ShowAd and HideAd only set _IsHideAd, and a
 * per-frame check displays the banner once it is loaded and wanted. The static LoadAd requests a
 * bottom rectangle, hides it, and on load shifts its Android container by Offset. After five
 * displays, the next hide destroys the banner and loads a new one.
 */
using System;
using LansaNo.Utility;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.Ad.IS {

	public class AdRectangle : Ad.AdRectangle {
		
		private const string AndroidBridge = "com.ironsource.unity.androidbridge.AndroidBridge";
		private const float Offset = -52;
		private const int MaxError = 10;
		private const int RefreshCount = 5;
		public static bool _IsLoaded { get; private set; } = false;
		public static bool _IsShowAd { get; private set; } = false;
		public static bool _IsHideAd { get; private set; } = true;
		private static int _ShowCount = 0;
		private static Action _OnLoadedPlace;

		/// <summary>
		/// base.Start reaches the LoadAd(bool) override; the parameterless call below is the static
		/// loader.
		/// </summary>
		protected override void Start() {
			base.Start();
			int errorCount = 0;
			LoadAd();
			// Displays at most once per load, since _IsShowAd stays true until a hide or reload
			// clears it.
			this.UpdateAsObservable()
				.Where( _ => !_IsShowAd )
				.Where( _ => !_IsHideAd )
				.Where( _ => _IsLoaded )
				.Subscribe( _ => {
					_IsShowAd = true;
					_ShowCount++;
					IronSource.Agent.displayBanner();
				} );

			IronSourceEvents.onBannerAdLoadFailedEvent += ( IronSourceError e ) => {
				// Pre-increment: failures 1 to 9 retry, and the tenth stops retrying until a
				// successful load resets the count.
				if( ++errorCount < MaxError ) {
					LoadAd();
				}
			};
			IronSourceEvents.onBannerAdLoadedEvent += () => {
				errorCount = 0;
				_IsLoaded = true;
			};
		}

		private static void LoadAd() {
			_IsLoaded = false;
			_IsShowAd = false;
			IronSource.Agent.loadBanner( IronSourceBannerSize.RECTANGLE, IronSourceBannerPosition.BOTTOM );
			IronSource.Agent.hideBanner();

			float density = ScreenUtility.GetDensity();
			AndroidJavaObject bridge = null;
			using( AndroidJavaClass bridgeClass = new AndroidJavaClass( AndroidBridge )) {
				bridge = bridgeClass.CallStatic<AndroidJavaObject>( "getInstance" );
			}
			AndroidJavaClass UnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject oCurrentActivity = UnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" );
			// Each LoadAd call replaces the handler of the one before.
			IronSourceEvents.onBannerAdLoadedEvent -= _OnLoadedPlace;
			IronSourceEvents.onBannerAdLoadedEvent += _OnLoadedPlace = () => {
				oCurrentActivity.Call( "runOnUiThread", new AndroidJavaRunnable( () => {
					// Runs on the Android UI thread; e.g. density 3 gives -52 * 3 = -156.
					bridge?.Get<AndroidJavaObject>( "mBannerContainer" )?.Call( "setTranslationY", Offset * density );
				} ));
			};
		}

		protected override void LoadAd( bool isSetup ) {
		}
		protected override void ShowAd() {
			_IsHideAd = false;
		}
		protected override void HideAd() {
			_IsHideAd = true;
			if( !_IsShowAd) {
				return;
			}
			// E.g. the hides after displays 1 to 4 only hide; the hide after the fifth destroys
			// and reloads, and the next show waits for that load.
			if( _ShowCount < RefreshCount ) {
				_IsShowAd = false;
				IronSource.Agent.hideBanner();
			}
			else {
				_ShowCount = 0;	
				IronSource.Agent.destroyBanner();
				LoadAd();
			}
		}
		protected override void ChangeInstance() {
			
		}
	}
}
