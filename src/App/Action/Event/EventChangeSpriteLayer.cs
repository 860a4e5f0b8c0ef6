/*
 * Puts a sprite on a stored sorting layer and order when a message arrives. With _IsOrigin set,
 * Start first records the sprite's current layer and order, so a later message restores those
 * values.
 */
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Event
{
	public class EventChangeSpriteLayer : MonoBehaviour, IReceiveMessage
	{
		[SerializeField]
		private SpriteRenderer _Sprite;
		[SerializeField]
		private bool _IsOrigin;
		[SerializeField, HideInInspector]
		private string _LayerName;
		[SerializeField, HideInInspector]
		private int _Order;

		void Start()
		{
			// Both ternaries always yield the sprite's value: when the values differ the sprite's
			// is taken, and when they match the stored one already equals it. For example, stored
			// "Default"/0 with sprite "Front"/3 becomes "Front"/3.
			if (_IsOrigin)
			{
				_LayerName = _LayerName != _Sprite.sortingLayerName ?
					_Sprite.sortingLayerName : _LayerName;
				_Order = _Order != _Sprite.sortingOrder ?
					_Sprite.sortingOrder : _Order;
			}
		}

		public void OnReceive()
		{
			// Nothing changes without a sprite or a layer name.
			if (_Sprite == null || _LayerName == null)
			{
				return;
			}
			_Sprite.sortingLayerName = _LayerName;
			_Sprite.sortingOrder = _Order;
		}
	}
}
