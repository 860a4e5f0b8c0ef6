/*
 * Launches every Rigidbody2D in or under the listed GameObjects and each listed body. Each one
 * becomes dynamic, loses its current velocity and has _Force added once.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRigidAddForce : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<Rigidbody2D> _Rigids;
        [SerializeField] private List<GameObject> _GameObjects;
        [SerializeField] private Vector2 _Force;
        [SerializeField] private bool _IsDirAdjust = true;

        void IReceiveMessage.OnReceive()
        {
            var player = GameObject.FindWithTag("Player");
            _GameObjects
                .SelectMany(x => x.GetComponentsInChildren<Rigidbody2D>())
                .Concat(_Rigids)
                .ToList()
                .ForEach(x => {
                    x.bodyType = RigidbodyType2D.Dynamic;
                    // Zeroing velocity first gives the same result whatever the body's earlier
                    // motion.
                    x.velocity = Vector2.zero;
                    var force = _Force;
                    if (_IsDirAdjust)
                    {
                        // As in EventMoveAdd, x is negated when the body is left of the player or
                        // when no Player-tagged object exists.
                        force.x *= player?.transform.position.x <= x.transform.position.x ? 1 : -1;
                    }
                    // AddForce without a mode argument uses ForceMode2D.Force.
                    x.AddForce(force);
                });
        }
    }
}
