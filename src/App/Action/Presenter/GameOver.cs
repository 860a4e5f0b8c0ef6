/*
 * Runs the game-over popup. When it is opened with a popup param, it closes itself and shows the
 * Hint screen, and closing Hint reopens it. The hint, revive and share buttons are wired once in
 * Start. OnStream exposes a ReactiveProperty that is true while the screen is open and false after
 * it closes, tracked only once OnStream has created it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Ad;
using LansaNo.App.Action.Player;
using LansaNo.App.Manager;
using LansaNo.Core.UI;
using LansaNo.Utility;
using Action = System.Action;

/// <summary>
/// ゲームオーバー
/// </summary>
namespace LansaNo.App.Action.Presenter
{
	public class GameOver : UIBase, IObservableEx<bool>
	{
		[SerializeField] private Button _BtnHint;    //ヒントボタン
		[SerializeField] private Button _BtnRevive;    //複活ボタン
		[SerializeField] private bool _IsReviveBtn;    //複活ボタンが存在するかしないか
		[SerializeField] private Button _BtnShare;    //シェアボタン

		/// <summary>
		/// Shared by every GameOver instance. It counts param openings to space out interstitials.
		/// </summary>
		private static int _ShowCount;
		private static int _Index;
		private ReactiveProperty<bool> _StreamShow;

		/// <summary>
		/// 初期化メソッド
		/// </summary>
		private void Start()
		{
			// A game over (opened by the popup system, with a param) closes itself and opens the
			// hint screen first; closing the hint reopens this screen, which then stays open.
			OnOpen().Where(_ => _PopupParam != null).Subscribe(_ =>
			{
				Close();
				AdRectangle.Show();
				Hint._Type = Hint.Type.GameOver;
				UIManager.Instance.Show(typeof(Hint).Name).SetClose(() =>
				{
					Open();
				});
				PlaySeDecide();


				// With InterstitialGameOverCount 3, for example, the third, sixth and later
				// multiples show an interstitial.
				_ShowCount++;
				if (_ShowCount % Define.Ad.InterstitialGameOverCount == 0)
				{
					AdInterstitial.Show();
				}
			});
			// ヒントボタンイベント
			_BtnHint?.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ =>
				{
					Close();
					UIManager.Instance.Show(typeof(Hint).Name).SetClose(() =>
					{
						Open();
					});
					PlaySeDecide();
				});
			// Take(1) reveals the revive button on the first opening only. After a revive hides
			// it, the button is not shown again by this screen.
			OnOpen().Where(_ => _IsReviveBtn).Take(1).Subscribe(_ => _BtnRevive.gameObject.SetActive(true));
			// 複活ボタンイベント
			_BtnRevive?.OnClickAsObservable()
				.Where(_ => _IsReviveBtn)
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Subscribe(_ =>
				{
					Close();
					PlaySeDecide();
					// Looks for the Player two levels up the hierarchy. Each ?. skips the revive
					// when a parent or the Player is absent.
					transform.parent?.parent?.GetComponentInChildren<Player.Player>()?.Revive();
					_BtnRevive.gameObject.SetActive(false);
					AdRectangle.Hide();
				});
			// シェアボタン
			_BtnShare?.gameObject.SetActive(false);

			// _StreamShow exists only after OnStream has been called, so openings and closings
			// before that are not recorded.
			OnOpen().Where(_ => _StreamShow != null).Subscribe(_ => _StreamShow.Value = true);
			OnClose().Where(_ => _StreamShow != null).Subscribe(_ => _StreamShow.Value = false);

		}

		IObservable<bool> IObservableEx<bool>.OnStream()
		{
			return _StreamShow ?? (_StreamShow = new ReactiveProperty<bool>());
		}
	}
}
