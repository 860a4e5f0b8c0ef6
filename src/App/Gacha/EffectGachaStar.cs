/*
 * Moves a star out from the centre to a point at the given angle. It then makes the star twinkle
 * over and over, growing and shrinking it with random pauses, until the star or this component is
 * turned off.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using LansaNo.Utility;
using Random = UnityEngine.Random;

namespace LansaNo.App.Gacha
{
    public class EffectGachaStar : MonoBehaviour
    {
        [SerializeField] private Transform _Star;

        public void Play(float angle, float dist)
        {
            gameObject.SetActive(true);

            _Star.localPosition = Vector3.zero;
            _Star.localScale = Vector3.one * Random.Range(0.5f, 1.0f);

            var q = Quaternion.Euler(0, 0, angle);
            // The angle rotates the up vector about z. For example, an angle of 90 with dist 0.2
            // places the star 2 units to the left.
            LeanTween.moveLocal(_Star.gameObject, q * new Vector3(0, 1.8f + dist), 0.3f).setOnComplete(OnCompleteMove);
        }

        void OnCompleteMove()
        {
            // Stops the repeating loop once the star, this effect or a parent has been turned off.
            if (!this.enabled || !_Star.gameObject.activeInHierarchy)
            {
                return;
            }
            LeanTween.scale(_Star.gameObject, Vector3.one, 0.4f).setDelay(Random.Range(0, 1.0f)).setEaseLinear()
                .setOnComplete(() =>
                    LeanTween.scale(_Star.gameObject, Vector3.zero, 0.3f).setDelay(0.25f).setEaseLinear().setOnComplete(
                        () =>
                        {
                            // 繰り返し
                            Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(Utility.Utility.GetRandom(2, 8) * 0.1f)).Take(1).Subscribe(_ =>
                            {
                                OnCompleteMove();
                            }).AddTo(this);
                        }
                    )
                );
        }
    }
}
