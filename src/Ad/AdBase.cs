/*
 * Shared show, hide and load state machine for the banner-style ads, with subclasses supplying the
 * SDK calls through the abstract hooks. Start registers the instance, does a setup load and builds
 * the texture. A single static _CurrentInstance is shared by every subclass, so switching from one
 * ad kind to another runs ChangeInstance and a reload before showing.
 */
using System;
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad {

	//! アドベース
	public abstract class AdBase : MonoBehaviour {

		protected bool _IsShow;
		private static AdBase _CurrentInstance;

		protected abstract void SetInstance( AdBase instance );
		protected abstract void ShowAd();
		protected abstract void HideAd();
		protected abstract void LoadAd( bool isSetup );
		protected abstract void CreateTexture();
		protected virtual void PostHideAd() {}
		protected virtual void ChangeInstance() {}

		protected virtual void Start() {
			_IsShow = false;
			SetInstance( this );
			LoadAd( true );
			CreateTexture();
		}
		public void ShowBase() {
			if( _IsShow ) {
				return;
			}
			_IsShow = true;
			if( _CurrentInstance != this ) {
				_CurrentInstance = this;
				ChangeInstance();
				LoadAd( false );
			}
			ShowAd();
		}
		public void HideBase() {
			if( !_IsShow ) {
				return;
			}
			_IsShow = false;
			HideAd();
			PostHideAd();
		}
		/// <summary>
		/// Leaves the ad loaded but hidden with _IsShow false, so the next ShowBase goes through.
		/// </summary>
		public void LoadBase() {
			if( _CurrentInstance != this ) {
				_CurrentInstance = this;
				ChangeInstance();
			}
			_IsShow = false;
			LoadAd( false );
			HideAd();
		}
		protected void CreateTexture( int width, int height, Func<int, int> offset = null ) {
		}
		private void CreateTexture( int x, int y, int width, int height ) {
		}
		private void OnGUI() {
		}
	}
}
