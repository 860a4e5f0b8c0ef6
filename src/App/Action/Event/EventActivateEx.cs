/*
 * Sets groups of GameObjects active or inactive when a message arrives, and each group carries its
 * own target state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventActivateEx : MonoBehaviour, IReceiveMessage
	{
		/// <summary>
		/// One group: every object in _Targets gets SetActive(_Value).
		/// </summary>
		[System.Serializable]
		public class Target
		{
			public List<GameObject> _Targets;
			public bool _Value;

		}
		
		[SerializeField, HideInInspector] private List<Target> _TargetList;

		void Start()
		{
		}

		public void OnReceive()
		{
			// Groups run in list order, so an object listed in two groups ends with the later
			// group's value; null entries in _Targets are skipped.
			_TargetList.ForEach(x =>
			{
				foreach (var y in x._Targets)
				{
					if (y != null)
						y.SetActive(x._Value);
				}
			});
		}
	}
}
