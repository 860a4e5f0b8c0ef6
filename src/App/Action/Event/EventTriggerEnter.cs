/*
 * Calls SendEvent on every non-null _Target when a Collider2D tagged _Tag enters this object's 2D
 * trigger. Nothing is subscribed if this object has no Collider2D. With Once set, only the first
 * matching entry fires; otherwise every matching entry fires.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using KoganeUnityLib;
    using LansaNo.Core;
    public class EventTriggerEnter : MonoBehaviour
    {
        /// <summary>Trrigerで判定を行うタグ </summary> 
        [SerializeField, HideInInspector]
        private string _Tag = "Player";

        /// <summary>実行するターゲット </summary> 
        [SerializeField]
        private List<GameObject> _Target;

        /// <summary>一度のみ処理を行うかを判定する変数</summary> 
        [SerializeField]
        private bool Once = true;

        /// <summary>初期化</summary> 
        private void Start()
        {
            // Colliderがアタッチされているか判定を行い、処理を分ける
            if (!this.HasComponent<Collider2D>()) return;

            // Subscriber
            var once = false;
            // The local once flag is captured by the subscription and tested by a filter ahead of
            // the callback. After the first firing with Once set, later entries are dropped before
            // they reach the targets.
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Where(_ => !once)
                .Subscribe(_ =>
                {
                    // 包括処理を送る
                    _Target.ForEach(x => { x?.SendEvent(); });

                    // 一回のみならtrue代入
                    if (Once) once = true;
                });
        }
    }
}
