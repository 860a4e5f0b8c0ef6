/*
 * Sends events to each listed object _Sec seconds after a message arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace LansaNo.App.Action.Event
{
	public class EventWait : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private List<GameObject> _Gameobjects;
		[SerializeField] private float _Sec;

		void IReceiveMessage.OnReceive()
		{
			// The subscription is not stored, so each message starts its own delay, and several
			// messages give several sends; null entries are skipped.
			Observable.ReturnUnit()
				.Delay(TimeSpan.FromSeconds(_Sec))
				.Subscribe(_ =>
				{
					_Gameobjects.ForEach(x =>
					{
						x?.SendEvent();
					});
				});
		}
	}
}
