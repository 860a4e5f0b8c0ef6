/*
 * Calls SendEvent on every non-null _Target when a Collider2D tagged _Tag leaves this object's 2D
 * trigger. With Once set, only the first matching exit fires.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using KoganeUnityLib;
    using LansaNo.Core;

    public class EventTriggerExit : MonoBehaviour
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
            // Subscriber
            var once = false;
            this.OnTriggerExit2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(_ =>
                {
                    // The once check sits inside the callback rather than in a filter, with the
                    // same effect: after one firing with Once set, every later exit returns here.
                    if (once) return;
                    // 包括処理を送る
                    _Target.ForEach(x => { x?.SendEvent(); });

                    // 一回のみならtrue代入
                    if (Once) once = true;
                });
        }
    }
}
