/*
 * Moves each listed GameObject by _Amount over _Sec seconds. It tweens the Rigidbody2D position
 * when the object has one and the transform otherwise.
 */
using System.Collections.Generic;

using UnityEngine;
using LansaNo.Core;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventMoveAdd : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private Vector2 _Amount = Vector2.zero;
        [SerializeField]
        private float _Sec = 1f;
        [SerializeField]
        private bool _IsDirAdjust = true;

        void IReceiveMessage.OnReceive()
        {
            var player = GameObject.FindWithTag("Player");
            _GameObjects.ForEach(x => {
                var v = _Amount;
                if (_IsDirAdjust)
                {
                    // Mirrors x when the object is left of the player: with the player at x=5 and
                    // the object at x=3, an _Amount of (2,0) becomes (-2,0). Without a
                    // Player-tagged object the lifted comparison is false, so x is negated.
                    v.x *= player?.transform.position.x <= x.transform.position.x ? 1 : -1;
                }
                var rigid = x.GetComponent<Rigidbody2D>();
                if (rigid)
                {
                    // The start position is read once here, so the move is relative to where the
                    // body is now.
                    LeanTween.value(x, rigid.position, rigid.position + v, _Sec).setOnUpdateVector2(y => rigid.position = y);
                }
                else
                {
                    LeanTween.move(x, x.transform.position + (Vector3)v, _Sec);
                }
            });
        }
    }
}
