/*
 * Turns player control off or on by writing _IsDisable to IsDisableControl of the Stage component
 * on the object tagged "Stage".
 */
using UnityEngine;
using LansaNo.App.Scene;

namespace LansaNo.App.Action.Event
{
	public class EventSetControl : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private bool _IsDisable;

		void IReceiveMessage.OnReceive()
		{
			GameObject.FindWithTag("Stage").GetComponent<Stage>().IsDisableControl = _IsDisable;
		}
	}
}
