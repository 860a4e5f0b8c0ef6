/*
 * Contract for a source that emits a Vector3 stream from OnDragStart.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.Touch
{
	public interface IObservableDragStart
	{
		IObservable<Vector3> OnDragStart();
	}
}
