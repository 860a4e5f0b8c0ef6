/*
 * Reads a boolean variable from _Variable and sends events to the _True or _False list depending
 * on its value.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
	public class EventTransitionVariableBoolean : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _Variable;
		[SerializeField] private List<GameObject> _True;
		[SerializeField] private List<GameObject> _False;

		void IReceiveMessage.OnReceive()
		{
			if (_Variable.GetComponent<IVariable<bool>>().Get())
			{
				// Null lists and null entries are skipped.
				_True?.ForEach(x =>
				{
					x?.SendEvent();
				});
			}
			else
			{
				_False?.ForEach(x =>
				{
					x?.SendEvent();
				});
			}
		}
	}
}
