/*
 * Sets the offset of 2D colliders in groups when a message arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
	public class EventColliderChangeOffset : MonoBehaviour, IReceiveMessage
	{
		/// <summary>
		/// One group: the single _Coll and every collider in _Colls get _Offset.
		/// </summary>
		[System.Serializable]
		public class Data
		{
			public Collider2D _Coll;
			public List<Collider2D> _Colls;
			public Vector2 _Offset;
		}

		[SerializeField]
		private List<Data> _Target;

		void Start()
		{
		}

		public void OnReceive()
		{
			// Groups apply in list order, so a collider listed twice ends with the later group's
			// _Offset; null colliders are skipped.
			_Target.ForEach(x =>
			{
				if (x._Coll != null)
				{
					x._Coll.offset = x._Offset;
				}
				foreach (var y in x._Colls)
				{
					if (y != null)
						y.offset = x._Offset;
				}
			});
		}

	}
}
