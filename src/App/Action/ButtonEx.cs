/*
 * Turns a press or hover into a repeating click. Pointer down or enter sets _IsOn, and pointer up
 * or exit clears it. On every frame while it is set and the Button is enabled and interactable,
 * onClick is invoked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action {
	/// <summary>
	/// ボタン拡張
	/// </summary>
	public class ButtonEx : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {
		public UnityEvent onClick;

		private bool _IsOn = false;

		private void Start () {
			var btn = GetComponent<Button> ();

			this.UpdateAsObservable ()
				.Where (_ => _IsOn)
				.Where (_ => btn.enabled)
				.Where (_ => btn.interactable)
				.Subscribe (_ => onClick.Invoke ());
		}

		void IPointerDownHandler.OnPointerDown (PointerEventData ped) {
			_IsOn = true;
		}

		void IPointerUpHandler.OnPointerUp (PointerEventData ped) {
			_IsOn = false;
		}

		void IPointerEnterHandler.OnPointerEnter (PointerEventData ped) {
			_IsOn = true;
		}

		void IPointerExitHandler.OnPointerExit (PointerEventData ped) {
			_IsOn = false;
		}
	}
}
