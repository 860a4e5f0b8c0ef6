/*
 * Contract for a source that emits a Vector3 stream from OnTouchUp.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.Touch
{
	public interface IObservableTouchUp
	{
		IObservable<Vector3> OnTouchUp();
	}
}
