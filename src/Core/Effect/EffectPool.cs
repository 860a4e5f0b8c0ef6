/*
 * UniRx object pool whose new instances are copies of one prefab parented under a given transform.
 */
using UniRx.Toolkit;
using UnityEngine;

namespace LansaNo.Core.Effect {
	
	//! エフェクトのプーラー
	public class EffectPool : ObjectPool<EffectBase> {
		
		public EffectPool(Transform parentTransform, GameObject prefab) {
			_ParentTransform = parentTransform;
			_Prefab = prefab;
		}

		private readonly GameObject _Prefab;
		private readonly Transform _ParentTransform;
		
		protected override EffectBase CreateInstance() {
			GameObject go = UnityEngine.Object.Instantiate( _Prefab );
			go.transform.SetParent( _ParentTransform );
			// Null if the prefab has no EffectBase component.
			return go.GetComponent<EffectBase>();
		}
	}
}
