/*
 * Moves _Move to _Target's position when a message arrives, and then sets _Move's z to 0.
 */
using UnityEngine;
using LansaNo.Core;
using UnityEngine.Serialization;

namespace LansaNo.App.Action.Event
{
	public class EventSetPosition : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Transform _Move;
		/// <summary>
		/// Keeps values saved under the earlier field name "_Targer" when the data is loaded.
		/// </summary>
		[FormerlySerializedAs("_Targer")]
		[SerializeField] private Transform _Target;

		void IReceiveMessage.OnReceive()
		{
			_Move.position = _Target.position;
			_Move.SetPositionZ(0);
		}
	}
}
