/*
 * Flashes a set of sprites through random light colors after a message, either endlessly or for a
 * set time, and then turns them white and fires completion events. SetUp must run first, or
 * _IsSetUp must be set in the inspector, because OnReceive does nothing until it is true. Each
 * message starts a new per-frame UniRx loop held in _Loop.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using KoganeUnityLib;
using LansaNo.App.Action.Event;
using LansaNo.App.Action.Gimmick;
using LansaNo.Core;
using UniRx;
using UniRx.Triggers;
using System;

namespace LansaNo.App.Action.Event
{
	public class EventChangeRandomColor : MonoBehaviour, IReceiveMessage
	{
		[SerializeField, HideInInspector]
		private List<SpriteRenderer> _ReqSprites = new List<SpriteRenderer>();

		[SerializeField, HideInInspector]
		private bool _IsLoop = true;
		[SerializeField, HideInInspector]
		private float _MaxTimer = 5.0f;
		[SerializeField, HideInInspector]
		private List<GameObject> _StartAct = new List<GameObject>();
		[SerializeField, HideInInspector]
		private List<GameObject> _CompleteAct = new List<GameObject>();
		[SerializeField]
		private bool _IsSetUp;

		/// <summary>
		/// Seconds between color changes.
		/// </summary>
		const float _Interval = 0.1f;

		/// <summary>
		/// Elapsed seconds of the current run, compared with _MaxTimer only when not looping.
		/// </summary>
		float _Timer = 0;

		readonly SerialDisposable _Loop = new SerialDisposable();

		void Start()
		{
		}

		/// <summary>
		/// This copies the lists, so clearing the old ones never clears the caller's.
		/// </summary>
		public void SetUp(bool loop, float timer, List<GameObject> startAct, List<GameObject> completeAct)
		{
			_IsSetUp = true;

			// The name of each complete-act object is logged.
			completeAct.ForEach(x =>
			{
				Debug.Log(x.name);
			});

            _IsLoop = loop;
            _MaxTimer = timer;

			_StartAct.Clear();
            _StartAct = new List<GameObject>(startAct);

			_CompleteAct.Clear();
			_CompleteAct = new List<GameObject>(completeAct);
		}

		public void OnReceive()
		{
			if (!_IsSetUp)
			{
				return;
			}

			// Renderers are collected anew on each trigger: this object's own SpriteRenderer if it
			// has one, then those of its children; _ReqSprites are colored alongside them.
			var sprites = new List<SpriteRenderer>();
			if (this.HasComponent<SpriteRenderer>())
			{
				sprites.Add(GetComponent<SpriteRenderer>());
			}
			this.GetComponentsInChildrenWithoutSelf<SpriteRenderer>().ForEach(x =>
			{
				sprites.Add(x);
			});

			// Per-run state: timer drives the color interval, and complete stops this run's loop
			// once the finish step has run.
			var timer = 0.0f;
			var complete = false;
			// _Timer is reset on each trigger, and a second trigger's update loop replaces the
			// first.
			_Timer = 0;

			_StartAct.ForEach(x =>
			{
				x?.SendEvent();
			});

			// Null renderers, such as destroyed ones, are skipped.
			var act = new System.Action<SpriteRenderer, Color>((sr, color) =>
			{
				if (sr != null)
				{
					sr.color = color;
				}
			});

			// The loop pauses while the component is disabled.
			_Loop.Disposable = this.UpdateAsObservable()
				.Where(_ => enabled)
				.Where(_ => !complete)
				.Subscribe(_ =>
				{
					// Only a non-looping run ends. For example, _MaxTimer 5 gives about 5 seconds
					// of color changes, roughly 50 at the 0.1 s interval, before the finish step.
					if (!_IsLoop)
					{
						if (_Timer < _MaxTimer)
						{
							_Timer += Time.deltaTime;
						}
						else
						{
							// Finish step: completion events go first, then every renderer is set
							// to white, and complete blocks further frames; the subscription stays
							// in _Loop until the next trigger replaces it.
							_CompleteAct.ForEach(x =>
							{
								x?.SendEvent();
							});
							var white = new Color(1, 1, 1, 1);
							sprites.ForEach(s =>
							{
								act(s, white);
							});
							_ReqSprites.ForEach(s =>
							{
								act(s, white);
							});
							complete = true;
							return;
						}
					}

					timer += Time.deltaTime;
					if (timer >= _Interval)
					{
						timer = 0;
						// Each channel lies between 0.5 and 1 with alpha 1, so colors stay light;
						// every renderer gets the same color on a change.
						var color = new Color(
							UnityEngine.Random.Range(0.5f, 1.0f),
							UnityEngine.Random.Range(0.5f, 1.0f),
							UnityEngine.Random.Range(0.5f, 1.0f), 1);
						sprites.ForEach(s =>
						{
							act(s, color);
						});
						_ReqSprites.ForEach(s =>
						{
							act(s, color);
						});
					}
				});
		}
	}
}
