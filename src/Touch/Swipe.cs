/*
 * Turns mouse-button presses into swipe and tap events. Each press waits for a release within
 * ThresholdSenconds, and the vector from release to press decides the event. Five separate
 * pipelines subscribe to the press stream and push to their own Subject. A move of at least
 * ThresholdDistance becomes a swipe along its larger axis, and a shorter one becomes a tap. A late
 * release produces nothing. The streams are exposed only through explicit interface
 * implementations, so callers must use the interface types.
 */
namespace LansaNo.Touch {
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UniRx;
	using UniRx.Triggers;
	using System;

	public class Swipe:MonoBehaviour,
		IObservableSwipeUp, IObservableSwipeDown, IObservableSwipeRight, IObservableSwipeLeft, IObservableTouchUp 
	{
		[SerializeField]
		private float ThresholdSenconds = 1f;

		/// <summary>
		/// Compared squared against sqrMagnitude, so 100 means a move of 100 screen pixels.
		/// </summary>
		[SerializeField]
		private float ThresholdDistance = 100f;

		// スワイプ 左
		private Subject<Unit> _StreamSwipeLeft = new Subject<Unit>();

		// スワイプ 右
		private Subject<Unit> _StreamSwipeRight = new Subject<Unit>();

		// スワイプ 下
		private Subject<Unit> _StreamSwipeDown = new Subject<Unit>();

		// スワイプ 上
		private Subject<Unit> _StreamSwipeUp = new Subject<Unit>();

		// タッチ 上
		private Subject<Vector3> _StreamTapUp = new Subject<Vector3>();

		/******************************
		 * MonoBehaviour
		 ******************************/

		private void Start()
		{
			//クリックを始点
			//個数制限には TakeUntil Take First を使用
			var start = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))
				.Select(_ => Input.mousePosition);

			// The end stream is cold: each press subscribes afresh, so the timer starts at that
			// press and Take(1) keeps only the first release.
			var end = this.UpdateAsObservable()
			//クリックした 閾値秒 経過を取得
			.TakeUntil(Observable.Timer(System.TimeSpan.FromSeconds(ThresholdSenconds)))

			//クリックが離れたとき
			.Where(_ => Input.GetMouseButtonUp(0))
			.Select(_=> Input.mousePosition)

			//一つだけを取得
			.Take(1);

			//スワイプ左
			start.SelectMany(startPos => end.Select(endPos => startPos - endPos))
				//閾値より大きいか
				.Where(v => v.sqrMagnitude >= ThresholdDistance * ThresholdDistance )
				//大きい向きは左右か
				.Where(v => Mathf.Abs(v.x) >= Mathf.Abs(v.y))
				//左右どちらか
				.Where(v => v.x >= 0)
				.Subscribe(_ =>
				{
					// v is press minus release, so a positive x means the pointer moved left.
					// Example: press (500,500) and release (380,530) give v (120,-30), with
					// sqrMagnitude 15300 ≥ 10000 and |x| ≥ |y|, so this is a left swipe. A tie
					// goes to left or right.
					_StreamSwipeLeft.OnNext(Unit.Default);
				});


			//スワイプ右
			start.SelectMany(startPos => end.Select(endPos => startPos - endPos))
				//閾値より大きいか
				.Where(v => v.sqrMagnitude >= ThresholdDistance * ThresholdDistance )
				//大きい向きは左右か
				.Where(v => Mathf.Abs(v.x) >= Mathf.Abs(v.y))
				//左右どちらか
				.Where(v => v.x < 0)

				.Subscribe(_ =>
				{
					_StreamSwipeRight.OnNext(Unit.Default);
				});

			//スワイプ下
			start.SelectMany(startPos => end.Select(endPos => startPos - endPos))
				//閾値より大きいか
				.Where(v => v.sqrMagnitude >= ThresholdDistance * ThresholdDistance )
				//大きい向きは左右か
				.Where(v => Mathf.Abs(v.x) < Mathf.Abs(v.y))
				//上下どちらか
				.Where(v => v.y >= 0)
				.Subscribe(_ =>
				{
					// Mouse y grows upward, so a positive v.y means the release was lower than the
					// press.
					_StreamSwipeDown.OnNext(Unit.Default);
				});

			//スワイプ 上
			start.SelectMany(startPos => end.Select(endPos => startPos - endPos))
				//閾値より大きいか
				.Where(v => v.sqrMagnitude >= ThresholdDistance * ThresholdDistance )
				//大きい向きは左右か
				.Where(v => Mathf.Abs(v.x) < Mathf.Abs(v.y))
				//上下どちらか
				.Where(v => v.y < 0)
				.Subscribe(_ =>
				{
					_StreamSwipeUp.OnNext(Unit.Default);
				});

			//スワイプ 未 = タッチ
			start.SelectMany(startPos => end.Select(endPos => startPos - endPos))
				//閾値より小さいか
				.Where(v => v.sqrMagnitude < ThresholdDistance * ThresholdDistance )
				.Subscribe(_ =>
				{
					// Sends the mouse position at release, read in the same frame.
					_StreamTapUp.OnNext(Input.mousePosition);
				});
		}

		/******************************
		 * IObservableSwipeLeft
		 ******************************/
		/// <summary>
		/// スワイプが左向きになったとき
		/// </summary>
		IObservable<Unit> IObservableSwipeLeft.OnSwipeLeft() { return _StreamSwipeLeft; }

		/******************************
		 * IObservableSwipeRight
		 ******************************/
		/// <summary>
		/// スワイプが右向きになったとき
		/// </summary>
		IObservable<Unit> IObservableSwipeRight.OnSwipeRight() { return _StreamSwipeRight; }

		/******************************
		 * IObservableSwipeDown
		 ******************************/
		/// <summary>
		/// スワイプが下向きになったとき
		/// </summary>
		IObservable<Unit> IObservableSwipeDown.OnSwipeDown() { return _StreamSwipeDown; }

		/******************************
		 * IObservableSwipeUp
		 ******************************/
		/// <summary>
		/// スワイプが上向きになったとき
		/// </summary>
		IObservable<Unit> IObservableSwipeUp.OnSwipeUp() { return _StreamSwipeUp; }



		/******************************
		 * IObservableTouchUp
		 ******************************/
		/// <summary>
		/// タッチした時(離れた時)
		/// </summary>
		IObservable<Vector3> IObservableTouchUp.OnTouchUp() { return _StreamTapUp; }

	}
}
