/*
 * Drives one capsule of the gacha animation. In Awake it subscribes to the GachaPresenter streams,
 * found through the "Gacha" tag, for the sprite and play requests that carry its index. Capsules
 * whose parent name starts with "Gacha10" take sequential indexes from the static counter, and on
 * request they play a coroutine that pops the capsule in, flies it out and fades it. Any other
 * capsule listens for index -1 and only takes a sprite. Disabling the object hides its children
 * and cancels its tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Utility;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// カプセルガチャ
    /// </summary>
    public class CapsuleGacha : MonoBehaviour
    {
        /// <summary>
        /// Sprite request for the capsule whose Index matches; -1 goes to the capsule that is not
        /// under a Gacha10 parent.
        /// </summary>
        public class DataCapsule
        {
            public int Index { get; set; }
            public Collection.PrefabSprite PrefabSprite { get; set; }

            public DataCapsule(int index, Collection.PrefabSprite ps)
            {
                Index = index;
                PrefabSprite = ps;
            }
        }

        /// <summary>
        /// Play request: the capsule with this Index starts its coroutine, with Delay seconds
        /// before the pop.
        /// </summary>
        public class DataAction
        {
            public int Index { get; set; }
            public float Delay { get; set; }

            public DataAction(int index, float delay)
            {
                Index = index;
                Delay = delay;
            }
        }

        const float MoveTime = 0.5f;
        const float FadeTime = 1.0f;

        [SerializeField]
        private Image _ImageUpper;

        [SerializeField]
        private Image _ImageLower;

        /// <summary>
        /// Static and shared by all capsules; each one created under a "Gacha10" parent takes the
        /// next index in Awake order, from 0 in each scene.
        /// </summary>
        static int _Index;
        /// <summary>
        /// Shared by all capsules: the quarter chosen by the previous flight, used so two flights
        /// in a row never repeat the same index.
        /// </summary>
        static int _RandomIndex;

        /// <summary>
        /// World position taken in Awake; every Play moves the capsule back here before it starts.
        /// </summary>
        Vector2 _DefaultPos;

        // 起床
        void Awake()
        {
            var g = GameObject.FindWithTag("Gacha");
            var gacha = g?.GetComponent<GachaPresenter>();
            if (gacha != null)
            {
                // ガチャ結果受け取る
                if (transform.parent.gameObject.name.StartsWith("Gacha10"))
                {
                    // カプセルマシン
                    var index = _Index++;
                    gacha.OnStreamCapsule().Where(x => x.Index == index).Subscribe(x =>
                    {
                        SetSprite(x.PrefabSprite);
                    });
                    gacha.OnStreamCapsuleAction().Where(x => x.Index == index).Subscribe(x =>
                    {
                        StartCoroutine(Play(x.Delay));
                    });
                }
                else
                {
                    // 確定演出
                    gacha.OnStreamCapsule().Where(x => x.Index == -1).Subscribe(x =>
                    {
                        SetSprite(x.PrefabSprite);
                    });
                }
            }
            
            _DefaultPos = transform.position;
            gameObject.SetActiveChild(false);
        }

        void Start()
        {
            // Disabling mid-animation hides the children and cancels pending tweens, so a capsule
            // that is enabled again does not resume a half-finished flight.
            this.OnDisableAsObservable().Subscribe(_ =>
            {
                gameObject.SetActiveChild(false);
                LeanTween.cancel(gameObject);
            });
        }

        void OnDestroy()
        {
            // The capsules of the next visit (or reload) number from 0 again.
            _Index = 0;
        }

        void SetSprite(Collection.PrefabSprite prefab)
        {
            // Sprites[0] goes to the upper half and Sprites[1] to the lower half; a null prefab
            // clears both images.
            _ImageUpper.sprite = prefab?.Sprites[0];
            _ImageLower.sprite = prefab?.Sprites[1];
        }

        IEnumerator Play(float delay)
        {
            var cg = GetComponent<CanvasGroup>();
            cg.alpha = 1.0f;
            
            // 元の位置に移動
            transform.position = _DefaultPos;
            
            // 大きくなる
            transform.localScale = Vector3.zero;
            var isNext = false;
            // isNext turns true only when the first scale tween starts after delay, so the flight
            // waits out the delay. The second tween starts 0.3 s later and settles the 1.1
            // overshoot back to 1.
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.3f).setDelay(delay).setEaseLinear().setOnStart(() => isNext = true);
            LeanTween.scale(gameObject, Vector3.one, 0.1f).setDelay(0.3f + delay).setEaseLinear();
            while (!isNext)
            {
                yield return null;
            }

            // ランダム移動
            var pos = Vector2.zero;
            // 前回の方向を除外する
            var index = Utility.Utility.GetRandom(3);
            // A repeat of the previous value is bumped by one, so two consecutive flights never
            // share an index.
            if (index == _RandomIndex)
            {
                index++;
            }
            _RandomIndex = index;
            // The angle is a random number of degrees plus index × 90. For example, index 1 and a
            // draw of 30 give 120°: sin is 0.87 and cos is -0.5, so with y taken from cos the
            // target is about (346, -200).
            var angle = (Utility.Utility.GetRandom(90) + index * 90) * Mathf.Deg2Rad;
            pos.x = Mathf.Sin(angle);
            pos.y = Mathf.Cos(angle);
            pos = pos.normalized * 400;
            gameObject.SetActiveChild(true);

            isNext = false;
            // The capsule flies toward pos over MoveTime; each later step waits on its own
            // completion flag.
            LeanTween.move(GetComponent<RectTransform>(), pos, MoveTime).setOnComplete(() => isNext = true);
            while (!isNext)
            {
                yield return null;
            }


            // フェードアウト
            isNext = false;
            LeanTween.alphaCanvas(cg, 0f, FadeTime).setOnComplete(() => isNext = true);
            while (!isNext)
            {
                yield return null;
            }

            // Children are hidden after the fade; alpha is set back to 1 at the start of the next
            // Play.
            gameObject.SetActiveChild(false);
        }
    }
}
