namespace LansaNo.Touch {
	using System;
	using UnityEngine;
	using UniRx;

	/// <summary>
	/// Raises a double touch when this object's own collider is touched twice within
	/// ThresholdSeconds (the touches of its Touch2D): down on the second touch, up on its release.
	/// </summary>
	[RequireComponent(typeof(Touch2D))]
	public class DoubleTouch2D:MonoBehaviour,
		IObservableDoubleTouchDown, IObservableDoubleTouchUp
	{
		/// <summary>
		/// Longest time from the first touch to the second.
		/// </summary>
		[SerializeField]
		private float ThresholdSeconds = 0.3f;

		private Subject<Vector3> _StreamDoubleTouchDown = new Subject<Vector3>();

		private Subject<Vector3> _StreamDoubleTouchUp = new Subject<Vector3>();

		private void Start()
		{
			var touch = GetComponent<Touch2D>();
			DoubleClick.Pair(this, touch.OnTouchDown(), touch.OnTouchUp(), ThresholdSeconds, _StreamDoubleTouchDown, _StreamDoubleTouchUp);
		}

		public IObservable<Vector3> OnDoubleTouchDown() { return _StreamDoubleTouchDown; }

		public IObservable<Vector3> OnDoubleTouchUp() { return _StreamDoubleTouchUp; }
	}
}
