/*
 * Contract for a source that emits a Vector3 stream from OnTouchDown.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.Touch
{
	public interface IObservableTouchDown
	{
		IObservable<Vector3> OnTouchDown();
	}
}
