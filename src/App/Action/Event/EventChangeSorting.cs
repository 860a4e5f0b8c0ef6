/*
 * Gives one sorting layer name and order to every SpriteRenderer in or under the listed
 * GameObjects and to each directly listed renderer.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventChangeSorting : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private List<GameObject> _GameObjects;
        [SerializeField]
        private List<SpriteRenderer> _SpriteRenderers;
        [SerializeField]
        private string _LayerNamer;
        [SerializeField]
        private int _Order;

        void IReceiveMessage.OnReceive()
        {
            // A renderer reached both through a GameObject and through _SpriteRenderers is set
            // twice, to the same values.
            _GameObjects
            .SelectMany(x => x.GetComponentsInChildren<SpriteRenderer>())
            .Concat(_SpriteRenderers)
            .ToList()
            .ForEach(x => {
                x.sortingLayerName = _LayerNamer;
                x.sortingOrder = _Order;
            });
        }
    }
}
