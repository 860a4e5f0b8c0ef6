/*
 * Contract exposing a Unit stream; unlike touch contracts, no Vector3 is emitted.
 */
using System;
using UniRx;

namespace LansaNo.Touch
{
	public interface IObservableSwipeUp
	{
		IObservable<Unit> OnSwipeUp();
	}
}
