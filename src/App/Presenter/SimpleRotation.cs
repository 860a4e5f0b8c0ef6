/*
 * Rotates the object about local z by _Speed degrees each frame, so speed depends on frame rate.
 */
using UnityEngine;

using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Presenter {
	public class SimpleRotation : MonoBehaviour {
		[SerializeField] private float _Speed;

		private void Start () {
			this.UpdateAsObservable ()
				.Where (_ => enabled)
				.Subscribe (_ => transform.Rotate (Vector3.forward, _Speed));
		}
	}
}
