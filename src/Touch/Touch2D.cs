/*
 * Reports presses and releases of the mouse button that land on this object's 2D collider. It
 * casts a ray from the main camera at the mouse position and emits the world-space hit point. A
 * press on the object sets a flag shared by both pipelines. A release counts only while the flag
 * is set, clears it, and is emitted only if the pointer is still over the object.
 */
namespace LansaNo.Touch {
	using System;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UniRx;
	using UniRx.Triggers;

	public class Touch2D:MonoBehaviour,
		IObservableTouchDown, IObservableTouchUp
	{
		// クリック
		private Subject<Vector3> _StreamTouchDown = new Subject<Vector3>();

		// クリック離す
		private Subject<Vector3> _StreamTouchUp = new Subject<Vector3>();

		/******************************
		 * MonoBehaviour
		 ******************************/

		private void Start()
		{
			
			// Shared by closure, so a release over the object without an earlier press on it is
			// ignored.
			bool isTouch=false;// タッチしているか

			// クリックしたとき
			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonDown(0))

				// スクリーン座標からレイジンするレイを作成
				.Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))

				// rayを飛ばして当たり判定を計算
				.Select(ray => Physics2D.Raycast (ray.origin, ray.direction))

				// 当たったか
				.Where(hit => hit.collider?.gameObject == this.gameObject)
				.Do(_=> isTouch = true)

				// ここ以下を実行
				.Subscribe(hit => _StreamTouchDown.OnNext(hit.point))
				.AddTo(this.gameObject);

			// クリックを離したとき
			this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonUp(0) && isTouch)
				.Do(_=> isTouch = false)

				// スクリーン座標からレイジンするレイを作成
				.Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))

				// rayを飛ばして当たり判定を計算
				.Select(ray => Physics2D.Raycast (ray.origin, ray.direction))

				// 当たったか
				.Where(hit => hit.collider?.gameObject == this.gameObject)

				// ここ以下を実行
				.Subscribe(hit => _StreamTouchUp.OnNext(hit.point))
				.AddTo(this.gameObject);

		}

		// タッチした瞬間(タッチした位置が返却される)
		public IObservable<Vector3> OnTouchDown() { return _StreamTouchDown; }

		// タッチした時(離れた時)
		public IObservable<Vector3> OnTouchUp() { return _StreamTouchUp; }


	}
}
