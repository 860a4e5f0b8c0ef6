/*
 * Shows paged hint images for the current stage, taken from the Resources prefab
 * Hint/Stage{StageNo}. Each page starts locked and is unlocked by paying Define.HintSetCoin coins,
 * or by watching a video when coins fall short. Start keeps the page number, unlock flags and
 * video availability as locals captured by the handlers. Every change pushes streamPage, whose
 * handler redraws the page text, arrows, image and unlock button. The static _Type, set by the
 * caller before showing, decides whether opening pauses time and whether resume or retry is shown.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Ad;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core.UI;
using LansaNo.Utility;

/// <summary>
/// ヒント
/// </summary>
namespace LansaNo.App.Action.Presenter
{
    public class Hint : UIBase
    {
        /// <summary>
        /// ヘルプの種類
        /// </summary>
        public enum Type
        {
            Pause,                  //ポーズヘルプ
            GameOver,               //ゲームオーバー
        }

        public const int MaxPage = 3;

        /// <summary>
        /// ヘルプのタイプ
        /// </summary>
        public static Type _Type { get; set; }
        [SerializeField] private Text _TextPage;          //ページ数テキスト
        [SerializeField] private Button _BtnNext;          //次へボタン
        [SerializeField] private Button _BtnPrev;          //戻るボタン
        [SerializeField] private Button _BtnRelease;          // 開放ボタン
        [SerializeField] private Button _BtnResume;          //再開ボタン
        [SerializeField] private Button _BtnRetry;          //再挑戦ボタン
        [SerializeField] private Sprite[] _ReleaseImage; // 共有ボタンスプライト
        [SerializeField] private Text _TextReleaseCoin; // 開放コイン数
        [SerializeField] private Image _ImageHint;          //画像
        [SerializeField] private Animator _Anim;

        /// <summary>
        /// Serves both as the Firebase event name and as the PlayerPrefs key that records it was
        /// already logged.
        /// </summary>
        private const string Prefix = "retry_10";

        /// <summary>
        /// Reads and writes the saved coin total directly; a change persists only after
        /// SaveManager.Instance.Save().
        /// </summary>
        private int Coin
        {
            get => SaveManager.Instance.Game.Coin;
            set => SaveManager.Instance.Game.Coin = value;
        }

        private void Start()
        {
            // Shows the unlock cost as a negative amount.
            _TextReleaseCoin.text = $"-{Define.HintSetCoin}";

            int page = 1;
			int pageMax = 1;
			
			Stage stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
            int stageNo = stage.StageNo;
			// With no prefab for this stage, pageMax stays 1 and the unlock button stays hidden,
			// so only the locked sprite shows.
			HintPrefab prefab = Resources.Load<GameObject>($"Hint/Stage{stageNo}")?.GetComponent<HintPrefab>();

			if (prefab != null)
			{
				pageMax = prefab.Sprite.Count;
			}

			// 開けたかどうか判定　解放する毎に＋where
			// ステージ毎に都度初期化される
			bool[] isUnlocks = new bool[pageMax];
			// The sprite placed in the scene serves as the locked placeholder.
			Sprite lockSprite = _ImageHint.sprite;
			bool isLoadedVideo = false;

            Subject<Unit> streamPage = new Subject<Unit>();
            streamPage.Subscribe(_ =>
			{
			
				_TextPage.text = $"{page}/{pageMax}";
				// A single page hides both arrows, and the first and last pages hide the arrow
				// pointing past them.
				if (pageMax <= 1)
				{
					_BtnPrev.gameObject.SetActive(false); 
					_BtnNext.gameObject.SetActive(false);
				}
				else if (page <= 1)
				{
					_BtnPrev.gameObject.SetActive(false); _BtnNext.gameObject.SetActive(true);
				}
				else if (page >= pageMax)
				{
					_BtnPrev.gameObject.SetActive(true); _BtnNext.gameObject.SetActive(false);
				}
				else
				{
					_BtnPrev.gameObject.SetActive(true); _BtnNext.gameObject.SetActive(true);
				}

				// 範囲かどうか
				if (page - 1 < isUnlocks.Length && isUnlocks[page - 1] && prefab && prefab.Sprite.Count > 0)
				{
					// Shows the unlocked page's sprite, and Clamp keeps the index inside the
					// sprite list.
					_ImageHint.sprite = prefab.Sprite[Mathf.Clamp(page - 1, 0, prefab.Sprite.Count - 1)];
					// Converts the page number into the Sdk.Adbrix.Type member of equal value, so
					// page 2 maps to the member with value 2. Every redraw of an unlocked page
					// sends it again, including redraws caused by video availability.
					Sdk.Adbrix.Retention((Sdk.Adbrix.Type) Enum.ToObject(typeof(Sdk.Adbrix.Type), page),
						stage.LevelType, stage.LevelNo);
				}
				else
				{
					_ImageHint.sprite = lockSprite;
				}

				// 非表示かどうか 解放ボタン
				if (!isUnlocks[page - 1])
				{
					// On a locked page, the first sprite is used when coins cover the cost and the
					// second otherwise, and the cost text is hidden when coins fall short.
					_BtnRelease.image.sprite = Coin >= Define.HintSetCoin ? _ReleaseImage[0] : _ReleaseImage[1];
                    _TextReleaseCoin.gameObject.SetActive(Coin >= Define.HintSetCoin);
					_Anim.enabled = true;
				}
				_BtnRelease.gameObject.SetActive(!isUnlocks[page - 1] && prefab != null);
				// A locked page can be tapped when coins suffice, and otherwise only while a video
				// is loaded; an unlocked page never can.
				_BtnRelease.interactable = isUnlocks[page - 1] ? false : Coin >= Define.HintSetCoin ? true : isLoadedVideo;
			});
			streamPage.OnNext(Unit.Default);
            // HelpOnly or GameOver
            OnOpen().Subscribe(_ =>
			{
				// Only Pause-type hints stop time, but closing resumes it for both types.
				if (_Type == Type.Pause) TimeScaler.Pause();
				_BtnResume.gameObject.SetActive(_Type == Type.Pause);
				_BtnRetry.gameObject.SetActive(_Type == Type.GameOver);
			});
			// 終了時
			OnClose().Subscribe(_ =>
			{
				TimeScaler.Resume();
				PlaySeCancel();
			});
			// 再開ボタンイベント
			_BtnResume?.OnClickAsObservable()
				.Subscribe(_ =>
				{
                    Close();
				});
			// 開放ボタンイベント
			_BtnRelease?.OnClickAsObservable()
				.Subscribe(_ =>
				{
					void Act()
					{
						// Unlocks the page that is current when Act runs. On the video path, that
						// is the page at callback time.
						_BtnRelease.interactable = false;
						isUnlocks[page - 1] = true;
						_Anim.enabled = false;
						_Anim.transform.localScale = Vector3.one;
						streamPage.OnNext(Unit.Default);
					}
					if (Coin >= Define.HintSetCoin)
					{
						// Coins are taken after the unlock and saved at once; the video path
						// spends nothing.
						Act();
						Coin -= Define.HintSetCoin;
						SaveManager.Instance.Save();
					}
					else
					{
						AdVideo.Show(() => Act());
					}
				});
			// Each change in video availability redraws the page, so the unlock button follows it.
			AdVideo.OnStream()?.Subscribe(x =>
			{
				isLoadedVideo = x;
				streamPage.OnNext(Unit.Default);
			}).AddTo(this);

			// 次へ・戻るボタンイベント
			_BtnNext?.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    // Page moves stay within 1 to pageMax.
                    page = Mathf.Min(page + 1, pageMax);
                    streamPage.OnNext(Unit.Default);
					PlaySeDecide();
				});
            _BtnPrev?.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    page = Mathf.Max(page - 1, 1);
                    streamPage.OnNext(Unit.Default);
					PlaySeDecide();
				});
			// UnscaledTime makes the Animator ignore Time.timeScale.
			_Anim.updateMode = AnimatorUpdateMode.UnscaledTime;

		}

        #region パブリック

        /// <summary>
        /// リトライボタンクリック時
        /// </summary>
        public void OnRetry()
        {
            // The retry count is kept in the save. Once it reaches 10, the Firebase event is
            // logged a single time, guarded by the PlayerPrefs key.
            SaveManager.Instance.Game.GameOverRetry++;
            SaveManager.Instance.Save();
            if (SaveManager.Instance.Game.GameOverRetry >= 10 && !PlayerPrefs.HasKey(Prefix))
            {
                Analytics.Firebase.LogEvent(Prefix);
                PlayerPrefs.SetString(Prefix, Prefix);
                PlayerPrefs.Save();
            }
        }

        #endregion
    }
}
