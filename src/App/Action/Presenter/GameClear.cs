/*
 * Drives the stage-clear screen. Start reads the current stage from the Stage-tagged object and
 * uses DataStage.Order to work out which later stages to unlock and which stage comes next. It
 * then wires the next, roulette and shop buttons. The saving, ad and Sdk.Adbrix work runs on every
 * opening through OnOpen. Only after saving does it push a Unit to the subject handed out by
 * OnStream, so listeners hear of a clear once it is stored. The static _ShowCount is shared by
 * every GameClear instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using KoganeUnityLib;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Ad;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Data;
using LansaNo.Utility;
using Action = System.Action;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// ゲームクリア
/// </summary>
namespace LansaNo.App.Action.Presenter
{
	public class GameClear : UIBase, IObservableDefault
	{
		[SerializeField] private Button _BtnNext;    //次ステージボタン
		[SerializeField] private Button _BtnShare;   //シェアボタン
		[SerializeField] private Button _BtnRoulette;   //ルーレットボタン
		[SerializeField] private Button _BtnShop;   //ショップボタン
		[SerializeField] private Sprite _BtnRouletteSprite;

		/// <summary>
		/// Counts openings at levels where Define.DisableAdInterstitial returns true. It sets how
		/// often interstitials appear and when ShowReview is offered.
		/// </summary>
		private static int _ShowCount;
		private Subject<Unit> _StreamOpen;
		/// <summary>The one watch of the video's availability on the roulette button, ended with this screen.</summary>
		private readonly SerialDisposable _StreamAdVideo = new SerialDisposable();

		[SerializeField] private List<Image> _StarCoin;
		[SerializeField] private Sprite _StarCoinSprite;

		/// <summary>
		/// 初期化メソッド
		/// </summary>
		private void Start()
		{
			// Set only while the roulette has never been used, so the first press can restore the
			// button's own sprite; otherwise it stays null.
			Sprite defaultRouletteSprite = null;
			_StreamAdVideo.AddTo(this);

			Stage stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
			Hub hub = GameObject.FindWithTag("Canvas/Hud").GetComponent<Hub>();
			int stageNo = stage.StageNo;
			int levelNo = stage.LevelNo;
			Stage.Level levelType = stage.LevelType;
			DataStage dataStage = Singleton<DataManager>.Instance._DataStage;
			// Takes the top LevelNo from the last Order entry of this level type. That only holds
			// while Order lists each type's entries in ascending LevelNo.
			int maxLevelNo = dataStage.Order.FindLast(x => x.Level.Equals(levelType)).LevelNo;
			List<int> releaseNo = new List<int>();
			if (levelType != Stage.Level.DEBUG)
			{
				// Collects the StageNo of up to Define.ClearReleaseStageCount following levels in
				// this type. For example, a count of 2 at level 5 checks levels 6 and 7 and skips
				// any that do not exist. Debug stages unlock nothing.
				for (int i = 1; i <= Define.ClearReleaseStageCount; i++)
				{
					if (dataStage.Order.FindAll(x => x.Level.Equals(levelType)).Exists(x => x.LevelNo.Equals(levelNo + i)))
					{
						int no = dataStage.Order.FindAll(x => x.Level.Equals(levelType)).Find(x => x.LevelNo.Equals(levelNo + i)).StageNo;
						releaseNo.Add(no);
					}
				}
			}
			int nextStageNo = 0;
			Stage.Level nextLevel = levelType;
			int nextLevelNo = levelNo + 1;
			// Inside a level type, the next stage is simply the entry with levelNo + 1.
			if (levelNo < maxLevelNo)
			{
				nextStageNo = dataStage.Order.FindAll(x => x.Level.Equals(levelType)).Find(x => x.LevelNo.Equals(nextLevelNo)).StageNo;
			}
			else
			{
				// After the last level, play moves to level 1 of the next type, and the type's int
				// value wraps from Stage.MaxLevelNum back to 1. For example, with MaxLevelNum 3,
				// type 3 goes to type 1. Debug stages stay in their own type.
				if (levelType != Stage.Level.DEBUG)
				{
					int index = (int)levelType;
					index = index >= Stage.MaxLevelNum ? 1 : (index + 1);
					nextLevel = (Stage.Level)Enum.ToObject(typeof(Stage.Level), index);
				}
				nextLevelNo = 1;
				nextStageNo = dataStage.Order.FindAll(x => x.Level.Equals(nextLevel)).Find(x => x.LevelNo.Equals(nextLevelNo)).StageNo;
				// After the last level of Stage.LastLevel there is no further type to move to, so
				// the next button is disabled.
				_BtnNext.interactable = levelType.Equals(Stage.LastLevel) ? false : true;
			}
			// Changes scene once, and only for a positive stage number.
			_BtnNext?.OnClickAsObservable()
				.Where(_ => nextStageNo > 0)
				.Take(1)
				.Subscribe(_ =>
				{
					Sdk.Adbrix.FirstTimeExperience(Sdk.Adbrix.Type.Select, nextLevel, nextLevelNo);
					Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Select, nextLevel, nextLevelNo);
					Core.Singleton<SceneManager>.Instance.Change($"Stage{nextStageNo}", true);
				});

			// Until the roulette has been used once, the button shows _BtnRouletteSprite in place
			// of its own sprite.
			if (!SaveManager.Instance.Config.IsRoulette)
			{
				defaultRouletteSprite = _BtnRoulette.image.sprite;
				_BtnRoulette.image.sprite = _BtnRouletteSprite;
			}
			// ThrottleFirst drops presses that come within 0.1 s of an accepted one. The first use
			// is free and sets and saves Config.IsRoulette; later uses run Act only as the
			// AdVideo.Show callback.
			_BtnRoulette.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
				void Act()
				{
					// The button stays disabled while the roulette is up. When it closes,
					// interactable follows AdVideo.OnStream again, and assigning to the
					// SerialDisposable ends the previous watch.
					_BtnRoulette.interactable = false;
					AdRectangle.Hide();
					Scene.Roulette.Show(() =>
					{
						_StreamAdVideo.Disposable = AdVideo.OnStream().Subscribe(x => _BtnRoulette.interactable = x);
						AdRectangle.Show();
					});		
				}
				if (!SaveManager.Instance.Config.IsRoulette)
				{
					Act();
					if (defaultRouletteSprite != null) _BtnRoulette.image.sprite = defaultRouletteSprite;
					SaveManager.Instance.Config.IsRoulette = true;
					SaveManager.Instance.Save();
				}
				else
				{
					AdVideo.Show(() => Act());
				}
			});

			_BtnShop.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
			{
				Core.Singleton<SceneManager>.Instance.Change(nameof(Scene.Shop), false);
			});


			// On each opening it stores the star coins and moves the Hub's home and retry buttons
			// into this screen, drawn on top. It then counts toward an interstitial: with
			// InterstitialGameClearCount 3, every third counted clear shows one.
			OnOpen().Subscribe(_ =>
			{
				stage.SaveGetStarCoin();
				_StreamAdVideo.Disposable = AdVideo.OnStream().Subscribe(x => _BtnRoulette.interactable = x);
				hub._BtnHome.SetParent(gameObject);
				hub._BtnRetry.SetParent(gameObject);
				hub._BtnHome.transform.SetAsLastSibling();
				hub._BtnRetry.transform.SetAsLastSibling();

				if (Define.DisableAdInterstitial(levelNo))
				{
					_ShowCount++;
					if (_ShowCount % Define.Ad.InterstitialGameClearCount == 0)
					{
						AdInterstitial.Show();
					}
				}
				// IsReview is set here, so the prompt appears only once, and it is persisted by
				// the Save call below.
				if (_ShowCount >= Define.ReviewClearCount && !SaveManager.Instance.Config.IsReview)
				{
					UIManager.Instance?.ShowReview(this);
					SaveManager.Instance.Config.IsReview = true;
				}
				// セーブ
				SaveManager.Instance.Game.StartPlayStageNo = nextStageNo;
				List<SaveManager.StageData> save = SaveManager.Instance.Game.Stage;
				// The save list is indexed by StageNo directly, so it must hold an entry at every
				// stage number used, including the released ones.
				save[stageNo].IsClear = true;
				save[stageNo].CheckPointNo = 0;

				releaseNo.ForEach(x => { save[x].IsRelease = true; });
				SaveManager.Instance.Save();
				_StreamOpen?.OnNext(Unit.Default);

				Sdk.Adbrix.FirstTimeExperience(Sdk.Adbrix.Type.Clear, levelType, levelNo);
				Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Clear, levelType, levelNo);
				AdRectangle.Show();
			});
			_BtnShare?.gameObject.SetActive(false);
		}

		/// <summary>
		/// Creates the subject lazily on first call. A Subject does not replay, so a caller only
		/// hears of clears that happen after it subscribes.
		/// </summary>
		IObservable<Unit> IObservableDefault.OnStream()
		{
			return _StreamOpen ?? (_StreamOpen = new Subject<Unit>());
		}
	}
}
