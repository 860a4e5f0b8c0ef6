/*
 * Pooled effect that hides itself on Awake and, each frame while active, checks its child particle
 * systems; once none is alive it calls OnFinished and deactivates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Core.Effect {
	
	//! エフェクトベース
	public abstract class EffectBase : MonoBehaviour {

		public UnityAction OnFinished {
			get;
			set;
		} = null;

		protected List<ParticleSystem> _Particles = new List<ParticleSystem>();
		
		
		protected virtual void Awake() {
			_Particles = GetComponentsInChildren<ParticleSystem>().ToList();
			gameObject.SetActive( false );
		}
		protected virtual void Start() {}
		protected virtual void Update() {
			bool isAlive = false;
			_Particles.ForEach( p => {
				if( p.IsAlive( true )) {
					isAlive = true;
				}
			} );
			// With no particle systems this ends on the first active frame.
			if( !isAlive) {
				OnFinished?.Invoke();
				gameObject.SetActive( false );
			}
		}
	}
}
