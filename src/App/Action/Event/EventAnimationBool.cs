/*
 * On receiving a message, sets the bool parameter _Name to _Value on the assigned Animator and on
 * every Animator found on _GameObject or its children.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

namespace LansaNo.App.Action.Event
{
	public class EventAnimationBool : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Animator _Anim;
		[SerializeField] private GameObject _GameObject;
		[SerializeField] private string _Name = string.Empty;
		[SerializeField] private bool _Value = true;

		void IReceiveMessage.OnReceive()
		{
			if(_Anim)
			{
				_Anim?.SetBool(_Name, _Value);
			}

			if (_GameObject != null)
			{
				_GameObject?.GetComponentsInChildren<Animator>().ToList()
					.ForEach(x => x.SetBool(_Name, _Value));
			}
		}
	}
}
