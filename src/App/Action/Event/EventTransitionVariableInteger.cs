/*
 * Compares an integer variable on _Variable with _Value and sends events to _True or _False based
 * on the result.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
	public class EventTransitionVariableInteger : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _Variable;
		[SerializeField] private int _Type;
		[SerializeField] private int _Value;
		[SerializeField] private List<GameObject> _True;
		[SerializeField] private List<GameObject> _False;

		void IReceiveMessage.OnReceive()
		{
			var current = _Variable.GetComponent<IVariable<int>>().Get();
			var isTrue = false;
			// _Type picks the test: 0 is equal, 1 at least, 2 greater than, 3 at most, 4 less
			// than; any other value leaves isTrue false, so the _False list runs. For example,
			// current 3 with _Value 5 and _Type 4 gives true.
			switch (_Type)
			{
				case 0:
					isTrue = current == _Value;
					break;
				case 1:
					isTrue = current >= _Value;
					break;
				case 2:
					isTrue = current > _Value;
					break;
				case 3:
					isTrue = current <= _Value;
					break;
				case 4:
					isTrue = current < _Value;
					break;
			}
			// Null lists and null entries are skipped.
			if(isTrue)
			{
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
