/*
 * Fades the alpha of every SpriteRenderer under each Data entry's _GameObject and _GameObjects,
 * children included, to that entry's _Alpha over Sec seconds after Delay. Alongside the fades, two
 * chained delayed calls send StartAct after Delay and CompleteAct a further Sec later. These calls
 * follow the fade timing but are separate tweens, not attached to the fades.
 */
namespace LansaNo.App.Action.Event
{
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using LansaNo.Core;
    public class EventTweenFade : MonoBehaviour, IReceiveMessage
    {
        /// <summary>Dataクラス </summary> 
        [System.Serializable]
        public class Data
        {
            public GameObject _GameObject;
            public List<GameObject> _GameObjects;
            public float _Alpha;
            public Ease EaseType;
        }

        /// <summary>(Inspector)ターゲット配列</summary>
        [SerializeField]
        private List<Data> _GameObjects;

        /// <summary>(Inspector)秒数指定</summary>
        [SerializeField]
        private float Sec = 1;

        /// <summary>(Inspector)待機時間</summary>
        [SerializeField]
        private float Delay;

        /// <summary>開始アクションリスト</summary>
        [SerializeField] 
        private List<GameObject> StartAct;

        /// <summary>修了アクションリスト</summary>
        [SerializeField] 
        private List<GameObject> CompleteAct;

        /// <summary>アクションを受け取る</summary>
        public void OnReceive()
        {
            // Each entry supplies its own alpha and ease, while Sec and Delay are shared by all
            // entries.
            _GameObjects.ForEach(x => {

                // 親
                if(x._GameObject != null) {
                    var sprites = x._GameObject.GetComponentsInChildren<SpriteRenderer>();
                    foreach(var sp in sprites) {
                        sp.DOFade(x._Alpha, Sec)
                            .SetDelay(Delay)
                            .SetEase(x.EaseType);
                    }
                }          

                // 子
                foreach (var obj in x._GameObjects) {
                    if (obj != null) {
                        var sprites = obj.GetComponentsInChildren<SpriteRenderer>();
                        foreach (var sp in sprites) {
                            sp.DOFade(x._Alpha, Sec)
                                .SetDelay(Delay)
                                .SetEase(x.EaseType);
                        }
                    }
                }
            });

            // リスト内のアクションを逐次実行
            DOVirtual.DelayedCall(Delay, () => {
                // The true argument runs these delayed calls on unscaled time, while the fade
                // tweens keep DOTween's default update settings.
                StartAct.ForEach(x => { x?.SendEvent(); });
            }, true)
            .OnComplete(() => {
                // The CompleteAct timer starts only when the first call completes. With Delay 0.5
                // and Sec 1, CompleteAct is sent about 1.5 seconds after OnReceive.
                DOVirtual.DelayedCall(Sec, () => {
                    CompleteAct.ForEach(x => { x?.SendEvent(); });
                }, true);
            });
        }
    }
}
