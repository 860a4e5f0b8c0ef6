/*
 * A popup with two buttons: the positive one calls Plugins.ShowReviewPage and closes, and the
 * negative one only closes.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;
using LansaNo.Utility;

namespace LansaNo.App.Action.Presenter
{
	public class Review : UIBase
	{

		[SerializeField] private Button _BtnPositive;
		[SerializeField] private Button _BtnNegative;

		private void Start()
		{

			// Needs a Root child that holds Window. It pins that window to the top centre, 350
			// units below the anchor.
			var rt = transform.Find("Root").transform.Find("Window").GetComponent<RectTransform>();

			rt.SetAnchor(AnchorPresets.TopCenter);
			rt.anchoredPosition = new Vector2(0, -350.0f);

			_BtnPositive.OnClickAsObservable().Subscribe(_ =>
			{
				Plugins.ShowReviewPage("APP_STORE_ID");
				Close();
			});
			_BtnNegative.OnClickAsObservable().Subscribe(_ =>
			{
				Close();
			});
		}
	}
}
