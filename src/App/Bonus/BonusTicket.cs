/*
 * Controls a tappable bonus ticket. Appear makes the ticket enabled, showable, fully opaque and
 * active. A tap hides it and tells OnStreamTap subscribers, then plays a particle effect, fades
 * the canvas group out and plays a sound. The button's object is switched off only when the effect
 * reports that it has finished. Start wires both paths, so an Appear call made before Start
 * reaches no subscriber and is lost.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.Core.Effect;

namespace LansaNo.App.Bonus
{
    /// <summary>
    /// 下部ボーナスのチケット
    /// </summary>
    public class BonusTicket : MonoBehaviour
    {
        /// <summary>
        /// Created lazily by OnStreamTap, so taps made before anyone asks for the stream are not
        /// sent.
        /// </summary>
        private Subject<Unit> _StreamTap;
        private Subject<Unit> _StreamAppear = new Subject<Unit>();

        /// <summary>
        /// 有効かどうか
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 表示可能かどうか
        /// </summary>
        public bool IsShow { get; set; }

        private void Start()
        {
            CanvasGroup cg = GetComponentInChildren<CanvasGroup>(true);
            Button btn = GetComponentInChildren<Button>(true);
            EffectParticle eft = GetComponentInChildren<EffectParticle>(true);
            GameObject go = btn.gameObject;

            // ThrottleFirst ignores clicks within 0.1 seconds of a handled one: a double tap 50 ms
            // apart emits once.
            btn.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.1f))
                .Subscribe(_ =>
                {
                    // Stays disabled until the effect's finish callback turns it back on, blocking
                    // repeat taps during the fade.
                    btn.enabled = false;
                    IsShow = false;
                    _StreamTap?.OnNext(Unit.Default);

                    eft.gameObject.SetActive(true);
                    // Replaced on each tap; when the effect ends, it leaves the ticket disabled
                    // and hidden, with the button ready for the next Appear.
                    eft.OnFinished = () =>
                    {
                        IsEnable = false;
                        go.SetActive(false);

                        btn.enabled = true;
                        eft.gameObject.SetActive(false);
                    };

                    // Fades to zero over 0.3 seconds; Appear restores alpha 1.
                    LeanTween.alphaCanvas(cg, 0.0f, 0.3f);
                    SoundManager.Instance?.PlaySe(SoundManager.Se.BonusTicket);
                });


            _StreamAppear
                .Subscribe(_ =>
                {
                    IsEnable = true;
                    IsShow = true;
                    cg.alpha = 1;
                    go.SetActive(true);
                });

            // Initial visibility follows whatever IsEnable held before Start.
            go.SetActive(IsEnable);
        }


        /// <summary>
        /// 表示する
        /// </summary>
        public void Appear()
        {
            _StreamAppear?.OnNext(Unit.Default);
        }


        /// <summary>
        /// クリックされたことを送信
        /// </summary>
        /// <returns>ストリーム</returns>
        public IObservable<Unit> OnStreamTap()
        {
            return _StreamTap ?? (_StreamTap = new Subject<Unit>());
        }
    }
}
