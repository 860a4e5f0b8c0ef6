using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
	public class EventActivate : MonoBehaviour, IReceiveMessage
	{
		[Serializable]
		public class Target
		{
			public GameObject _GameObject;
			public bool _Value;
		}

		[SerializeField] private List<GameObject> _GameObjects;
		[SerializeField] private List<Target> _Targets;
		[SerializeField] private bool _Value = true;

		/// <summary>
		/// With no list, or an empty one, the object itself is switched on or off; with a list, each
		/// of those objects is, and then each Target gets its own value.
		/// </summary>
		void IReceiveMessage.OnReceive()
		{
			if (_GameObjects == null || _GameObjects.Count == 0)
			{
				gameObject.SetActive(_Value);
			}
			else
			{
				_GameObjects.ForEach(x =>
				{
					x.SetActive(_Value);
				});
			}

			// _Targets must not be null, unlike _GameObjects.
			_Targets.ForEach(x =>
			{
				if(x._GameObject != null)
				{
					x._GameObject.SetActive(x._Value);
				}
			});
		}
	}
}
