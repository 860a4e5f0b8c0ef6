namespace LansaNo.Touch {
	using System;
	using UnityEngine;
	using UniRx;
	using UniRx.Triggers;

	/// <summary>
	/// Raises a double click when mouse button 0 is pressed twice anywhere within ThresholdSeconds:
	/// down on the second press, up on its release.
	/// </summary>
	public class DoubleClick:MonoBehaviour,
		IObservableDoubleClickDown, IObservableDoubleClickUp
	{
		/// <summary>
		/// Longest time from the first press to the second.
		/// </summary>
		[SerializeField]
		private float ThresholdSeconds = 0.3f;

		private Subject<Vector3> _StreamDoubleClickDown = new Subject<Vector3>();

		private Subject<Vector3> _StreamDoubleClickUp = new Subject<Vector3>();

		private void Start()
		{
			var down = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Select(_ => Input.mousePosition);
			var up = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonUp(0))
				.Select(_ => Input.mousePosition);
			Pair(this, down, up, ThresholdSeconds, _StreamDoubleClickDown, _StreamDoubleClickUp);
		}

		/// <summary>
		/// Sends a down that comes within seconds of the one before to doubleDown, and the next up
		/// to doubleUp. A pair is used up, so a third quick down starts a new one.
		/// </summary>
		internal static void Pair(Component owner, IObservable<Vector3> down, IObservable<Vector3> up, float seconds,
			IObserver<Vector3> doubleDown, IObserver<Vector3> doubleUp)
		{
			var last = float.NegativeInfinity;
			var isDouble = false;
			down.Subscribe(pos =>
				{
					isDouble = Time.time - last <= seconds;
					last = isDouble ? float.NegativeInfinity : Time.time;
					if (isDouble) doubleDown.OnNext(pos);
				})
				.AddTo(owner);
			up.Where(_ => isDouble)
				.Do(_ => isDouble = false)
				.Subscribe(doubleUp.OnNext)
				.AddTo(owner);
		}

		public IObservable<Vector3> OnDoubleClickDown() { return _StreamDoubleClickDown; }

		public IObservable<Vector3> OnDoubleClickUp() { return _StreamDoubleClickUp; }
	}
}
