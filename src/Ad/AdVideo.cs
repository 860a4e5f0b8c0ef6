/*
 * Static entry for rewarded video: Show stores the callbacks on the last-started instance and asks
 * the subclass to play, and the subclass reports SDK events back through OpenAd, Complete and
 * CloseAd. BGM is paused on open and resumed on close.
 */
using System;
using UniRx;
using LansaNo.App.Manager;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.Ad {

	//! ビデオ
	public abstract class AdVideo : MonoBehaviour {

		private static AdVideo _Instance;
		protected ReactiveProperty<bool> _StreamLoad = new ReactiveProperty<bool>();
		private UnityAction _CompleteCallback;
		private UnityAction _FailedCallback;
		private bool _IsCloseAct;
		private bool _IsComplete;

		protected abstract void ShowAd();
		protected virtual void Start() {
			_Instance = this;
		}

		protected void OpenAd() {
			SoundManager.Instance?.PauseBgm();
		}
		protected void CloseAd() {
			// With closeAct the result waits for the close: the complete callback if Complete came
			// first, else the failed one. Without closeAct nothing fires here.
			if( _IsCloseAct ) {
				if( _IsComplete ) {
					_CompleteCallback?.Invoke();
				}
				else {
					_FailedCallback?.Invoke();
				}
			}
			SoundManager.Instance?.ResumeBgm();
		}
		protected void Complete() {
			Debug.Log( "IS_AdVideo_Complete!" );
			if( !_IsCloseAct ) {
				_CompleteCallback?.Invoke();
				return;
			}
			_IsComplete = true;
		}
		public static void Show( UnityAction completeCb, bool closeAct = false, UnityAction failedCb = null ) {
			// With no instance, neither callback ever runs.
			if( _Instance == null ) {
				return;
			}
			_Instance._IsComplete = false;
			_Instance._IsCloseAct = closeAct;
			_Instance._CompleteCallback = null;
			_Instance._FailedCallback = null;
			_Instance._CompleteCallback = completeCb;
			_Instance._FailedCallback = failedCb;
			_Instance.ShowAd();
		}
		public static IObservable<bool> OnStream() {
			if( _Instance == null ) {
				return null;
			}
			return _Instance._StreamLoad;
		}
	}
}
