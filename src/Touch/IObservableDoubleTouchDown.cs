using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the second touch of a double touch on an object as a stream of positions.
	/// </summary>
	public interface IObservableDoubleTouchDown
	{
		IObservable<Vector3> OnDoubleTouchDown();
	}
}
