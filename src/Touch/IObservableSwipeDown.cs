/*
 * Contract exposing a Unit stream, so each emission signals an event without data.
 */
using System;
using UniRx;

namespace LansaNo.Touch
{
	public interface IObservableSwipeDown
	{
		IObservable<Unit> OnSwipeDown();
	}
}
