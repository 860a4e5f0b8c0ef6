/*
 * Toggles the global sound mute from a button and keeps the child Image's sprite matched to the
 * mute state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.Utility;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Data;
using UnityEngine.EventSystems;
using LansaNo.App.Manager;

namespace LansaNo.App.Presenter
{
	/// <summary>
	/// 音OnOff
	/// </summary>
	public class MuteSound : MonoBehaviour
	{
		/// <summary>
		/// Index 0 is shown when sound is on and index 1 when it is muted, so at least two sprites
		/// are needed.
		/// </summary>
		public Sprite[] _Sprite;

		// Use this for initialization
		void Start()
		{
			var button = GetComponent<Button>();

			// Requires a child named Image under the button.
			var image = button.transform.Find("Image").GetComponent<Image>();

			System.Action updateImage = () =>
			 {
				 image.sprite = !SoundManager.Instance.Mute ? _Sprite[0] : _Sprite[1];
			 };

			// Runs once at start so the icon matches the mute state before any click.
			updateImage();

			button.OnClickAsObservable().Subscribe((_) =>
			{
				// 停止/再生
				SoundManager.Instance.SoundMute();

				// 更新
				updateImage();
			});
		}
	}
}
