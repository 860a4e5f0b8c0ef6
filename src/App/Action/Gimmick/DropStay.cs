/*
 * Stops a falling 2D body at a fixed height and then fires events. On each physics step, while the
 * body is dynamic, enabled and not finished, it checks whether the body has reached _StopPosY; if
 * so it zeroes the velocity and snaps y there. With _IsBounce set, the first landing adds an
 * upward push of _AddForceY instead of stopping, and the next landing finishes: the body turns
 * kinematic, a collider is enabled, and _CompleteAct receives events.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Event;
using LansaNo.Core;
using UniRx;
using UniRx.Triggers;
using KoganeUnityLib;

namespace LansaNo.App.Action.Gimmick
{
	public class DropStay : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> _CompleteAct;
		[SerializeField]
		private float _StopPosY;
		[SerializeField]
		private bool _IsBounce = false;
		[SerializeField, HideInInspector]
		private float _AddForceY;

		/// <summary>
		/// Set once the final landing has run; it ends the per-step checks for good.
		/// </summary>
		private bool _IsComplete = false;

		void Start()
		{
			var rigid = GetComponent<Rigidbody2D>();

			var act = new System.Action(() =>
			{
				rigid.velocity = Vector2.zero;
				rigid.transform.SetPositionY(_StopPosY);
			});

			this.FixedUpdateAsObservable()
				.Where(_ => !_IsComplete)
				.Where(_ => enabled)
				.Where(_ => rigid.bodyType == RigidbodyType2D.Dynamic)
				.Where(_ => rigid.transform.position.y <= _StopPosY)
				.Subscribe(_ =>
				{
					if (_IsBounce)
					{
						act();
						rigid.AddForce(new Vector2(0, _AddForceY));
						// Clearing the flag means the bounce happens at most once per component.
						_IsBounce = false;
					}
					else
					{
						act();
						// Kinematic stops gravity, and the Dynamic filter then skips any further
						// steps.
						rigid.bodyType = RigidbodyType2D.Kinematic;
						// GetComponentInChildren checks this object before its children, so this
						// object's own collider is the one enabled if it has one.
						GetComponentInChildren<Collider2D>().enabled = true;
                        _CompleteAct.ForEach(x =>
                        {
                            x?.SendEvent();
                        });
                        _IsComplete = true;
					}
				});
		}
	}
}
