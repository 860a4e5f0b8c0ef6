/*
 * On receiving a message, each listed object starts a LeanTween alpha fade toward _Alpha lasting
 * _Sec seconds (one by default).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
	public class EventAlpha : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private List<GameObject> _GameObjects;
		[SerializeField] private float _Alpha;
		[SerializeField] private float _Sec = 1f;

		void IReceiveMessage.OnReceive()
		{
			_GameObjects.ForEach(x =>
			{
				LeanTween.alpha(x, _Alpha, _Sec);
			});
		}
	}
}
