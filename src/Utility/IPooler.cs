/*
 * Pooled objects implement Activation, which takes a callback, and parameterless Invalidation.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Utility
{
	/// <summary>プーラー</summary>
	public interface IPooler
	{
		void Activation( UnityAction actFinished );

		/// <summary>無効化</summary>
		void Invalidation();
	}
}
