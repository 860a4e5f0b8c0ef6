/*
 * Applies torque of _Force.x, with the chosen ForceMode2D, to every Rigidbody2D in or under the
 * listed GameObjects and to each listed body. _Force.y is not read.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRigidAddTorque : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private Vector2 _Force;
        [SerializeField] private ForceMode2D _ForceMode;

        void IReceiveMessage.OnReceive()
        {
            // A body found both through a GameObject and in _Rigids receives the torque twice.
            _GameObjects
                .SelectMany(x => x.GetComponentsInChildren<Rigidbody2D>())
                .Concat(_Rigids)
                .ToList()
                .ForEach(x => {
                    // Turns the body by the force's x, in the chosen mode.
                    x.AddTorque(_Force.x, _ForceMode);
                });
        }
    }
}
