using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the release that ends a double click as a stream of positions.
	/// </summary>
	public interface IObservableDoubleClickUp
	{
		IObservable<Vector3> OnDoubleClickUp();
	}
}
