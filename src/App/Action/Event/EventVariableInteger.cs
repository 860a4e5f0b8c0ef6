/*
 * Writes _Value into the integer variable component on _Variable when a message arrives.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
	public class EventVariableInteger : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _Variable;
		[SerializeField] private int _Value;

		void IReceiveMessage.OnReceive()
		{
			_Variable.GetComponent<IVariable<int>>()?.
				Set(_Value);
		}
	}
}
