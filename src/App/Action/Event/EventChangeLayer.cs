/*
 * Moves each listed GameObject to the layer named by _Name through the SetLayer extension,
 * skipping null entries.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using LansaNo.Core;

namespace LansaNo.App.Action.Event
{
    public class EventChangeLayer : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private string _Name = string.Empty;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach(x =>
            {
                if (!(x is null))
                {
                    // NameToLayer is evaluated again for every object and returns -1 when no layer
                    // has that name.
                    x.SetLayer(LayerMask.NameToLayer(_Name));
                }
            });
        }
    }
}
