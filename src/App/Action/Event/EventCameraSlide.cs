/*
 * Slides the main camera toward a position when a message arrives, keeping the camera's current z,
 * and sends events to _CompleteAct when the tween ends. Messages that arrive while a slide is
 * running are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LansaNo.App.Action.Gimmick;
using LansaNo.Core;
using KoganeUnityLib;

namespace LansaNo.App.Action.Event
{
	public class EventCameraSlide : MonoBehaviour, IReceiveMessage
	{
		[SerializeField]
		private Vector2 _MovePos = Vector2.zero;
		[SerializeField]
		private Ease _Ease = Ease.Linear;
		[SerializeField]
		private bool _IsRelative = false;
		[SerializeField]
		private float _Sec = 0.0f;
		[SerializeField]
		private List<GameObject> _CompleteAct;

		/// <summary>
		/// True while no slide is running; it gates OnReceive and is set back only in the tween's
		/// completion callback.
		/// </summary>
		private bool _IsComplete = true;

		void Start()
		{
		}

		public void OnReceive()
		{
			if (!_IsComplete)
			{
				return;
			}
			_IsComplete = false;
			var camZ = Camera.main.transform.position.z;

			// With _IsRelative set, _MovePos is taken as an offset from the start position rather
			// than a world position; _Sec is the duration, and snapping is off.
			Camera.main.transform.
				DOMove(new Vector3(_MovePos.x, _MovePos.y, camZ), _Sec, false).
				SetEase(_Ease).
				SetRelative(_IsRelative).
				OnComplete(() => 
				{
					_IsComplete = true;
					_CompleteAct.ForEach(x =>
					{
						x?.SendEvent();
					});
				});
		}
	}
}
