/*
 * Static front for the 320x50 banner: Show, Hide and Load forward to the subclass instance stored
 * by SetInstance, and do nothing until one is stored.
 */
using LansaNo.Core.UI;
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad {
	//! 320x50の重宝バナー
	public abstract class AdBanner : AdBase {

		private static AdBase _Instance;
		
		protected override void SetInstance( AdBase instance ) {
			_Instance = instance;
		}

		public static void Show() {
			_Instance?.ShowBase();
		}
		public static void Hide () {
			_Instance?.HideBase();
		}
		public static void Load () {
			_Instance?.LoadBase();
		}
		protected override void CreateTexture() {
			CreateTexture( 320, 50, h => {
				int footer = 0;
				if( ScreenUtility.IsVerticallyLong() ) {
					footer = (int) ScreenUtility.SafeAreaMarginFooter;
				}
				// Footer stays 0 unless IsVerticallyLong; e.g. height 1334, h 50, footer 34 gives
				// 1250.
				return Screen.height - h - footer;
			} );
		}
	}
}
