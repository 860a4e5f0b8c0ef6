/*
 * Sets the mass of each listed Rigidbody2D, and of every Rigidbody2D in or under the listed
 * GameObjects, to _Mass.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRigidMass : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private float _Mass = 1;

        void IReceiveMessage.OnReceive()
        {
            _Rigids.ForEach(x => x.mass = _Mass);
            // Unlike the other rigidbody events, it handles the two lists in separate passes,
            // listed bodies first.
            _GameObjects.ForEach(x => x.GetComponentsInChildren<Rigidbody2D>().ToList().ForEach(y => y.mass = _Mass));
        }
    }
}
