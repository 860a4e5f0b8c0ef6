/*
 * Passes the message on by calling SendEvent on each listed GameObject in list order, skipping
 * entries that are null references.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventMessage : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach(x => {
                if (!(x is null))
                {
                    x.SendEvent();
                }
            });
        }
    }
}
