/*
 * Sets flipX and flipY on every listed SpriteRenderer to the configured values. It assigns the
 * values instead of toggling them, so repeated calls give the same result.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventFlip : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private List<SpriteRenderer> _Sprite;
        [SerializeField] private bool _FlipX;
        [SerializeField] private bool _FlipY;

        void IReceiveMessage.OnReceive()
        {
            _Sprite.ForEach(x =>
            {
                x.flipX = _FlipX;
                x.flipY = _FlipY;
            });
        }
    }
}
