/*
 * Asks the object tagged "Player" to warp to _Trans when a message arrives; nothing happens if no
 * such object is found.
 */
using UnityEngine;
using LansaNo.App.Action.Player;

namespace LansaNo.App.Action.Event
{
	public class EventWarp : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Transform _Trans;

		void IReceiveMessage.OnReceive()
		{
			GameObject.FindWithTag("Player")?.
				GetComponent<Player.Player>().SetWarp(_Trans);
		}
	}
}
