/*
 * Static front for the 300x250 rectangle ad, working like the banner's except that Show, Hide and
 * Load return at once when ScreenUtility.IsIphone4() is true, leaving the ad untouched.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad {
	public abstract class AdRectangle : AdBase {

		private static AdBase _Instance;
		
		protected override void SetInstance( AdBase instance ) {
			_Instance = instance;
		}

		public static void Show() {
			if( ScreenUtility.IsIphone4() ) {
				return;
			}
			_Instance?.ShowBase();
		}
		public static void Hide () {
			if( ScreenUtility.IsIphone4() ) {
				return;
			}
			_Instance?.HideBase();
		}
		public static void Load () {
			if( ScreenUtility.IsIphone4() ) {
				return;
			}
			_Instance?.LoadBase();
		}

		protected override void CreateTexture() {
			CreateTexture( 300, 250, h => {
				int footer = 0;
				if( ScreenUtility.IsVerticallyLong() ) {
					footer = (int) ScreenUtility.SafeAreaMarginFooter;
				}
				// E.g. height 1334, h 250, footer 0 gives 1084.
				return Screen.height - h - footer;
			} );
		}
	}
}
