/*
 * Shows one collection entry as locked, unlocked or empty, and opens the collection popup for it.
 * Start picks the state from Item, which must be assigned before Start runs. For unlocked entries
 * it starts an Addressables load keyed by the item code. Load fills _Data and the sprite, and
 * pushes the data into _LoadStream when a popup was opened before loading finished. Button clicks
 * and OpenForce both feed _OpenStream, whose one subscriber builds the popup parameters.
 */
namespace LansaNo.App.Collection
{
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.UI;
    using LansaNo.App.Manager;
    using static LansaNo.App.Network.Api;
    using UnityEngine.AddressableAssets;
    using System;
    using LansaNo.Core.UI;

    /// <summary>
    /// 図鑑アイテム
    /// </summary>
    public class CollectionItem : MonoBehaviour
    {
        private Subject<Unit> _OpenStream = new Subject<Unit>();

        /// <summary>
        /// 未獲得の表示
        /// </summary>
        [SerializeField]
        private GameObject _Lock;

        /// <summary>
        /// 獲得済みの表示
        /// </summary>
        [SerializeField]
        private GameObject _Unlock;

        /// <summary>
        /// からっぽの表示
        /// </summary>
        [SerializeField]
        private GameObject _Empty;

        /// <summary>
        /// 表示用
        /// </summary>
        [SerializeField]
        private Image _Item;

        /// <summary>
        /// プレハブデータ
        /// </summary>
        private PrefabCollectionItem _Data;

        /// <summary>
        /// ロードストリーム
        /// </summary>
        private Subject<PrefabCollectionItem> _LoadStream;

        /// <summary>
        /// 表示アイテム
        /// </summary>
        public PresentItem Item { get; set; }

        /// <summary>
        /// 開始した時
        /// </summary>
        private void Start()
        {
            _Lock.SetActive(false);
            _Unlock.SetActive(false);
            _Empty.SetActive(false);

            // Goods entries are always shown unlocked and loaded; the empty overlay is layered on
            // top of the unlocked view rather than replacing it.
            if (Item.IsGoods)
            {
                _Unlock.SetActive(true);
                _Item.enabled = false;
                Load(Item.code??"");
                if (Item.empty)
                {
                    _Empty.SetActive(true);
                }
            }
            else if (Item.got_it || Gacha.Define.FixedVoiceImageCode.Equals(Item.code))
            {
                _Unlock.SetActive(true);
                _Item.enabled = false;
                Load(Item.code??"");
            }
            else if(Item.empty)
            {
                _Empty.SetActive(true);
            }
            else
            {
                _Lock.SetActive(true);
            }

            _OpenStream.Subscribe(_ =>
            {
                var param = new PopupParam();
                param.SetParam(new CollectionPresenter.Data()
                {
                    Item = Item,
                    PCI = _Data,
                    LoadStream = _Data==null? _LoadStream = new Subject<PrefabCollectionItem>() : null,
                });
                UIManager.Instance.Show(nameof(CollectionPresenter), param);
                SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
            });

            // Clicks open the popup only after a sprite has loaded, because _Item.enabled stays
            // false until Load finds one.
            _Unlock.GetComponent<Button>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Where(_ => _Item.enabled).Subscribe(_ =>
            {
                _OpenStream.OnNext(Unit.Default);
            });
        }

        /// <summary>
        /// データ読み込み
        /// </summary>
        /// <param name="code"></param>
        private void Load(string code)
        {
            Addressables.LoadAsset<GameObject>(code).Completed += op =>
            {
                // The loaded asset is released with this item.
                this.OnDestroyAsObservable().Subscribe(_ => Addressables.Release(op));
                // Skips the update when the asset failed to load or this item's image was
                // destroyed before completion.
                if (op.Result && _Item!=null)
                {
                    _Data = op.Result.GetComponent<PrefabCollectionItem>();
                    _Item.sprite = _Data?.Sprite;
                    _Item.enabled = _Item.sprite != null;

                    _LoadStream?.OnNext(_Data);
                }
            };
        }

        /// <summary>
        /// 強制的に開く
        /// </summary>
        public void OpenForce()
        {
            // Bypasses the loaded-sprite check, so the popup may open with no data and receive it
            // through _LoadStream.
            _OpenStream.OnNext(Unit.Default);
        }
    }
}
