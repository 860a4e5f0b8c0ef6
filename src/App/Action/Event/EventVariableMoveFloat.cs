/*
 * Tweens a float variable on _Variable from its current value to _Target over _Time seconds,
 * writing each step back, and sends an event to _GameObject when the tween ends.
 */
using UnityEngine;
using LansaNo.App.Action.Gimmick;

namespace LansaNo.App.Action.Event
{
	public class EventVariableMoveFloat : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _GameObject;
		[SerializeField] private GameObject _Variable;
		[SerializeField] private float _Target;
		[SerializeField] private float _Time;

		/// <summary>
		/// LeanTween id of the last started tween; it stays -1 until the first message.
		/// </summary>
		private int _Id = -1;

		/// <summary>
		/// A new message cancels a tween still running and starts from the variable's value.
		/// </summary>
		void IReceiveMessage.OnReceive()
		{
			if (_Id >= 0)
			{
				LeanTween.cancel(_Id);
			}
			var variable = _Variable.GetComponent<IVariable<float>>();
			// Each update writes the tweened value back with Set, for example stepping from 0
			// toward 10 over 2 seconds.
			_Id = LeanTween.value(variable.Get(), _Target, _Time)
				.setOnUpdate(x =>
				{
					variable.Set(x);
				})
				.setOnComplete(() =>
				{
					_GameObject?.SendEvent();
				})
				.uniqueId;
		}

		/// <summary>
		/// Cancels the tween when the component is disabled, so no further Set or completion event
		/// comes from it.
		/// </summary>
		void OnDisable()
		{
			if (_Id >= 0)
			{
				LeanTween.cancel(_Id);
			}
		}
	}
}
