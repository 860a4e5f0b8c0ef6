/*
 * Assembly-internal contract whose OnStream emits Unit, signalling occurrence without any value.
 */
using System;
using UniRx;

namespace LansaNo.Utility
{
	internal interface IObservableDefault
	{
		IObservable<Unit> OnStream();
	}
}
