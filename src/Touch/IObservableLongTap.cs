/*
 * Contract for a source that emits a Vector3 stream from OnLongTap.
 */
using System;
using UniRx;
using UnityEngine;

namespace LansaNo.Touch
{
	public interface IObservableLongTap
	{
		IObservable<Vector3> OnLongTap();
	}
}
