/*
 * Moves each listed GameObject over _Sec seconds to _Target's position if a target is set, or else
 * to the fixed _Pos. A Rigidbody2D is moved when the object has one, otherwise its transform.
 */
using System.Collections.Generic;

using UnityEngine;
using LansaNo.Core;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventMovePos : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private Vector2 _Pos = Vector2.zero;
        [SerializeField]
        private GameObject _Target;
        [SerializeField]
        private float _Sec = 1f;

        void IReceiveMessage.OnReceive()
        {
            _GameObjects.ForEach(x => {
                var rigid = x.GetComponent<Rigidbody2D>();
                // The four branches cover the combinations of body and target. The target position
                // is read once at the start, so a moving target is not followed.
                if (rigid && _Target)
                {
                    // The cast drops z, because Rigidbody2D positions are 2D.
                    LeanTween.value(x, rigid.position, (Vector2)_Target.transform.position, _Sec).setOnUpdateVector2(y => rigid.position = y);
                }
                else if (rigid)
                {
                    LeanTween.value(x, rigid.position, _Pos, _Sec).setOnUpdateVector2(y => rigid.position = y);
                }
                else if (_Target != null)
                {
                    LeanTween.move(x, _Target.transform.position, _Sec);
                }
                else
                {
                    // _Pos converts to a Vector3 with z 0, so a move through the transform also
                    // sets z to 0.
                    LeanTween.move(x, _Pos, _Sec);
                }
            });
        }
    }
}
