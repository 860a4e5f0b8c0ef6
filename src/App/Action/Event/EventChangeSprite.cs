/*
 * Puts one sprite on every SpriteRenderer in or under the listed GameObjects and on each directly
 * listed renderer.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventChangeSprite : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private List<SpriteRenderer> _SpriteRenderers;
        [SerializeField]
        private Sprite _Sprite;

        void IReceiveMessage.OnReceive()
        {
            // Children are included because GetComponentsInChildren also searches each object
            // itself and all of its descendants.
            _GameObjects
            .SelectMany(x => x.GetComponentsInChildren<SpriteRenderer>())
            .Concat(_SpriteRenderers)
            .ToList()
            .ForEach(x => x.sprite = _Sprite);
        }
    }
}
