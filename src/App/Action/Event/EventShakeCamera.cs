/*
 * Gives the main camera a brief shake: a 0.1 second LeanTween shake move toward an offset of 0.1
 * on every axis.
 */
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventShakeCamera : MonoBehaviour, IReceiveMessage
	{

		void IReceiveMessage.OnReceive()
		{
			LeanTween.move(Camera.main.gameObject, Camera.main.transform.position + Vector3.one * 0.1f, 0.1f).
				setEaseShake();
		}
	}
}
