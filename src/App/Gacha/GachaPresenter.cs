/*
 * Runs the draw sequence for the choices that GachaMenuPresenter emits: 0 starts the tutorial draw
 * and a positive count starts a server draw. The server callback pads the list with medals, starts
 * the asset loads, saves, and then starts the single or ten-draw coroutine. Both coroutines wait
 * for the loads and animator states, publish through five lazily created subjects, and finish by
 * re-enabling _BtnGachaRoot and emitting on OnFinishedGacha. Other components, such as
 * GachaResult10Item, subscribe through the On* methods; a subject that nobody requested stays null
 * and its ?.OnNext publishes are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Collection;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using static LansaNo.App.Network.Api;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Utility;

namespace LansaNo.App.Gacha
{
    public class GachaPresenter : MonoBehaviour
    {
        /// <summary>
        /// Seconds the ten-draw waits after starting the capsule actions before showing the result
        /// grid.
        /// </summary>
        private const float Gacha10Sec = 3f;

        [SerializeField]
        private GameObject _GachaMenuPresenter;
        [SerializeField]
        private Button _BtnGachaRoot;
        [SerializeField]
        private Image _ImageGoods;
        [SerializeField]
        private GameObject _Root;
        [SerializeField]
        private Sprite _RaphaelMedal;
        [SerializeField]
        private GameObject _Result10;
        [SerializeField]
        private GameObject _UI;

        private Subject<Unit> _StreamFinishedGacha;
        private Subject<CapsuleGacha.DataCapsule> _StreamCapsule;
        private Subject<CapsuleGacha.DataAction> _StreamCapsuleAction;
        private Subject<Rare> _StreamEffect;
        private Subject<GachaResult10Item.Data> _StreamResult10;

        /// <summary>
        /// Exchange count from the latest campaign; it stays 0 until one arrives, and 0 switches
        /// off the campaign check in StartGacha.
        /// </summary>
        private int _CampaignExchangeNum;

        // Start is called before the first frame update
        void Start()
        {
            // _GachaMenuPresenter must carry a component implementing IObservableEx<int>, and both
            // subscriptions below share its stream.
            var stream = _GachaMenuPresenter
                .GetComponent<IObservableEx<int>>()
                .OnStream();

            stream
                .Where(x => x == 0)
                .Subscribe(_ => StartGachaTutorial());

            stream
                .Where(x => x > 0)
                .Subscribe(x => StartGacha(x));

            // An object tagged Campaign with a Campaign component must exist when Start runs.
            GameObject.FindWithTag("Campaign")
                .GetComponent<Campaign>().OnStream()
                .Where(x => x != null && x.Campaign != null)
                .Subscribe(x =>
                {
                    _CampaignExchangeNum = x.Campaign.exchange_console.count;
                })
                .AddTo(this);
        }

        /// <summary>
        /// Medals always get the fixed medal sprite; for other items the sprite comes from the
        /// loaded prefab and is null while Item is unset.
        /// </summary>
        public Sprite GetGoodsSprite(CapsuleItem item)
        {
            if (item.IsMedal)
            {
                return this._RaphaelMedal;
            }
            return item?.Item?.Sprite;
        }

        /// <summary>
        /// ガチャを開始する
        /// </summary>
        /// <param name="times"></param>
        private void StartGacha(int times)
        {
            _BtnGachaRoot.enabled = false; // 多重起動防止
            // The callback gets the drawn capsule list, and everything up to the coroutine start
            // happens inside it.
            var stream = ApiManager.Instance.Gacha(times, (List<CapsuleItem> capsules) =>
                {
                    this._UI.SetActive(false);
                    this._Root.SetActive(true);

                    // A multi-draw short of items is filled with medals; for example, times 10
                    // with 7 capsules adds three medals at indices 7–9. A single draw is never
                    // padded, so capsules[0] needs the server to return at least one item.
                    if (times > 1 && times > capsules.Count)
                    {
                        for (var i = capsules.Count; i < times; i++)
                        {
                            var medal = new CapsuleItem();
                            medal.id = 0;
                            medal.code = Define.CodeMedal;
                            capsules.Add(medal);
                        }
                    }

                    foreach (CapsuleItem data in capsules)
                    {
                        if (!data.IsMedal)
                        {
                            if (! data.IsExchange) GachaUtility.AddNotAcceptedData(data);
                            
                            // Sets the campaign not-accepted flag when an exchange item is drawn
                            // and platinum tickets reach the campaign count; with a count of 5, 6
                            // tickets set it and 4 do not.
                            if(data.IsExchange && this._CampaignExchangeNum > 0)
                                if(SaveManager.Instance.Gacha.TicketPlatinum >= _CampaignExchangeNum)
                                    SaveManager.Instance.Campaign.IsNotAccepted = true;
                            // Loads run asynchronously and set data.Item on completion; the
                            // coroutines poll IsLoaded before reading any capsule.
                            Addressables.LoadAsset<GameObject>(data.code).Completed += op =>
                            {
                                if (op.Result)
                                {
                                    data.Item = op.Result.GetComponent<PrefabCollectionItem>();
                                }
                            };
                        }
                    }

                    // Saves after the not-accepted entries and the campaign flag are updated.
                    SaveManager.Instance.Save();

                    if (times == 1)
                    {
                        StartCoroutine(this.StartGachaOnce(capsules[0]));
                    }
                    else
                    {
                        StartCoroutine(this.StartGacha10(capsules));
                    }

                    this._Root.GetComponent<Animator>().SetBool("IsGacha10", times > 1);
                }
            );

            // Opens the connection state, which is closed only in the completion handler of the
            // Medal request, and that request is chained after the gacha request completes.
            ConnectionManager.Instance.BeginConnect();
            ConnectionManager.Instance
                .Connect(stream)
                .Take(1)
                .Subscribe(_ => {}, () =>
                {
                    ConnectionManager.Instance
                        .Connect(ApiManager.Instance.Medal())
                        .Take(1)
                        .Subscribe(_ => { }, () =>
                        {
                            ConnectionManager.Instance.EndConnect();
                        })
                        .AddTo(this);
                })
                .AddTo(this);
        }

        /// <summary>
        /// The tutorial draw skips the server and ticket use: it builds one fixed capsule with id
        /// -1 and reuses the single-draw coroutine.
        /// </summary>
        private void StartGachaTutorial()
        {
            this._UI.SetActive(false);
            _BtnGachaRoot.enabled = false; // 多重起動防止
            this._Root.SetActive(true);

            var capsule = new CapsuleItem
            {
                code = Define.FixedVoiceImageCode,
                id = -1,
            };
            capsule.name = PresentAssetsUtil.GetName(capsule.code);

            Addressables.LoadAsset<GameObject>(capsule.code).Completed += op =>
            {
                if (op.Result)
                {
                    capsule.Item = op.Result.GetComponent<PrefabCollectionItem>();
                }
            };
            this._Root.GetComponent<Animator>().SetBool("IsGacha10", false);
            StartCoroutine(this.StartGachaOnce(capsule));
        }

        /// <summary>
        /// Single-draw steps: wait for the asset, then publish the capsule. Wait for the CapsuleOut
        /// and Effect states, publish the rarity effect and wait for a mouse release. Then show the
        /// result popup, hide _Root a frame later and wait until the popup's close callback runs.
        /// </summary>
        private IEnumerator StartGachaOnce(CapsuleItem capsule)
        {
            while (!capsule.IsLoaded)
            {
                yield return null;
            }
            
            var rare = Define.GetRare(capsule);
            this._ImageGoods.sprite = this.GetGoodsSprite(capsule);
            this._ImageGoods.SetNativeSize();
            PrefabSprite capsuleSprite = Resources.Load<GameObject>($"Gacha/Capsule{rare}").GetComponent<PrefabSprite>();
            // Index -1 is used for the single capsule; the ten-draw uses 0 upward.
            this._StreamCapsule?.OnNext(new CapsuleGacha.DataCapsule(-1, capsuleSprite));

            Animator anim = this._Root.GetComponent<Animator>();
            var trigger = anim.GetBehaviour<ObservableStateMachineTrigger>();

            // カプセルが出現するまで待機
            yield return trigger
                .OnStateEnterAsObservable()
                .Where(x => x.StateInfo.IsName("CapsuleOut"))
                .Take(1)
                .ToYieldInstruction();

            // エフェクトを発生させるまで待機
            yield return trigger
                .OnStateEnterAsObservable()
                .Where(x => x.StateInfo.IsName("Effect"))
                .Take(1)
                .ToYieldInstruction();

            // The effect is emitted only after the animator enters Effect, so it follows the
            // capsule animation.
            this._StreamEffect?.OnNext(Define.GetRare(capsule));

            // エフェクト表示後、タップされるまで待機
            yield return this
                .UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonUp(0))
                .Take(1)
                .ToYieldInstruction();

            // 獲得物を表示
            bool isNext = false;
            PopupParam param = new PopupParam();
            param.SetParam(capsule);
            param.SetClose(() => isNext = true);
            UIManager.Instance.Show(nameof(GachaResultPopup), param);
            
            yield return null;

            // Hiding happens one frame after the popup is requested.
            this._Root.SetActive(false);

            // ポップアップ表示後、タップされるまで待機
            while (!isNext)
            {
                yield return null;
            }

            this._UI.SetActive(true);

            // 履歴へ追加
            GachaUtility.RegisteredGotPresent(capsule);

            _BtnGachaRoot.enabled = true; // ガチャ画面へ戻る
            // Rare.Max follows every draw's end, here and in the ten-draw.
            this._StreamEffect?.OnNext(Rare.Max);
            this._StreamFinishedGacha?.OnNext(Unit.Default);
        }

        /// <summary>
        /// Ten-draw steps: publish every capsule, wait for the Gacha10 animation and the staggered
        /// capsule actions, then fill the result grid and show the highest rarity's effect. After a
        /// tap, it shows one popup per item above Rare1, highest rarity first.
        /// </summary>
        private IEnumerator StartGacha10(List<CapsuleItem> capsules)
        {
            while (capsules.Any(x => !x.IsLoaded))
            {
                yield return null;
            }

            // 出現するカプセルのプレハブへ情報を咲いておく
            for (var i = 0; i < capsules.Count; i++)
            {
                var capsuleRare = Define.GetRare(capsules[i]);
                // Each pass overwrites _ImageGoods.sprite, so it ends holding the last capsule's
                // sprite.
                this._ImageGoods.sprite = this.GetGoodsSprite(capsules[i]);
                PrefabSprite capsuleSprite = Resources.Load<GameObject>($"Gacha/Capsule{capsuleRare}").GetComponent<PrefabSprite>();
                this._StreamCapsule?.OnNext(new CapsuleGacha.DataCapsule(i, capsuleSprite));
            }

            // normalizedTime >= 1 means the Gacha10 state has played through once.
            Animator anim = this._Root.GetComponent<Animator>();
            var trigger = anim.GetBehaviour<ObservableStateMachineTrigger>();

            // カプセルが出現するまで待機
            yield return trigger
                .OnStateUpdateAsObservable()
                .Where(x => x.StateInfo.IsName("Gacha10") && x.StateInfo.normalizedTime >= 1f)
                .Take(1)
                .ToYieldInstruction();

            // Always sends ten actions with delays of 0.25 s times the index (0, 0.25 … 2.25 s),
            // whatever the capsule count. This publish has no null check, so OnStreamCapsuleAction
            // must have been called first.
            Enumerable.Range(0, 10).ToList().ForEach(x => this._StreamCapsuleAction.OnNext(new CapsuleGacha.DataAction(x, 0.25f * x)));

            // Waits 3 s, longer than the last 2.25 s delay.
            yield return Observable.ReturnUnit()
                .Delay(TimeSpan.FromSeconds(Gacha10Sec))
                .Take(1)
                .ToYieldInstruction()
                .AddTo(this);

            this._Result10.SetActive(true);
            anim.SetTrigger("IsNext");

            var rare = Rare.Rare1;
            // Publishes each result with its list index for the grid cells while tracking the
            // highest rarity; for rarities Rare1, Rare3 and Rare2, rare ends as Rare3.
            capsules.ForEach(x =>
            {
                this._StreamResult10.OnNext(new GachaResult10Item.Data(capsules.IndexOf(x), x));

                if (Define.GetRare(x) > rare)
                {
                    rare = Define.GetRare(x);
                }
            });

            // An all-Rare1 result plays no effect.
            if (rare > Rare.Rare1)
            {
                this._StreamEffect?.OnNext(rare);
            }

            // エフェクト表示後、タップされるまで待機
            yield return this
                .UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonUp(0))
                .Take(1)
                .ToYieldInstruction();

            this._StreamEffect?.OnNext(Rare.Max);

            // 獲得物を表示
            capsules.Sort((a, b) => Define.GetRare(b) - Define.GetRare(a));
            // The list was just sorted by descending enum value (b minus a), so popups go from
            // highest rarity down, and registration follows that sorted order.
            foreach (CapsuleItem data in capsules)
            {
                // Lowest-rarity items get no popup; every item is passed to RegisteredGotPresent,
                // as in the single draw.
                if (Define.GetRare(data) != Rare.Rare1)
                {
                    bool isNext = false;
                    PopupParam param = new PopupParam();
                    param.SetParam(data);
                    param.SetClose(() => isNext = true);
                    UIManager.Instance.Show(nameof(GachaResultPopup), param);

                    // _Root is hidden one frame after the first popup is shown; later popups find
                    // it inactive and skip this.
                    if (this._Root.activeSelf)
                    {
                        yield return null;
                        this._Root.SetActive(false);
                    }

                    // ポップアップ表示後、タップされるまで待機
                    while (!isNext)
                    {
                        yield return null;
                    }
                }

                // 履歴へ追加
                GachaUtility.RegisteredGotPresent(data);
            }

            // Restores the menu UI and hides the grid, even when no popup was shown.
            this._Root.SetActive(false);
            this._UI.SetActive(true);
            this._Result10.SetActive(false);

            _BtnGachaRoot.enabled = true; // ガチャ画面へ戻る
            // ガチャ終了
            this._StreamEffect?.OnNext(Rare.Max);
            this._StreamFinishedGacha?.OnNext(Unit.Default);
        }

        public IObservable<Unit> OnFinishedGacha()
        {
            // Each On* method creates its subject on first call and returns the same subject
            // afterwards.
            return this._StreamFinishedGacha ?? (this._StreamFinishedGacha = new Subject<Unit>());
        }

        public IObservable<CapsuleGacha.DataCapsule> OnStreamCapsule()
        {
            return this._StreamCapsule ?? (this._StreamCapsule = new Subject<CapsuleGacha.DataCapsule>());
        }

        public IObservable<CapsuleGacha.DataAction> OnStreamCapsuleAction()
        {
            return this._StreamCapsuleAction ?? (this._StreamCapsuleAction = new Subject<CapsuleGacha.DataAction>());
        }

        public IObservable<Rare> OnStreamEffect()
        {
            return this._StreamEffect ?? (this._StreamEffect = new Subject<Rare>());
        }

        public IObservable<GachaResult10Item.Data> OnStreamResult10()
        {
            return this._StreamResult10 ?? (this._StreamResult10 = new Subject<GachaResult10Item.Data>());
        }
    }
}
