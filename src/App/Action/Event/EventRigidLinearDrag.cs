/*
 * Sets linear drag to _Amount on every Rigidbody2D in or under the listed GameObjects and on each
 * listed body. A higher value slows their movement faster.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRigidLinearDrag : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private float _Amount;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects
                .SelectMany(x => x.GetComponentsInChildren<Rigidbody2D>())
                .Concat(_Rigids)
                .ToList()
                .ForEach(x => x.drag = _Amount);
        }
    }
}
