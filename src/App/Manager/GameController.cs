/*
 * Runs a small game-status cycle on StreamStatus. One frame after Start it publishes Init, and
 * Init moves to Play a frame later. Play starts a Timer on this GameObject, set with 5, that
 * publishes GameOver. IdentificationManager subscribes to the same subject to reset its IDs.
 */
using UnityEngine;
using LansaNo.Core;
using LansaNo.Utility;
using KoganeUnityLib;
using UniRx;
using System;

namespace LansaNo.App.Manager {
	[DisallowMultipleComponent]
	public class GameController : LansaNo.Core.Singleton<GameController> {
		public Subject<GameStatus> StreamStatus { get; } = new Subject<GameStatus>();

		void Start() {
            StreamStatus
				.Where(s => s == GameStatus.Init)
				.DelayFrame(1)
				.Subscribe(_ => {
				Debug.Log($"GameStatus init");
				StreamStatus.OnNext(GameStatus.Play);
			});

            StreamStatus
				.Where(s => s == GameStatus.Play)
				.Subscribe(_ => {
				Debug.Log($"GameStatus Play");
				//time up
				Timer.Set(gameObject, 5, () => {
					StreamStatus.OnNext(GameStatus.GameOver);
				});
			});

			StreamStatus
				.Where(s => s == GameStatus.GameOver)
				.Subscribe(_ => {
					Debug.Log($"GameStatus GameOver");
				});


			// Init is published a frame late. A Subject keeps no past values, so any subscriber
			// added after this emission misses Init.
			Observable
				.NextFrame()
				.Subscribe(_ => {
				StreamStatus.OnNext(GameStatus.Init);
			});
		}
	}
}
