/*
 * Base for these presenters that, on Awake, moves each popup's Window to a screen-dependent height
 * above the bottom edge.
 */
using UnityEngine;
using LansaNo.Core.UI;
using LansaNo.Utility;
using UniRx;

namespace LansaNo.App.Action.Presenter
{
	public class UIBase : Core.UI.UIBase
	{


		private const float OffsetY = 305;

		private float _Ratio => 1.1f;

		protected override void Awake()
		{
            base.Awake();
			// iPhone 4 screens keep the prefab layout.
			if (ScreenUtility.IsIphone4())
				return;
			
			float height = ScreenUtility.GetDensity() * OffsetY;
			float ratioY = 0.0f;
			if (ScreenUtility.IsVerticallyLong())
			{
				// Tall screens scale by width from a 1080 reference and add 2.5 times the footer
				// safe-area margin. Others scale by height from a 1920 reference, by 1.05 on
				// iPhone 5 and by _Ratio elsewhere.
				ratioY = 1080f / Screen.width * height + ScreenUtility.SafeAreaMarginFooter * 2.5f;
			}
            else if (ScreenUtility.IsIphone5())
            {
                ratioY = 1920 / (float)Screen.height * height * 1.05f;
            }
			else
			{
				ratioY = 1920 / (float)Screen.height * height * _Ratio;
			}
			RectTransform rect = _UI.transform.Find("Window").GetComponent<RectTransform>();
			Vector2 pos = rect.anchoredPosition;
			// Adds half the window height, so that with a centred pivot the bottom edge sits at
			// ratioY.
			pos.y = ratioY + (rect.sizeDelta.y * 0.5f); 
			rect.anchoredPosition = pos;
			// Both anchors move to y 0, and both take anchorMin's x.
			rect.anchorMin = new Vector2(rect.anchorMin.x, 0);
			rect.anchorMax = new Vector2(rect.anchorMin.x, 0);
		}
    }
}
