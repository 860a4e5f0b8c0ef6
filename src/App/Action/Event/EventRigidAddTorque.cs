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
            _GameObjects
                .SelectMany(x => x.GetComponentsInChildren<Rigidbody2D>())
                .Concat(_Rigids)
                .ToList()
                .ForEach(x => {
                    // Applies a linear force in the chosen mode; no torque is applied.
                    x.AddForce(_Force, _ForceMode);
                });
        }
    }
}
