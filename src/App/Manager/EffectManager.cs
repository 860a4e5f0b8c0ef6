/*
 * Gives typed access to the shared effect system. Instance casts the base singleton to
 * EffectManager, and Activate forwards the EffectType's integer value to the base Activate.
 */
using UnityEngine;
using LansaNo.App.Scene;

namespace LansaNo.App.Manager {
	[DisallowMultipleComponent]
	public class EffectManager : LansaNo.Core.Effect.EffectSystem {
		public new static EffectManager Instance {
			get {
				return (EffectManager)LansaNo.Core.Singleton<LansaNo.Core.Effect.EffectSystem>.Instance;
			}
		}

		public void Activate(EffectType type, Vector3 wpos, Quaternion rot, Transform parent = null) {
			base.Activate((int)type, wpos, rot, parent);
		}
	}
}
