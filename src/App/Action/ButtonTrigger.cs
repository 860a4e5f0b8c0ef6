/*
 * Forwards pointer-down to the EventTrigger's handlers only while the cached Button is enabled and
 * interactable.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action {
	public class ButtonTrigger : EventTrigger {
		private Button _Btn;
		/// <summary>
		/// クリック
		/// </summary>
		public override void OnPointerDown (PointerEventData eventData) {
			_Btn = _Btn ?? GetComponent<Button>();
			if (_Btn.enabled && _Btn.interactable) {
				base.OnPointerDown (eventData);
			}
		}
	}
}
