/*
 * Contract exposing a Unit stream; subscribers learn only that the event occurred.
 */
using System;
using UniRx;

namespace LansaNo.Touch
{
	public interface IObservableSwipeLeft
	{
		IObservable<Unit> OnSwipeLeft();
	}
}
