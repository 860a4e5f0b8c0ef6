/*
 * Game-side PopupSystem that opens named popups. Game over and game clear appear after a
 * one-second delay and play their sounds at once; the review prompt goes through a zero-second
 * Delay. Each delayed Show is tied to the caller with AddTo, so destroying that parent first
 * cancels the popup.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using LansaNo.App.Action.Presenter;
using LansaNo.Core.UI;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// UI管理
    /// </summary>
    [DisallowMultipleComponent]
    public class UIManager : PopupSystem
    {
        /// <summary>
        /// 取得
        /// </summary>
        public new static UIManager Instance
        {
            // Casts the PopupSystem singleton; a second UIManager destroys itself in Awake, so
            // this cast finds the one that stays.
            get { return (UIManager) Core.Singleton<PopupSystem>.Instance; }
        }

        /// <summary>
        /// 起床時
        /// </summary>
        void Awake()
        {
            // Keeps a single manager: any other instance destroys its GameObject and stops there.
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// 開始時
        /// </summary>
        void Start()
        {
        }

        /// <summary>
        /// インスペクタからUI表示
        /// </summary>
        /// <param name="nameUI">名前</param>
        public void ShowFromInspector(string nameUI)
        {
            // Takes a single string argument so that an event set up in the Inspector can call
            // Show.
            Show(nameUI);
        }

        /// <summary>
        /// ゲームオーバー画面
        /// </summary>
        /// <param name="parent">親</param>
        public void ShowGameOver(MonoBehaviour parent)
        {
            Observable.ReturnUnit().Delay(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                Show(nameof(GameOver));
            }).AddTo(parent);
            // The sounds play at once, a second before the screen appears, even if the delayed
            // Show is later cancelled.
            SoundManager.Instance.PlaySe(SoundManager.Se.Die);
            SoundManager.Instance.PlaySe(SoundManager.Se.VcGameover1);
        }

        /// <summary>
        /// ゲームクリア画面
        /// </summary>
        /// <param name="parent">親</param>
        public void ShowGameClear(MonoBehaviour parent)
        {
            Observable.ReturnUnit().Delay(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                Show(nameof(GameClear));
            }).AddTo(parent);
            // The clear BGM uses a 0.5 s fade instead of the default 1 s.
            SoundManager.Instance.PlayBgm(SoundManager.Bgm.Clear, 0.5f);
            SoundManager.Instance.PlaySe(SoundManager.Se.VcClear1);
        }

        /// <summary>
        /// レビュー誘導
        /// </summary>
        /// <param name="parent">親</param>
        public void ShowReview(MonoBehaviour parent)
        {
            Observable.ReturnUnit().Delay(System.TimeSpan.FromSeconds(0)).Subscribe(_ =>
            {
                Show(nameof(Review));
            }).AddTo(parent);
        }
    }
}
