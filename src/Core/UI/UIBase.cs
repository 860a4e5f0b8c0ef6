/*
 * Base dialog that finds its Root object, opens on popup requests addressed to its type name, and
 * wires optional Close, Decide and Cancel buttons. Open and Close fade Root's CanvasGroup, call
 * the popup parameter's hooks and emit open and close stages on a subject that subclasses filter
 * through the On methods. A static transition flag, shared by every dialog, blocks all their
 * buttons while any fade runs. Decide and Cancel play their own sound, then close without the
 * close sound.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LansaNo.Core.UI {
	
	//! UIダイアログのベースクラス
	public class UIBase : MonoBehaviour {
		
		//! UIのActive状態時のフラグ
		public bool IsShow {
			get;
			set;
		}
		//! 最終シブリング番号
		public int SiblingIndex => transform.GetSiblingIndex();
		//! 背景有効度
		public virtual bool IsEnableBg => true;
		//! 背景色
		public virtual bool IsBgMask => true;

		protected GameObject _UI;
		protected CanvasGroup _CanvasGroup;
		protected Vector2 _CanvasSize;
		protected virtual float AnimSec {
			get;
			set;
		} = 0.3f;
		protected PopupParam _PopupParam;
		private bool _IsIgnoreCloseSe;
		protected enum OpenCloseType {
			PreOpen,
			PostOpen,
			PreClose,
			PostClose,
			Decide,
			Cancel,
		}
		Subject<OpenCloseType> _StreamOpenClose = new Subject<OpenCloseType>();
		//! トランジション状態
		public static bool IsTransition => _IsTransition;
		private static bool _IsTransition;
		
		protected virtual void Awake() {
			// Uses this object when its name equals the concrete type name, else a child with that
			// name; one of the two must exist.
			GameObject current = gameObject.name.Equals( GetType().Name ) ? gameObject : transform.Find( GetType().Name )?.gameObject;
			_UI = current.FindEx( "Root" );
			_CanvasGroup = _UI.GetComponent<CanvasGroup>();
			
			// Falls back to a parent CanvasScaler. _CanvasSize stays zero when none is found. A
			// missing component may be a fake null, so it is tested as a bool, not with ??.
			CanvasScaler canvas = current.GetComponent<CanvasScaler>();
			if( !canvas ) {
				canvas = current.GetComponentInParent<CanvasScaler>();
			}
			if( canvas ) {
				_CanvasSize = canvas.referenceResolution;
			}

			//ポップアップ
			Singleton<PopupSystem>.Instance.StreamPopup
				.Where( x => gameObject.activeInHierarchy )
				.Where( d => d.Param0.Equals( GetType().Name ))
				.Select( d => d.Param1 )
				.Subscribe( d => {
					// Only requests whose Param0 equals this type's name, and only while this
					// object is active in the hierarchy; the subscription ends with this object.
					_PopupParam = d;
					_PopupParam.UIBase = this;
					Open();
				} )
				.AddTo(this);
			
			//closeボタン
			GameObject buttonClose = _UI.FindObject("ButtonClose");
			// Each button is optional; clicks count only while shown and while no dialog is
			// fading.
			if(buttonClose != null) {
				Button btnClose = buttonClose.GetComponent<Button>();
				if(btnClose != null) {
					btnClose
						.OnClickAsObservable()
						.Where( _ => IsShow )
						.Where( _ => !_IsTransition )
						.Subscribe( _ => {
							Close();
						} );
				}
			}
			
			//decideボタン
			GameObject buttonDecide = _UI.FindObject("ButtonDecide");
			if(buttonDecide != null) {
				Button btnDecide = buttonDecide.GetComponent<Button>();
				if(btnDecide != null) {
					btnDecide
						.OnClickAsObservable()
						.Where( _ => IsShow )
						.Where( _ => !_IsTransition )
						.Subscribe( _ => {
							OnDecide();
						} );
				}
			}
			
			//cancelボタン
			GameObject buttonCancel = _UI.FindObject("ButtonCancel");
			// These returns end Awake, so setup placed after this point is skipped when the cancel
			// button is missing.
			if(buttonCancel == null) {
				return;
			}
			Button btnCancel = buttonCancel.GetComponent<Button>();
			if(btnCancel == null) {
				return;
			}
			btnCancel
				.OnClickAsObservable()
				.Where( _ => IsShow )
				.Where( _ => !_IsTransition )
				.Subscribe( _ => {
					OnCancel();
				} );
		}
		
		//! 開く
		public void Open() {
			// PreOpen fires before IsShow is set and PostOpen right after the fade starts;
			// CallOpen waits for the fade to end.
			_StreamOpenClose.OnNext( OpenCloseType.PreOpen );
			IsShow = true;
			_UI.SetActive( true );
			_IsIgnoreCloseSe = false;
			OpenAnim( () => {
				_PopupParam?.CallOpen();
			} );
			PlaySeOpen();
			_StreamOpenClose.OnNext( OpenCloseType.PostOpen );
		}

		//! 閉じる
		public void Close() {
			_StreamOpenClose.OnNext( OpenCloseType.PreClose );
			// Cleared at once so buttons stop reacting, while Root is hidden and the popup
			// parameter dropped only when the fade ends.
			IsShow = false;
			CloseAnim( () => {
				//非表示
				_UI.SetActive( false );
				_PopupParam?.CallClose();
				_PopupParam = null;
			} );
			// Decide and Cancel set the flag after playing their own sound, so the close sound is
			// skipped once.
			if( !_IsIgnoreCloseSe) {
				PlaySeClose();
			}
			_IsIgnoreCloseSe = false;
			_StreamOpenClose.OnNext( OpenCloseType.PostClose );
		}
		//! 決定
		public virtual void OnDecide() {
			_StreamOpenClose.OnNext( OpenCloseType.Decide );
			// Runs before Close, so the popup's decide hook precedes its close hook.
			_PopupParam?.CallDecide();
			PlaySeDecide();
			_IsIgnoreCloseSe = true;
			Close();
		}
		//! キャンセル
		public virtual void OnCancel() {
			_StreamOpenClose.OnNext( OpenCloseType.Cancel );
			_PopupParam?.CallCancel();
			PlaySeCancel();
			_IsIgnoreCloseSe = true;
			Close();
		}
		
		//! 開く直前アニメ
		protected virtual void OpenAnim( UnityAction cb ) {
			if( _CanvasGroup != null ) {
				_CanvasGroup.alpha = 0;
				// Fades alpha from 0 to 1 over AnimSec, 0.3 s by default; without a CanvasGroup
				// the callback runs at once and no transition is flagged.
				_IsTransition = true;
				LeanTween.alphaCanvas( _CanvasGroup, 1f, AnimSec ).setOnComplete( () => {
					cb?.Invoke();
					_IsTransition = false;
				} );
			}
			else {
				cb?.Invoke();
			}
		}
		//! 閉じた後アニメ
		protected virtual void CloseAnim( UnityAction cb ) {
			if( _CanvasGroup != null ) {
				// While set, every dialog's buttons ignore clicks; it clears only after the
				// callback.
				_IsTransition = true;
				LeanTween.alphaCanvas( _CanvasGroup, 0f, AnimSec ).setOnComplete( () => {
					_CanvasGroup.alpha = 0;
					cb?.Invoke();
					_IsTransition = false;
				} );
			}
			else {
				cb.Invoke();
			}
		}
		
		protected virtual void PlaySeOpen() {}
		protected virtual void PlaySeClose() {}
		protected virtual void PlaySeDecide() {
			Singleton<SoundSystem>.Instance?.PlaySe( 0 );
		}
		protected virtual void PlaySeCancel() {
			Singleton<SoundSystem>.Instance?.PlaySe( 1 );
		}

		protected IObservable<OpenCloseType> OnOpen() {
			// Each of these filters the one stage subject; PostOpen and PostClose are sent when
			// the fades start, not when they finish.
			return _StreamOpenClose.Where( x => x == OpenCloseType.PostOpen );
		}
		protected IObservable<OpenCloseType> OnPreOpen() {
			return _StreamOpenClose.Where( x => x == OpenCloseType.PreOpen );
		}
		protected IObservable<OpenCloseType> OnClose() {
			return _StreamOpenClose.Where( x => x == OpenCloseType.PostClose );
		}
		protected IObservable<OpenCloseType> OnPreClose() {
			return _StreamOpenClose.Where( x => x == OpenCloseType.PreClose );
		}
		protected IObservable<OpenCloseType> OnDecideObservable() {
			return _StreamOpenClose.Where( x => x == OpenCloseType.Decide );
		}
		protected IObservable<OpenCloseType> OnCancelObservable() {
			return _StreamOpenClose.Where( x => x == OpenCloseType.Cancel );
		}
	}
}
