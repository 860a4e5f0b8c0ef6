namespace LansaNo.Touch {
	using System;
	using UnityEngine;
	using UniRx;
	using UniRx.Triggers;

	/// <summary>
	/// Raises drag start, drag (each frame while held) and drag end, in world positions, for a
	/// finger that went down on this object's own collider.
	/// </summary>
	public class Drag2D:MonoBehaviour,
		IObservableDragStart, IObservableDrag, IObservableDragEnd
	{
		private Subject<Vector3> _StreamDragStart = new Subject<Vector3>();

		private Subject<Vector3> _StreamDrag = new Subject<Vector3>();

		private Subject<Vector3> _StreamDragEnd = new Subject<Vector3>();

		private void Start()
		{
			bool isDrag = false;

			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Where(_ => IsHit())
				.Do(_ => isDrag = true)
				.Subscribe(_ => _StreamDragStart.OnNext(WorldPoint()))
				.AddTo(this.gameObject);

			this.UpdateAsObservable()
				.Where(_ => isDrag && Input.GetMouseButton(0))
				.Subscribe(_ => _StreamDrag.OnNext(WorldPoint()))
				.AddTo(this.gameObject);

			this.UpdateAsObservable()
				.Where(_ => isDrag && Input.GetMouseButtonUp(0))
				.Do(_ => isDrag = false)
				.Subscribe(_ => _StreamDragEnd.OnNext(WorldPoint()))
				.AddTo(this.gameObject);
		}

		/// <summary>Whether the finger's press starts a drag: a 2D raycast from the main camera hits this object.</summary>
		protected virtual bool IsHit()
		{
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			return Physics2D.Raycast(ray.origin, ray.direction).collider?.gameObject == this.gameObject;
		}

		/// <summary>The finger's point on the 2D plane.</summary>
		protected static Vector3 WorldPoint()
		{
			var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.z = 0f;
			return pos;
		}

		public IObservable<Vector3> OnDragStart() { return _StreamDragStart; }

		public IObservable<Vector3> OnDrag() { return _StreamDrag; }

		public IObservable<Vector3> OnDragEnd() { return _StreamDragEnd; }
	}
}
