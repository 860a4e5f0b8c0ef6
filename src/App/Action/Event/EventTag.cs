/*
 * Sets the tag of every listed object to _Tag, which is "Player" unless changed, when a message
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventTag : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private List<GameObject> _GameObjects;
		[SerializeField, HideInInspector] string _Tag = "Player";

		void IReceiveMessage.OnReceive()
		{
			_GameObjects.ForEach(x =>
			{
				x.tag = _Tag;
			});
		}
	}
}
