/*
 * When an object tagged _Tag touches the child named Sprite, plays the star sound, enables that
 * object's EventChangeRandomColor set up with the loop flag, timer and start and complete lists,
 * sends it an event and hides the star.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using UnityEngine;
using KoganeUnityLib;
using LansaNo.App.Action.Event;
using LansaNo.App.Manager;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickStar : MonoBehaviour
	{
		[SerializeField, HideInInspector] private bool _IsLoop = true;
		[SerializeField, HideInInspector] private float _MaxTimer = 5.0f;
		[SerializeField, HideInInspector] private string _Tag = "Player";

		[SerializeField, HideInInspector] private List<GameObject> _StartAct = null;
		[SerializeField, HideInInspector] private List<GameObject> _CompleteAct = null;

		private void Start()
		{
			var sprite = this.transform.Find("Sprite");

			// 切り替え判定
			sprite.OnTriggerEnter2DAsObservable()
				.Where(x => x.CompareTag(_Tag))
				.Subscribe(x =>
				{
					SoundManager.Instance?.PlaySe(SoundManager.Se.GetStar);
					// An existing component is reused, so a second star reconfigures it instead of
					// adding another.
					var colorChange = x.HasComponent<EventChangeRandomColor>() ? x.GetComponent<EventChangeRandomColor>() : x.AddComponent<EventChangeRandomColor>();
					colorChange.enabled = true;
					colorChange.SetUp(_IsLoop, _MaxTimer, _StartAct, _CompleteAct);

					x.gameObject?.SendEvent();
					sprite.SetActive(false);
				});
		}
	}
}
