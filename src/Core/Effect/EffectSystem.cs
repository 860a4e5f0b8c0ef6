/*
 * Singleton that builds one pool per inspector entry in Start and hands out effects by index.
 * Activate rents, places and optionally reparents an effect, and its OnFinished sends it back
 * under this object and into its pool.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace LansaNo.Core.Effect {

	//! エフェクトの管理システム
	public abstract class EffectSystem : Singleton<EffectSystem> {

		[System.Serializable]
		private class PoolData {
			public GameObject Prefab;
			public int Num = 1;
		}
		[SerializeField]
		private List<PoolData> _Prefabs = new List<PoolData>();
		private List<EffectPool> _Pooler = new List<EffectPool>();

		
		private void Start() {
			foreach( PoolData p in _Prefabs ) {
				EffectPool pool = new EffectPool(transform, p.Prefab);
				// Subscribing is what starts the preload.
				pool.PreloadAsync( p.Num, p.Num ).Subscribe();
				_Pooler.Add( pool );
			}
		}

		private void OnDestroy() {
			_Pooler.ForEach( x => x.Dispose() );
			_Pooler.Clear();
		}
		
		protected GameObject Activate( int type, Vector3 wpos, Quaternion rot, Transform parent = null ) {
			// type is the index into _Prefabs; e.g. with 3 entries, type 3 or -1 returns null, as
			// does any type before Start has run.
			if( type < 0 || type >= _Pooler.Count ) {
				return null;
			}
			EffectBase effect = _Pooler[ type ].Rent();
			if( effect == null ) {
				return null;
			}
			effect.transform.position = wpos;
			effect.transform.rotation = rot;
			if( parent != null ) {
				effect.transform.SetParent( parent, true );
			}
			// Replaced on every rent, so only the current use's hand-back runs.
			effect.GetComponent<EffectBase>().OnFinished = () => {
				effect.transform.SetParent( transform );
				_Pooler[ type ].Return( effect );
			};
			return effect.gameObject;
		}
	}
}
