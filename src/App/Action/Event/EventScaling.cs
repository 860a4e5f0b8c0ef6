/*
 * Starts a LeanTween scale tween on each listed object toward _Amount over _Sec seconds when a
 * message arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventScaling : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private List<GameObject> _GameObjects;
		[SerializeField] private Vector2 _Amount = Vector2.zero;
		[SerializeField] private float _Sec = 1.0f;

		void IReceiveMessage.OnReceive()
		{
			_GameObjects.ForEach(x =>
			{
				// _Amount converts to a Vector3 with z 0, and that is the z target of the scale.
				LeanTween.scale(x, _Amount, _Sec);
			});
		}
	}
}
