using System;
using UnityEngine;

namespace LansaNo.Touch
{
	/// <summary>
	/// Exposes the positions of a drag as it moves.
	/// </summary>
	public interface IObservableDrag
	{
		IObservable<Vector3> OnDrag();
	}
}
