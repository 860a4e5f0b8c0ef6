/*
 * Writes _Value into the boolean variable component on _Variable when a message arrives.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
	public class EventVariableBoolean : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _Variable;
		[SerializeField] private bool _Value;

		void IReceiveMessage.OnReceive()
		{
			_Variable.GetComponent<IVariable<bool>>()?.
				Set(_Value);
		}
	}
}
