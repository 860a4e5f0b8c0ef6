/*
 * Drives the title screen. Start wires the shop, start, level and debug buttons to scene changes
 * guarded by a shared transition flag, shows per-level clear counts, and keeps the coin label and
 * BGM current. Init starts the Run coroutine, which handles gacha goods not yet accepted. It
 * cancels expired ones through the API one at a time, then shows popups for expired and
 * soon-to-expire items before switching to the Gacha scene. Run ends with a one-time version check
 * whose result may show a notice or an update prompt that links to the platform's store.
 */
namespace LansaNo.App.Scene
{
    using Manager;
    using Network;
    using System.Collections;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Data;
    using LansaNo.Ad;
    using System;
    using LansaNo.App.Action;
    using LansaNo.App.Presenter;
    using LansaNo.Core.UI;
    using LansaNo.Core;

    public class Top : Base
    {
        [SerializeField]
        private Button _BtnStart;

        [SerializeField]
        private Button _BtnDebug;

        [SerializeField]
        private Button _BtnDeleteData;

        [SerializeField]
        private Button _BtnReleaseStage;

        [SerializeField]
        private Button _BtnStage;

        [SerializeField]
        private Button _BtnShop;

        [SerializeField]
        private Button[] _BtnLevel;

        [SerializeField]
        private Text _TextCoin;

        /// <summary>
        /// 初期
        /// </summary>
        private static bool _IsInit = false;

        /// <summary>
        /// 開始
        /// </summary>
        private void Start()
        {
            // 遷移のフラグ
            bool isTransition = false;
            // isTransition is reset when the scene manager reports a change to Top, so the buttons
            // work again after returning to this scene.
            Core.Singleton<SceneManager>.Instance.OnChangeScene().Where(x => x.Name.Equals(nameof(Top))).Do(_ =>
            {
                isTransition = false;
            }).Subscribe(_ => {
                // BGM
                SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Top);
            }).AddTo(this);


            // 持ってるコインをテキスト反映
            SaveManager.Instance.Game.ObserveEveryValueChanged(x => x.Coin).RepeatUntilDestroy(this).Subscribe(_ =>
            {
                _TextCoin.text = string.Format("{0}", SaveManager.Instance.Game.Coin);
            });

            SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Top);

            // Sets the transition lock before requesting the scene change, so any later tap is
            // filtered out by the button handlers.
            UnityAction<Type> transition = type =>
            {
                isTransition = true;
                Core.Singleton<SceneManager>.Instance.Change(type.Name);
                PlaySe();
            };

            var save = SaveManager.Instance.Game;

            // ショップ
            // ThrottleFirst of 0.1 s drops double taps; the lock then blocks taps during the scene
            // change.
            _BtnShop?.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_ => !isTransition).Subscribe(_ =>
            {
                transition(typeof(Shop));
            });

            // The start button leads to Menu, the hub of the gacha, the bonus and the collection.
            _BtnStart?.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_ => !isTransition).Subscribe(_ =>
            {
                transition(typeof(Menu));
            });

            // メイン画面へ
            for (int i = 0; i < _BtnLevel.Length; i++)
            {
                // Button index i maps to Level value i+1, so the first button is EASY and the
                // fourth NIGHTMARE; DEBUG is never reached here.
                var level = (Stage.Level)Enum.ToObject(typeof(Stage.Level), i + 1);
                var textNum = _BtnLevel[i].transform.Find("Icon/TextNum").GetComponent<Text>();
                // The label is the enum name, for example "HARD".
                _BtnLevel[i].transform.Find("TextLevel").GetComponent<Text>().text = string.Format("{0}",level);

                var list = Core.Singleton<DataManager>.Instance._DataStage.Order.FindAll(x => x.Level.Equals(level));

                int clear = 0;
                foreach (var item in list)
                {
                    var stageNo = item.StageNo;
                    if (save.Stage[stageNo].IsClear)
                    {
                        clear++;
                    }
                }
                // Shows cleared versus total stages for this level, for example "3 / 10" when
                // three of its ten stages are cleared.
                textNum.text = string.Format("{0} / {1}", clear, list.Count);
                _BtnLevel[i].OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_ => !isTransition).Subscribe(_ =>
                {
                    // Stores the chosen level for the Select scene before the scene change.
                    Select.ChangeLevel(level);
                    transition(typeof(Select));
                });
            }

            // デバッグ用
            _BtnDeleteData?.OnClickAsObservable().Subscribe(_ =>
            {
                // Erases both the save and every PlayerPrefs key and then quits, so the next
                // launch starts from a fresh state.
                SaveManager.Instance.DeleteData();
                PlayerPrefs.DeleteAll();
                Application.Quit();
            });
            _BtnReleaseStage?.OnClickAsObservable().Subscribe(_ =>
            {
                Core.Singleton<DataManager>.Instance._DataStage.Order.ForEach(x =>
                {
                    // Unlocks every stage listed in the order table; the save is written before
                    // quitting so the change survives a restart.
                    SaveManager.Instance.Game.Stage[x.StageNo].IsRelease = true;
                });

                SaveManager.Instance.Save();
                Application.Quit();
            });
            _BtnDebug.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_=>!isTransition).Subscribe(_ =>
            {
                Select.ChangeLevel(Stage.Level.DEBUG);
                transition(typeof(Select));
            });


            Ad.AdRectangle.Hide();
            // The debug button is wired above but hidden here, so its handler only fires if
            // something makes it active again.
            _BtnDebug.gameObject.SetActive(false);
        }

        protected override void Init()
        {
            base.Init();
            // Run starts from Init, after the base initialization.
            StartCoroutine(Run());
        }

        /// <summary>
        /// 初回起動時動作
        /// </summary>
        /// <returns></returns>
        private IEnumerator Run()
        {
            #region 消費期限切れのガチャアイテムを譲渡
            // The flag is read before it is set, so the campaign check below happens only on a run
            // where IsOnceRun was still false.
            bool isOnceRun = Config.IsOnceRun;
            Config.IsOnceRun = true;
            // Waits one frame before checking the save data.
            yield return null;

            if (!isOnceRun && SaveManager.Instance.Campaign.IsNotAccepted)
            {
                Config.IsShowGameCampaign = true;
            }

            // Entered when there is at least one unaccepted gacha item or the campaign notice is
            // due.
            if (SaveManager.Instance.Gacha.NotAccepted.Count > 0 || Config.IsShowGameCampaign)
            {
                bool isTimeOver = false;
                bool isInTime = false;
                float now = Core.Singleton<TimeManager>.Instance.NowTime;

                // 譲渡アイテムがあるなら消費期限のタイムオーバーと消費期限切れが近づいてるか確認させる
                for (int i = 0; i < SaveManager.Instance.Gacha.NotAccepted.Count; i++)
                {
                    var item = SaveManager.Instance.Gacha.NotAccepted[i];
                    // Items still within their time are only flagged for the reminder popup; only
                    // expired ones are cancelled.
                    if (item.IsInTime(now))
                    {
                        isInTime = true;
                        continue;
                    }
                    else
                    {
                        isTimeOver = true;
                    }

                    bool isNext = false;
                    // 譲渡結果：受け渡し
                    Core.Singleton<ConnectionManager>.Instance.BeginConnect();
                    Core.Singleton<ConnectionManager>.Instance.Connect(Core.Singleton<ApiManager>.Instance.CancelGoods(item.Id))
                        .Take(1)
                        .Subscribe(_ => {}, () =>
                        {
                            isNext = true;
                            SaveManager.Instance.Gacha.NotAccepted.Remove(item);
                            Core.Singleton<ConnectionManager>.Instance.EndConnect();
                            // Removing the item shifts the rest down one place, and i-- makes the
                            // loop's i++ revisit the same index: with [A expired, B], A is removed
                            // at i=0, i becomes -1 then 0, and B is checked next.
                            i--;
                        });

                    // Holds the coroutine until the cancellation completes, so the requests run
                    // one at a time.
                    while (!isNext)
                    {
                        yield return null;
                    }
                }

                if (isTimeOver)
                {
                    // Persists the removals before the expired-items popup is shown.
                    SaveManager.Instance.Save();

                    // ポップアップ：タイムオーバーで譲渡
                    bool isNext = false;
                    var param = new PopupParam();
                    param.SetParam(new NotAcceptedPresenter.PopupParam()
                    {
                        ShowType = NotAcceptedPresenter.ShowType.TimeOver,
                    });
                    param.SetClose(() =>
                    {
                        isNext = true;
                    });
                    UIManager.Instance.Show(nameof(NotAcceptedPresenter), param);
                    // Waits for the popup's close callback before going on.
                    while (!isNext)
                    {
                        yield return null;
                    }
                }

                // ゲーム内キャンペーンかガチャアイテム受け取りタイムオーバー間近なら案内と譲渡ポップアップ
                if (isInTime || Config.IsShowGameCampaign)
                {
                    // ポップアップ：消費期限切れ間近で譲渡
                    bool isNext = false;
                    var param = new PopupParam();
                    param.SetParam(new NotAcceptedPresenter.PopupParam()
                    {
                        ShowType = NotAcceptedPresenter.ShowType.InTime,
                    });
                    param.SetClose(() =>
                    {
                        isNext = true;
                    });
                    UIManager.Instance.Show(nameof(NotAcceptedPresenter), param);
                    while (!isNext)
                    {
                        yield return null;
                    }
                    // Opens the Gacha scene once the reminder popup is closed.
                    Core.Singleton<SceneManager>.Instance.Change(nameof(Gacha), true);
                }
            }
            #endregion

            #region バージョンチェック
            // The flag is set before the request, so later runs of this coroutine skip the check
            // while the flag stays set.
            if (!Config.IsCheckVersion)
            {
                Config.IsCheckVersion = true;
                // Yields until the first result arrives; AddTo ties the wait to this object's
                // lifetime.
                yield return Core.Singleton<ApiManager>.Instance.VersionChecks(result =>
                {
                    switch (result.actions)
                    {
                        // 0: アクションなし
                        // 1: 広告ブロック解除等のステルス対策用の変更通知
                        case 1:
                            var param = new PopupParam();
                            var messageParam = MessagePopup.GetParamOne("", result.messages);
                            messageParam.ShowType = MessagePopup.ShowType.None;
                            param.SetParam(messageParam);
                            UIManager.Instance.Show(nameof(MessagePopup), param);
                            break;
                        // 2: 更新を促す変更通知
                        case 2:
                            // result.urls holds JSON with android and ios fields, parsed into
                            // Urls.
                            var urls = JsonUtility.FromJson<Urls>(result.urls);
                            param = new PopupParam();
                            messageParam = MessagePopup.GetParamOne("", result.messages);
                            messageParam.IsContinue = true;
                            messageParam.Callback0 = () =>
                            {
                                // Opens the store link of the platform the game runs on.
                                Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? urls.ios : urls.android);
                            };
                            param.SetParam(messageParam);
                            UIManager.Instance.Show(nameof(MessagePopup), param);
                            break;
                    }
                }).Take(1).ToYieldInstruction().AddTo(this);
            }
            #endregion
        }

        /// <summary>
        /// Shape of the version check's urls JSON; the field names must match the JSON keys for
        /// JsonUtility to fill them.
        /// </summary>
        [System.Serializable]
        class Urls
        {
            public string android;
            public string ios;
        }
    }
}
