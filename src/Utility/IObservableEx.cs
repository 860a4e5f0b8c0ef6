/*
 * Implementers choose T and return a stream of T from OnStream.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Utility
{
	// <summary>汎用オブザーバブルインターフェイス</summary>
	public interface IObservableEx<T>
	{
		IObservable<T> OnStream();
	}
}
