/*
 * Creates a copy of _Original as a child of this object, places it at _Offset in local space and
 * activates it, so the template itself can stay inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace LansaNo.App.Action.Event
{
    public class EventCreator : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private GameObject _Original;
        [SerializeField]
        private Vector2 _Offset = Vector2.zero;

        void IReceiveMessage.OnReceive()
        {
            // Passing false for worldPositionStays keeps the template's local transform values
            // under the new parent.
            GameObject go = Instantiate(_Original, transform, false);
            go.transform.localPosition = _Offset;
            go.SetActive(true);
        }
    }
}
