/*
 * Invokes the UnityEvent set in the inspector whenever OnReceive runs, so any serialized listeners
 * act on the message.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace LansaNo.App.Action.Event
{
    public class EventCallMethod : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private UnityEvent _Event;

        void IReceiveMessage.OnReceive()
        {
            _Event.Invoke();
        }
    }
}
