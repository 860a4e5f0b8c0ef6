using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the second press of a double click as a stream of positions.
	/// </summary>
	public interface IObservableDoubleClickDown
	{
		IObservable<Vector3> OnDoubleClickDown();
	}
}
