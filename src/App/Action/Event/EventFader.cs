/*
 * Starts one of four FadeManager fades, chosen by _Mode and lasting _Sec seconds. It hands
 * FadeManager a callback that calls SendEvent on each listed non-null GameObject.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LansaNo.Core;

namespace LansaNo.App.Action.Event
{
    public class EventFader : MonoBehaviour, IReceiveMessage
    {
        /// <summary>
        /// Each member selects the FadeManager method of the same name in OnReceive.
        /// </summary>
        private enum Mode
        {
            BlackOut,
            BlackIn,
            WhiteOut,
            WhiteIn,
        }

        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private Mode _Mode;
        [SerializeField]
        private float _Sec;

        void IReceiveMessage.OnReceive()
        {
            // The callback reads _GameObjects when it runs, not when it is built. Changes made to
            // the list before FadeManager invokes it are therefore seen.
            var action = new UnityAction(() => _GameObjects.ForEach(x =>
            {
                if (!(x is null))
                {
                    x.SendEvent();
                }
            }));
            // A _Mode value outside the four members matches no case and starts no fade.
            switch (_Mode)
            {
                case Mode.BlackOut:
                    FadeManager.Instance.BlackOut(_Sec, action);
                    break;
                case Mode.BlackIn:
                    FadeManager.Instance.BlackIn(_Sec, action);
                    break;
                case Mode.WhiteOut:
                    FadeManager.Instance.WhiteOut(_Sec, action);
                    break;
                case Mode.WhiteIn:
                    FadeManager.Instance.WhiteIn(_Sec, action);
                    break;
            }
        }
    }
}
