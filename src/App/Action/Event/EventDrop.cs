/*
 * Releases this object's Rigidbody2D to fall. It becomes dynamic with the given gravity scale, can
 * move only vertically and cannot rotate, and its collider can optionally be switched off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventDrop : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private float _GravityScale = 3;
        [SerializeField]
        private bool _IsHideCollider;

        void IReceiveMessage.OnReceive()
        {
            Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
            rigidbody.gravityScale = _GravityScale;
            rigidbody.bodyType = RigidbodyType2D.Dynamic;
            rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
            if (_IsHideCollider)
            {
                // GetComponentInChildren checks this object first, then its children, and takes
                // the first collider it finds.
                GetComponentInChildren<Collider2D>().enabled = false;
            }
        }
    }
}
