/*
 * Keeps a single AdsManager across scene loads. Any duplicate destroys its own GameObject, and the
 * kept one is moved to the scene root first so that DontDestroyOnLoad can apply to it.
 */
using UnityEngine;
using LansaNo.Core;
using LansaNo.Utility;
using KoganeUnityLib;
using UniRx;
using UnityEngine.UI;

namespace LansaNo.App.Manager {
	public class AdsManager : Singleton<AdsManager> {
		public void Awake() {
			if (Singleton<AdsManager>.Instance != this) {
				GameObject.Destroy(this.gameObject);
				return;
			}

			this.gameObject.transform.parent = null;
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
	}
}
