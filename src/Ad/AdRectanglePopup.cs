/*
 * Rectangle ad front with the same IsIphone4 guard, whose layout lambda also subtracts a scaled
 * Offset from the screen height.
 */
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad {
	public abstract class AdRectanglePopup : AdBase {

		protected const int Offset = 450;
		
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
				int offset;
				if( ScreenUtility.IsVerticallyLong() ) {
					// On vertically long screens Offset is scaled by width and the footer margin
					// is added; otherwise it is scaled by height with no footer.
					offset = ScreenUtility.ScalingWidth( Offset ) + (int) ScreenUtility.SafeAreaMarginFooter;
				}
				else {
					offset = ScreenUtility.ScalingHeight( Offset );
				}
				return Screen.height - h - offset;
			} );
		}
	}
}
