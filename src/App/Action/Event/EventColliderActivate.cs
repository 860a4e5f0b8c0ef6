/*
 * Enables or disables 2D colliders in groups when a message arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventColliderActivate : MonoBehaviour, IReceiveMessage
	{
		/// <summary>
		/// One group: the single _Coll and every collider in _Colls get enabled = _Value.
		/// </summary>
		[System.Serializable]
		public class Data
		{
			public Collider2D _Coll;
			public List<Collider2D> _Colls;
			public bool _Value;
		}

		[SerializeField]
		private List<Data> _Target;

		void Start()
		{
		}

		public void OnReceive()
		{
			// Groups apply in list order, so a collider in several groups keeps the last group's
			// value; null colliders are skipped.
			_Target.ForEach(x =>
			{
				if (x._Coll != null)
				{
					x._Coll.enabled = x._Value;
				}
				foreach (var y in x._Colls)
				{
					if (y != null)
						y.enabled = x._Value;
				}
			});
		}

	}
}
