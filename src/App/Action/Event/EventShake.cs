/*
 * Shakes each listed object with a LeanTween move around its current position when a message
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventShake : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private List<GameObject> _GameObjects;
		[SerializeField] private Vector2 _Range = Vector2.zero;
		[SerializeField] private float _Sec = 0.1f;

		void IReceiveMessage.OnReceive()
		{
			_GameObjects.ForEach(x =>
			{
				// The move aims at the current position plus _Range, uses shake easing and a loop
				// count of 2, and lasts _Sec seconds.
				LeanTween.move(x, x.transform.position + (Vector3)_Range, _Sec).
					setEaseShake().setLoopCount(2);
			});
		}
	}
}
