/*
 * Destroys the GameObject this component is on when OnReceive runs. Unity performs the destruction
 * at the end of the current frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventDestroyer : MonoBehaviour, IReceiveMessage
    {
        void IReceiveMessage.OnReceive()
        {
            Destroy(base.gameObject);
        }
    }
}
