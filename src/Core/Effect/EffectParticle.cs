/*
 * Restarts every child particle system whenever the effect is enabled.
 */
namespace LansaNo.Core.Effect {

	//! パーティクルエフェクト
	public class EffectParticle : EffectBase {

		void OnEnable() {
			_Particles.ForEach( p => p.Play() );
		}
	}
}
