/*
 * Plays the background gacha effect for a Rare value taken from the GachaPresenter stream. Stars
 * spread evenly around the centre, fire sprites join from Rare2 up, and a light pops in behind.
 * Rare.Max on the same stream is the stop signal, which hides the light and every star and fire.
 * The child star and fire components are collected once in Start, before the subscriptions are
 * made.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// ガチャ演出
    /// </summary>
    public class EffectGacha : MonoBehaviour
    {
        /// <summary>
        /// Star counts per rarity, indexed by the Rare value cast to int. There must be at least as
        /// many child stars as the largest entry (16), or Play indexes past the end of _ListStar.
        /// </summary>
        readonly int[] EffectNum = {6, 10, 16, 16};
        [SerializeField] private GameObject _Light;
        [SerializeField] private Sprite[] _SpriteFire;
        private List<EffectGachaStar> _ListStar = new List<EffectGachaStar>();
        private List<EffectGachaFire> _ListFire = new List<EffectGachaFire>();

        void Start()
        {
            _ListStar = GetComponentsInChildren<EffectGachaStar>().ToList();
            _ListFire = GetComponentsInChildren<EffectGachaFire>().ToList();
            // Every star and fire starts inactive; Play turns them on again one by one.
            DisableEffect();

            var g = GameObject.FindWithTag("Gacha");
            var gacha = g?.GetComponent<GachaPresenter>();
            if (gacha != null)
            {
                gacha.OnStreamEffect().Where(x => x < Rare.Max).Subscribe(x =>
                {
                    Play(x);
                });
                gacha.OnStreamEffect().Where(x => x == Rare.Max).Subscribe(_ =>
                {
                    Stop();
                });
            }
        }

        // すべてのエフェクトを無効にする
        private void DisableEffect()
        {
            foreach (var es in _ListStar)
            {
                es.gameObject.SetActive(false);
            }

            foreach (var ef in _ListFire)
            {
                ef.gameObject.SetActive(false);
            }
        }

        private void Play(Rare rare)
        {
            // 星
            var starCount = EffectNum[(int) rare];
            for (var i = 0; i < starCount; i++)
            {
                // The stars are spaced evenly: with 10 stars, each sits 36° from the last. The
                // second argument varies each star's distance by up to 0.3.
                _ListStar[i].Play(360.0f / starCount * i, Random.Range(-0.3f, 0.3f));
            }

            // 火の演出
            if (rare >= Rare.Rare2)
            {
                foreach (var ef in _ListFire)
                {
                    ef.Play(sprite =>
                    {
                        sprite.sprite = _SpriteFire[Random.Range(0, _SpriteFire.Length)];
                    });
                }
            }

            // 背面演出
            _Light.SetActive(true);
            _Light.transform.localScale = Vector3.zero;
            // The light overshoots to 1.2 in 0.2 s, and the delayed tween then settles it at 1.
            LeanTween.scale(_Light, Vector3.one * 1.2f, 0.2f).setEaseLinear();
            LeanTween.scale(_Light, Vector3.one, 0.1f).setEaseLinear().setDelay(0.2f);
        }

        private void Stop()
        {
            _Light.SetActive(false);
            // Running star tweens are not cancelled here; each star ends its own loop once it
            // finds itself inactive.
            DisableEffect();
        }
    }
}
