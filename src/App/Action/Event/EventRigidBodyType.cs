/*
 * Switches every Rigidbody2D in or under the listed GameObjects, and each listed body, to the
 * configured body type. For example, Static freezes them and Dynamic releases them.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRigidBodyType : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private RigidbodyType2D _RigidbodyType2D;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects
                .SelectMany(x => x.GetComponentsInChildren<Rigidbody2D>())
                .Concat(_Rigids)
                .ToList()
                .ForEach(x => x.bodyType = _RigidbodyType2D);
        }
    }
}
