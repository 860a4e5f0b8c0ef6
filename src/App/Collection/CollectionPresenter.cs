/*
 * Popup that shows one collection entry's name, description, image and voice, and lets the player
 * play the voice or share the image. The opener passes a Data object. When PCI was not ready at
 * that point, LoadStream supplies it later and its first value replaces the image and clip. Voice
 * playback sets SoundManager's IsPlayingVoice flag, and a per-frame watcher clears it when the
 * clip stops.
 */
namespace LansaNo.App.Collection
{
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;
    using LansaNo.App.Manager;
    using static LansaNo.App.Network.Api;
    using LansaNo.Core.UI;
    using LansaNo.Utility;

    /// <summary>
    /// 図鑑ポップアップ
    /// </summary>
    public class CollectionPresenter : UIBase
    {
        /// <summary>
        /// ポップアップに渡すデータ
        /// </summary>
        public class Data
        {
            /// <summary>
            /// 表示アイテム
            /// </summary>
            public PresentItem Item { get; set; }
            /// <summary>
            /// 表示アイテムデータ
            /// </summary>
            public PrefabCollectionItem PCI { get; set; }
            /// <summary>
            /// ロードストリーム
            /// </summary>
            public IObservable<PrefabCollectionItem> LoadStream { get; set; }

        }

        /// <summary>
        /// 名前表示
        /// </summary>
        [SerializeField]
        private Text _TextName;

        /// <summary>
        /// 説明文
        /// </summary>
        [SerializeField]
        private Text _TextDescription;

        /// <summary>
        /// 音声ボタン
        /// </summary>
        [SerializeField]
        private Button _BtnVoice;

        /// <summary>
        /// 共有ボタン
        /// </summary>
        [SerializeField]
        private Button _BtnShare;

        /// <summary>
        /// グッズ画像
        /// </summary>
        [SerializeField]
        private Image _GoodsItem;

        /// <summary>
        /// オーディオソース
        /// </summary>
        [SerializeField]
        private AudioSource _AudioSource;

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // Captured by the share handler, so sharing uses the got_it value from the most recent
            // open.
            bool isGot = false;
            OnOpen().Subscribe(_ =>
            {
                var param = _PopupParam.GetParam<Data>();
                _TextName.text = param.Item.name;
                _TextDescription.text = PresentAssetsUtil.GetDescription(param.Item.code);
                _BtnVoice.interactable = param.Item.IsVoice;
                _GoodsItem.sprite = param.PCI?.Sprite;
                _AudioSource.clip = param.PCI?.Audio;
                isGot = param.Item.got_it;

                // データが後からきたら
                if (param.LoadStream != null)
                {
                    // Only the first delivered value is used, and the subscription is tied to this
                    // object's lifetime.
                    param.LoadStream.Take(1).Subscribe(x =>
                    {
                        _GoodsItem.sprite = x?.Sprite;
                        _AudioSource.clip = x?.Audio;
                    }).AddTo(this);
                }
            });

            // 閉じる際に決定音鳴らす
            OnClose().Subscribe(_ =>
            {
                PlaySeDecide();
            });

            // 音声再生
            IDisposable dispose = null;
            _BtnVoice.OnClickAsObservable().Subscribe(_ =>
            {
                // A second tap cancels the watcher from the previous tap before restarting
                // playback, so only one watcher ever clears the flag.
                dispose?.Dispose();
                SoundManager.Instance.IsPlayingVoice = true;
                _AudioSource?.Play();

                // 終わるまで
                dispose = this.UpdateAsObservable().Where(__ => !_AudioSource.isPlaying).Subscribe(__ =>
                {
                    dispose?.Dispose();
                    SoundManager.Instance.IsPlayingVoice = false;
                }).AddTo(this);
            });

            // 画像共有
            _BtnShare.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                // Needs an object tagged Share carrying a Share component; passes the sprite shown
                // now, which may be the late-loaded one.
                GameObject.FindWithTag("Share").GetComponent<Share>().Goods(_GoodsItem.sprite, isGot);
            });
        }
    }
}
