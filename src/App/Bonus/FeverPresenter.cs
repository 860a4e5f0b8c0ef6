/*
 * Shows the fever panel in one of three states, VIP, fever or normal, plus an mm:ss countdown
 * while the active panel is visible. The fever, VIP and ad-video streams each set a local flag and
 * then push streamUpdate, whose handler sets the button and the four state objects, with VIP
 * taking priority over fever. The countdown target is loaded from the saved BonusTicks each time
 * fever starts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.App.Network;
using LansaNo.App.Manager;
using LansaNo.Ad;
using LansaNo.App.Bonus;
using LansaNo.App.Scene;
using LansaNo.Utility;

namespace LansaNo.App.Bonus
{
	/// <summary>
	/// フィーバー表示管理
	/// </summary>
	public class FeverPresenter : UIBase
	{
		/// <summary>
		/// ボタン
		/// </summary>
		[SerializeField]
		private Button _Button;

		/// <summary>
		/// フィーバー動画オブジェ
		/// </summary>
		[SerializeField]
		private GameObject _Active;

		/// <summary>
		/// Shown only in the normal state.
		/// </summary>
		[SerializeField]
		private GameObject _Disable;

		/// <summary>
		/// Shown only while fever is active and VIP is not.
		/// </summary>
		[SerializeField]
		private GameObject _ActiveInFever;

		/// <summary>
		/// Shown only while VIP is active.
		/// </summary>
		[SerializeField]
		private GameObject _ActiveVip;


		/// <summary>
		/// フィーバータイム文章
		/// </summary>
		[SerializeField]
		private Text _TextSec;

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			var bonus = GameObject.FindWithTag("Bonus").GetComponent<LansaNo.App.Scene.Bonus>();

			var timer = new TimerUnit();

			var isVip = false;

			var isFever = false;

			// Starts true, so the button stays interactable until the ad video stream reports
			// otherwise.
			var isVideo = true;

			var streamUpdate = new Subject<Unit>();

			//更新ストリーム
			streamUpdate.Subscribe(_ =>
			{
				// VIP returns early so the fever state cannot override it; the active panel shows
				// with the VIP marker and the button disabled.
				if (isVip)
				{
					// 無効化
					_Button.enabled = false;

					// フィーバー状態
					_Active.SetActive(true);

					// ノーマル状態
					_Disable.SetActive(false);

					// VIP状態
					_ActiveVip.SetActive(true);

					// Fever中状態
					_ActiveInFever.SetActive(false);

					return;
				}

				// Outside fever, the button is enabled, and ad video availability decides whether
				// it can be pressed.
				if (isFever)
				{
					// 無効化
					_Button.enabled = false;

					// フィーバー状態
					_Active.SetActive(true);

					// ノーマル状態
					_Disable.SetActive(false);

					//Vip状態
					_ActiveVip.SetActive(false);

					// Fever中状態
					_ActiveInFever.SetActive(true);
				}
				else
				{
					// 有効化
					_Button.enabled = true;

					// 有効化
					_Button.interactable = isVideo;

					// フィーバー状態
					_Active.SetActive(false);

					// ノーマル状態
					_Disable.SetActive(true);

					//Vip状態
					_ActiveVip.SetActive(false);

					// Fever中状態
					_ActiveInFever.SetActive(false);
				}
			});

			bonus.OnStreamFever().Subscribe(x =>
			{
				isFever = x;

				// The timer is loaded only when fever starts; while VIP keeps the panel active
				// without fever, the countdown uses the last loaded value, floored at zero.
				if(x)
				{
					// 開始時間設定
					timer.Load(SaveManager.Instance.Bonus.BonusTicks);
				}

				streamUpdate.OnNext(Unit.Default);
			});

			// Holds the last displayed second count so the text is rewritten only when the
			// whole-second value changes; because it starts at 0, a first value of 0 is not
			// written.
			var old = 0;

			// 更新処理
			this.LateUpdateAsObservable().
			Where(_ => _Active.activeSelf).
			Select(_ => Mathf.Max(0, Mathf.FloorToInt(timer - TimeManager.Instance.NowTime))).
			// 前の値と同じ場合は更新しない
			Where(x => x != old).Do(x => old = x).
			Subscribe(x =>
			{
				// For example, 125 seconds gives 2 minutes and 5 seconds, shown as 02:05.
				var min = x / 60;
				var sec = x % 60;
				_TextSec.text = string.Format("{0:D2}:{1:D2}", min, sec);
			});

			// 決定音
			OnOpen().Subscribe(_ => PlaySeDecide());
			OnClose().Subscribe(_ => PlaySeDecide());

			// The null-conditional skips the subscription when AdVideo returns no stream.
			AdVideo.OnStream()?.Subscribe(x =>
			{
				// 更新
				isVideo = x;

				// 更新
				streamUpdate.OnNext(Unit.Default);
			}).AddTo(this);


			// VIPストリーム
			GameObject.FindWithTag("Vip").GetComponent<Vip>().OnStreamVip().Subscribe(x =>
			{
				// Each change redraws through the same handler, so the VIP state applies at once.
				isVip = x;

				// 更新
				streamUpdate.OnNext(Unit.Default);
			}).AddTo(this);

			// 更新
			streamUpdate.OnNext(Unit.Default);
		}
	}
}
