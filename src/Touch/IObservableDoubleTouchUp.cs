using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the release that ends a double touch on an object as a stream of positions.
	/// </summary>
	public interface IObservableDoubleTouchUp
	{
		IObservable<Vector3> OnDoubleTouchUp();
	}
}
