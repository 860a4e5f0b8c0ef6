/*
 * On receiving a message, fires the trigger _Name on the assigned Animator and on every Animator
 * under _GameObject; an unassigned target is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

namespace LansaNo.App.Action.Event
{
	public class EventAnimationTrigger : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Animator _Anim;
		[SerializeField] private GameObject _GameObject;
		[SerializeField] private string _Name = string.Empty;

		void IReceiveMessage.OnReceive()
		{
			if (_Anim)
			{
				_Anim?.SetTrigger(_Name);
			}

			if (_GameObject != null)
			{
				_GameObject?.GetComponentsInChildren<Animator>().ToList()
					.ForEach(x => x.SetTrigger(_Name));
			}
		}
	}
}
