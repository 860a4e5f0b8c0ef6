namespace LansaNo.Touch {
	using System;
	using UnityEngine;
	using UniRx;
	using UniRx.Triggers;

	/// <summary>
	/// Raises a long tap, at the finger's world position, once a finger has stayed down for
	/// HoldSeconds; a finger lifted sooner raises nothing.
	/// </summary>
	public class LongTap:MonoBehaviour,
		IObservableLongTap
	{
		[SerializeField]
		private float HoldSeconds = 1f;

		private Subject<Vector3> _StreamLongTap = new Subject<Vector3>();

		private void Start()
		{
			// Seconds the finger has been down; below zero while no press is being timed.
			float held = -1f;

			this.UpdateAsObservable()
				.Do(_ => held = Input.GetMouseButtonDown(0) ? 0f : held)
				.Do(_ => held = Input.GetMouseButton(0) && held >= 0f ? held + Time.deltaTime : -1f)
				.Where(_ => held >= HoldSeconds)
				.Do(_ => held = -1f)
				.Subscribe(_ =>
				{
					var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					pos.z = 0f;
					_StreamLongTap.OnNext(pos);
				})
				.AddTo(this.gameObject);
		}

		public IObservable<Vector3> OnLongTap() { return _StreamLongTap; }
	}
}
