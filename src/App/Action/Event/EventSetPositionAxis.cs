/*
 * Copies only the chosen axes of _Target's position onto _Move when a message arrives.
 */
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventSetPositionAxis : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Transform _Move;
		[SerializeField] private Transform _Target;
		[SerializeField] private bool _X;
		[SerializeField] private bool _Y;
		[SerializeField] private bool _Z;

		void IReceiveMessage.OnReceive()
		{
			// The copy starts from _Move's own position, so unchecked axes stay put; for example,
			// with only _X set, _Move shifts horizontally to _Target's x.
			var targetPos = _Move.position;
			if (_X)
			{
				targetPos.x = _Target.position.x;
			}
			if (_Y)
			{
				targetPos.y = _Target.position.y;
			}
			if (_Z)
			{
				targetPos.z = _Target.position.z;
			}
			_Move.position = targetPos;
		}
	}
}
