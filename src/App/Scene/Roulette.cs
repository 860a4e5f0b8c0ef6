/*
 * Runs a coin roulette scene. Start places one coin label per prize entry around a wheel, turns
 * the wheel to a random sector boundary and wires the spin and cancel buttons. A spin speeds the
 * wheel up, holds it, slows it to a stop, then maps the final rotation to a sector. It adds that
 * prize to the saved coin total and animates the counter and a floating label. The first spin of
 * each visit is free, later spins go through AdVideo.Show, and between spins the spin button's
 * interactable state follows AdVideo.OnStream. Show stores a static callback that the cancel
 * button runs before returning to the previous scene.
 */
using KoganeUnityLib;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.Ad;
using LansaNo.Data;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;

namespace LansaNo.App.Scene
{
      public class Roulette : Base
      {
            [SerializeField]
            private DataRoulette _Data;

            /// <summary>
            /// 最小角度
            /// </summary>
            private const float MinAngle = 0f;

            /// <summary>
            /// 最大角度
            /// </summary>
            private const float MaxAngle = 360f;

            /// <summary>
            /// ルーレットの長さ
            /// </summary>
            private const float OffsetX = 250f;

            /// <summary>
            /// Number of prize sectors; the wheel is split into 360 / MaxData degrees per sector.
            /// </summary>
            private int MaxData => _Data.Order.Count;

            [SerializeField]
            private Text _TextCoinPrefab;
            [SerializeField]
            private Text _TextCoin;

            [SerializeField]
            private Rigidbody2D _Circle;

            [SerializeField]
            private Button _BtnSpin;
            [SerializeField]
            private Button _BtnCancel;

            /// <summary>
            /// Start angle of each sector, split * i, kept in ascending order because FindLastIndex
            /// relies on that order to map a rotation to a sector.
            /// </summary>
            private List<float> RangeAngle = new List<float>();

            /// <summary>
            /// The one watch of the video's availability on the spin button: a spin ends it, and it
            /// ends with the scene.
            /// </summary>
            private readonly SerialDisposable _StreamAdVideo = new SerialDisposable();

            [SerializeField]
            private Sprite _SpinAgainImage;

            /// <summary>
            /// Prize amounts per sector, filled from _Data.Order only when empty; being static, it
            /// keeps its contents across scene loads, so later visits reuse the list built on the
            /// first visit.
            /// </summary>
            private static List<int> GetCoin = new List<int>();

            /// <summary>
            /// Reads and writes the saved coin total directly; writing does not save, so a change
            /// is followed by SaveManager.Instance.Save.
            /// </summary>
            private int Coin
            {
                  get { return SaveManager.Instance.Game.Coin; }
                  set { SaveManager.Instance.Game.Coin = value; }
            }

            private void Start()
            {
                  _TextCoin.text = $"{Coin}";
                  // Ties the availability watch to this object's lifetime so it is disposed when
                  // the scene's object is destroyed.
                  _StreamAdVideo.AddTo(this);

                  // False until the first spin of this visit; that spin is free and every later
                  // press goes through the rewarded video.
                  bool adVideo = false;

                  var anim = _BtnSpin.GetComponent<Animator>();

                  var canvas = transform.Find("Canvas").GetComponent<Canvas>();

                  // Cancel starts at scale zero and only grows back after a spin's payout
                  // animation finishes.
                  _BtnCancel.SetLocalScale(0f, 0f);

                  if (GetCoin.IsNullOrEmpty())
                  {
                        _Data.Order.ForEach(x => GetCoin.Add(x.Coin));
                  }

                  float split = MaxAngle / MaxData;

                  for (int i = 0; i < GetCoin.Count; i++)
                  {
                        // Example with 8 entries: split is 45, and label 0 gets 360 - 22.5 + 90 =
                        // 427.5, the polar angle 67.5, which is 22.5 degrees clockwise from the
                        // top and in the middle of the first sector; each later label sits 45
                        // degrees further clockwise.
                        float angle = MaxAngle - (split / 2 + split * i) + 90f;
                        RangeAngle.Add(split * i);

                        var item = Instantiate(_TextCoinPrefab, _Circle.transform);

                        // Rotating by angle - 90 turns the label so its top points away from the
                        // wheel's centre.
                        item.rectTransform.SetEulerAngleZ(angle - 90f);

                        // Places the label OffsetX units from the centre along that angle, as a
                        // child of the wheel so it turns with it.
                        float x = OffsetX * Mathf.Cos(angle * Mathf.Deg2Rad);
                        float y = OffsetX * Mathf.Sin(angle * Mathf.Deg2Rad);

                        item.rectTransform.anchoredPosition = new Vector2(x, y);

                        item.text = $"+{GetCoin[i]}";
                  }

                  // Starts the wheel exactly on a random sector boundary.
                  int startIndex = UnityEngine.Random.Range(0, RangeAngle.Count);
                  _Circle.transform.SetEulerAngleZ(RangeAngle[startIndex]);

                  System.Action spinAct = () =>
                  {
                        // 広告計測
                        global::Sdk.Adbrix.Retention("roulette");

                        // Animator OFF
                        anim.enabled = false;

                        // 回せるボタン押せない設定
                        _StreamAdVideo.Disposable = null;
                        // The availability watch was dropped on the line above, so nothing
                        // re-enables this button until the payout finishes.
                        _BtnSpin.interactable = false;

                        // Kills any scale tweens still running from a previous spin so they cannot
                        // fight the hide below.
                        _BtnSpin.transform.DOKill();
                        _BtnCancel.transform.DOKill();

                        // 回すボタン非表示
                        _BtnSpin.transform.DOScale(0.0f, 0.25f).SetEase(Ease.InBack)
                              .OnComplete(() => { _BtnSpin.image.sprite = _SpinAgainImage; });

                        // Cancelボタン非表示
                        _BtnCancel.SetLocalScale(0f, 0f);
                        // Cancel is hidden and disabled at once, without a tween, so the scene
                        // cannot be left mid-spin.
                        _BtnCancel.interactable = false;

                        // 円をクルクルする
                        float initSpeed = UnityEngine.Random.Range(-1200f, -700f);
                        // A negative angular velocity turns the Rigidbody2D clockwise; the speed
                        // eases in to between 700 and 1200 degrees per second over 1 second, is
                        // held for 1.5 seconds, then eases out to zero over 3 seconds.
                        DOTween.To(() => _Circle.angularVelocity, x => _Circle.angularVelocity = x, initSpeed, 1f)
                              .SetEase(Ease.InCubic)
                              .OnComplete(() =>
                              {
                                    // 円を減速させて止める
                                    float time = 3f;
                                    DOVirtual.DelayedCall(1.5f, () =>
                                    {
                                          DOTween.To(() => _Circle.angularVelocity, x => _Circle.angularVelocity = x, 0f, time)
                                                .SetEase(Ease.OutCubic)
                                                .OnComplete(() =>
                                                      {
                                                            // 金額取得演出
                                                            float angle = _Circle.transform.eulerAngles.z;

                                                            // 値を丸める（0度〜359度までにする）
                                                            angle = angle >= MaxAngle ? angle - MaxAngle * Mathf.FloorToInt(angle / MaxAngle) : angle < MinAngle ? angle + MaxAngle * (Mathf.FloorToInt(Mathf.Abs(angle) / MaxAngle) + 1) : angle;

                                                            // 金額取得
                                                            int index = RangeAngle.FindLastIndex(x => x <= angle);
                                                            // By here the rotation is folded into [0, 360), e.g.
                                                            // 370 becomes 10 and -10 becomes 350, and index is
                                                            // the last sector starting at or below it: with
                                                            // split 45, 100 gives index 2, the sector whose
                                                            // label centre sits within 22.5 degrees of the top.
                                                            int coin = Coin;
                                                            // The new total is written and saved at once; coin
                                                            // keeps the old value only as the start of the
                                                            // counting animation.
                                                            int after = Coin = Coin + GetCoin[index];
                                                            SaveManager.Instance.Save();
                                                            // Counts the label up from the old total to the new
                                                            // one over 1 second.
                                                            DOTween.To(() => coin, n => coin = n, after, 1f)
                                                                  .SetEase(Ease.OutCubic)
                                                                  .OnUpdate(() => { _TextCoin.text = $"{coin}"; })
                                                                  .OnComplete(() =>
                                                                  {
                                                                        // 回すボタン再表示
                                                                        _BtnSpin.transform.DOScale(1.0f, 0.25f).SetEase(Ease.OutBack)
                                                                              .OnComplete(() =>
                                                                              {
                                                                                    anim.enabled = true;
                                                                                    // Only once the spin button is back does the
                                                                                    // Animator resume and its interactable state follow
                                                                                    // video availability again.
                                                                                    _StreamAdVideo.Disposable = AdVideo.OnStream().Subscribe(x => _BtnSpin.interactable = x);
                                                                              });

                                                                        // Cancelボタン表示
                                                                        _BtnCancel.transform.DOScale(1.0f, 0.25f).SetDelay(1f).SetEase(Ease.OutBack)
                                                                        .OnComplete(() =>
                                                                        {
                                                                              // Cancel becomes usable only after it has fully
                                                                              // scaled back in, which starts one second after the
                                                                              // spin button's return.
                                                                              _BtnCancel.interactable = true;
                                                                        });
                                                                  });

                                                            // 取得金額移動
                                                            var textMove = Instantiate(_TextCoinPrefab, canvas.transform);
                                                            // A copy of the label prefab shows the won amount
                                                            // large on the canvas, rises 120 units over a second
                                                            // while fading out, and destroys itself when the
                                                            // fade ends.
                                                            textMove.color = Color.white;
                                                            textMove.fontSize = 110;
                                                            textMove.rectTransform.SetLocalPositionY(550f);
                                                            textMove.rectTransform.DOAnchorPosY(120f, 1f).SetRelative()
                                                            .SetEase(Ease.OutCubic);
                                                            textMove.color = new Color(1f, 1f, 1f, 1f);
                                                            textMove.DOFade(0f, 1f)
                                                            .SetEase(Ease.InCubic)
                                                            .OnComplete(() => Destroy(textMove.gameObject));

                                                            // 取得金額表示
                                                            textMove.text = $"+{GetCoin[index]}";
                                                      });
                                    });
                              });
                  };

                  // ThrottleFirst drops further clicks within 0.1 seconds of one that got through.
                  _BtnSpin?.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
                  {
                        if (!adVideo)
                        {
                              spinAct();
                              adVideo = true;
                              return;
                        }
                        // Disabled before the video opens so it cannot be pressed again; the spin
                        // itself runs from the first callback given to AdVideo.Show.
                        _BtnSpin.interactable = false;
                        UnityEngine.Events.UnityAction unityAction = () =>
                              {
                                    spinAct();
                              };
                        bool rewardWhenClosed = true;

                        UnityEngine.Events.UnityAction cancelAct = () =>
                                     {
                                           // This third callback gives the button back to the
                                           // availability watch and re-enables cancel without
                                           // spinning the wheel.
                                           _StreamAdVideo.Disposable = AdVideo.OnStream().Subscribe(x => _BtnSpin.interactable = x);
                                           _BtnCancel.interactable = true;
                                     };

                        AdVideo.Show(unityAction, rewardWhenClosed, cancelAct);
                  });

                  _BtnCancel?.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
                  {
                        // Runs the callback handed to Show before leaving.
                        _Action?.Invoke();
                        var sceneList = SceneManager.Instance._SceneList;
                        // Goes back only when this scene is the last entry of the scene list and
                        // an entry comes before it; that earlier entry is the target.
                        if (!sceneList.IsNullOrEmpty() && sceneList.Last() == $"{typeof(Roulette).Name}" && sceneList.Count > 1)
                        {
                              SceneManager.Instance?.Change(sceneList[sceneList.Count - 2], true);
                        }
                        SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                  });
            }

            /// <summary>
            /// Static so that a callback given to Show before the scene loads is still there when
            /// the new instance's cancel button fires; each Show replaces it, and null means no
            /// callback.
            /// </summary>
            private static System.Action _Action = null;
            /// <summary>
            /// Opening entry point: it stores the callback, loads this scene by its type name,
            /// plays the decide sound and hides the rectangle ad.
            /// </summary>
            public static void Show(System.Action act = null)
            {
                  _Action = act;
                  SceneManager.Instance?.Change($"{typeof(Roulette).Name}", false);
                  SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                  Ad.AdRectangle.Hide();
            }
      }
}
