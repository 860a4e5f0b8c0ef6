/*
 * Rotates each listed GameObject about z by _Amount degrees over _Sec seconds, relative to its
 * current angle.
 */
using System.Collections.Generic;

using UnityEngine;
using LansaNo.Core;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventRotateAdd : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private float _Amount;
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
                    // Mirrors the angle as the move events do. With the player at x=0, an object
                    // at x=-1 and _Amount 90, the object turns by -90; with no Player-tagged
                    // object it also turns by -90.
                    v *= player?.transform.position.x <= x.transform.position.x ? 1 : -1;
                }
                // The target angle comes from eulerAngles at the start, so it is measured from the
                // current z rotation.
                LeanTween.rotateZ(x, x.transform.eulerAngles.z + v, _Sec);
            });
        }
    }
}
