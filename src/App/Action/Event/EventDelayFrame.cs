/*
 * Waits _Delay frames through UniRx, then calls SendEvent on each listed GameObject.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventDelayFrame : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private int _Delay = 1;
        void IReceiveMessage.OnReceive()
        {
            // Each OnReceive starts its own one-shot delay, so several calls within the delay each
            // send their own events.
            UniRx.Observable.ReturnUnit()
                .DelayFrame(_Delay)
                .Subscribe(_ => {
                    _GameObjects.ForEach(x => x.SendEvent());
                });
        }
    }
}
