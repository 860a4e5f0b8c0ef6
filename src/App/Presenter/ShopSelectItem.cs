/*
 * Drives one skin entry in the shop. Set fills its state and visuals, and the owning Shop's
 * _ItemList lets SetUp reach every other entry. A click, throttled to one per 0.1 s, does nothing
 * for the skin in use and equips a released skin. A locked skin is bought and equipped when coins
 * suffice; otherwise the button shakes. Equipping clears the other entries and writes the coin
 * total and flags through SaveManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using UniRx;
using UniRx.Triggers;

using KoganeUnityLib;

using LansaNo.Core;
using LansaNo.App.Scene;
using LansaNo.App.Network;

using LansaNo.App.Manager;
using LansaNo.App.Action;

using SaveData = LansaNo.App.Manager.SaveManager.ShopData;

namespace LansaNo.App.Presenter {
    public class ShopSelectItem : MonoBehaviour {
        [SerializeField] private GameObject _Check;
        [SerializeField] private Text _TextCoin;
        [SerializeField] private Text _TextUse;
        [SerializeField] private Image _UseBg;
        [SerializeField] private Image _Chara;
        /// <summary>
        /// Indexed by state: 0 locked, 1 released but unused, 2 in use; it needs at least three
        /// sprites.
        /// </summary>
        [SerializeField] private List<Sprite> _UseImg;
        [SerializeField] private Button _Button;

        private const string NoSetText = "Use";
        private const string SetText = "Used";

        /// <summary>
        /// スキン番号
        /// </summary>
        public int _Index { get; private set; }

        /// <summary>
        /// スキンの解放コイン
        /// </summary>
        public int _SetCoin { get; private set; }

        /// <summary>
        /// スキンが使われているか
        /// </summary>
        public bool _IsSet { get; private set; }

        /// <summary>
        /// スキンが解放されているか
        /// </summary>
        public bool _IsReleased { get; private set; }

        /// <summary>
        /// ストアシーン
        /// </summary>
        private Shop _Shop;

        /// <summary>
        /// コイン足りない場合ボタンをパンチするTween
        /// </summary>
        private Tween _PunchTween;

        /// <summary>
        /// ボタンを押した時にパンチして元の位置に戻すための位置ベクトル
        /// </summary>
        private Vector2 _DefaultPositon;

        private void Start () {
            // Captured once so the shake can snap the button back to its resting place.
            _DefaultPositon = _Button.image.rectTransform.anchoredPosition;

            var onClickEvent = _Button.OnClickAsObservable ()
                .ThrottleFirst (TimeSpan.FromSeconds (0.1f))
                .Subscribe (_ => {
                    // 着用済み
                    if (_IsSet) return;

                    // 解放済み
                    if (_IsReleased) {
                        SetUp ();
                    }
                    else {
                        // Example: with 120 coins and a cost of 100 the balance becomes 20; with
                        // 80 coins the purchase fails and the button shakes.
                        if (SaveManager.Instance.Game.Coin >= _SetCoin) {
                            // 解放
                            SaveManager.Instance.Game.Coin -= _SetCoin;
                            SetUp ();
                        }
                        else {
                            // Killing the running shake fires its OnKill, which restores the
                            // default position before the new shake starts, so repeated presses do
                            // not drift.
                            _PunchTween?.Kill ();
                            // Shakes 30 units along x for 0.15 s with vibrato 25 and elasticity 1.
                            _PunchTween = _Button.image.rectTransform.DOPunchPosition (new Vector2 (30f, 0f), 0.15F, 25, 1).OnKill (() => {
                                _Button.image.rectTransform.anchoredPosition = _DefaultPositon;
                            });
                        }
                    }
                });
        }

        /// <summary>
        /// スキン適用
        /// </summary>
        private void SetUp () {
            _Button.image.rectTransform.DOPunchScale (new Vector2 (0.15f, 0.15f), 0.15F, 10, 1);

            _TextCoin.SetActive (false);
            _TextUse.SetActive (true);

            _Check.SetActive (true);
            _TextUse.text = SetText;
            _UseBg.sprite = _UseImg[2];
            // Every other entry clears its in-use state. SetDown only edits save data, so the Save
            // below persists those cleared flags together with this entry's.
            _Shop._ItemList.ForEach ((x, i) => {
                if (x._Index != _Index) {
                    x.SetDown ();
                }
            });

            _IsSet = true;
            _IsReleased = true;

            // Jsonのデータを保存
            var data = SaveManager.Instance.Game.Shop.Find (x => x.Index == _Index);
            data.IsReleased = true;
            data.IsSet = true;
            SaveManager.Instance.Save ();
        }

        /// <summary>
        /// 他のスキンを使用した時の解除
        /// </summary>
        public void SetDown () {
            _Check.SetActive (false);

            if (_IsSet) {
                // Changes the save data in memory only; SetUp calls Save after its loop.
                SaveManager.Instance.Game.Shop.Find (x => x.Index == _Index).IsSet = false;
                _IsSet = false;
                _UseBg.sprite = _UseImg[1];
                _TextUse.text = NoSetText;
            }
        }

        /// <summary>
        /// ショップのアイテム初期化
        /// </summary>
        public void Set (int index, Sprite sr, int setCoin, bool isSet, bool isReleased, Shop shop) {
            // Must be called before any click is handled, since SetUp reads _Shop.
            _Index = index;
            _SetCoin = setCoin;
            _IsSet = isSet;
            _IsReleased = isReleased;
            _Shop = shop;

            _Chara.sprite = sr;

            // チェックマーク初期状態を設定
            _Check.SetActive (isSet);

            // コイン使用オブジェクトを設定
            _TextCoin.SetActive (!isReleased);
            _TextUse.SetActive (isReleased);

            // A released skin shows the use label with sprite 2 if equipped, else sprite 1. A
            // locked one shows sprite 0 and its price as a negative number, so 100 becomes "-100".
            if (isReleased) {
                _UseBg.sprite = isSet ? _UseImg[2] : _UseImg[1];
                _TextUse.text = isSet ? SetText : NoSetText;
            }
            else {
                _UseBg.sprite = _UseImg[0];
                _TextCoin.text = $"-{setCoin}";
            }
        }
    }
}
