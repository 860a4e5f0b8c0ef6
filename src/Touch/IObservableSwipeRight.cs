/*
 * Contract exposing a Unit stream, so emissions carry no payload for subscribers.
 */
using System;
using UniRx;

namespace LansaNo.Touch
{
	public interface IObservableSwipeRight
	{
		IObservable<Unit> OnSwipeRight();
	}
}
