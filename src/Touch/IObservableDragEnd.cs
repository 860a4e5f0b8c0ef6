using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the point where a drag ends as a stream of positions.
	/// </summary>
	public interface IObservableDragEnd
	{
		IObservable<Vector3> OnDragEnd();
	}
}
