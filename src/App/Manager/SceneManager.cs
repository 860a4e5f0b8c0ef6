/*
 * Tracks scene names in _SceneList and announces scene changes on two Subjects. Change either
 * loads a scene that is not listed, or hides back to one that is. Loading sends PreLoad, then
 * Loaded with a CallbackAnim that announces Showed. Hiding sends Hide, whose CallbackAnim unloads
 * every scene listed after the target and announces Hidden. Events after Loaded or Hide only
 * happen when a listener invokes CallbackAnim. Showed and Hidden also go to OnChangeScene
 * subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using LansaNo.App.Scene;
using LansaNo.Core;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniRx;
using System.Linq;

namespace LansaNo.App.Manager
{
	/// <summary>
	/// Payload for each scene event. Priority carries the list count at send time, and Param passes
	/// Change's param along.
	/// </summary>
	public class SceneParam {
		public SceneEvent Event { get; set; }
		public string Name { get; set; }
		public int Priority { get; set; }
		public UnityAction CallbackAnim { get; set; }
		public object Param { get; set; }
	}

	public class SceneManager : Singleton<SceneManager> {
		/// <summary>
		/// Created lazily by Add; until then, the ?. calls drop any events Change sends.
		/// </summary>
		Subject<SceneParam> _StreamScene;
		/// <summary>
		/// Created lazily by OnChangeScene.
		/// </summary>
		Subject<SceneParam> _StreamChangeScene;

		public List<string> _SceneList { get; private set; } = new List<string>();
		public string _ActiveName { get; private set; }
		public string ActiveName => _ActiveName;

		void Awake() {
			if (Singleton<SceneManager>.Instance != this) {
				GameObject.Destroy(this.gameObject);
				return;
			}
			GameObject.DontDestroyOnLoad(this.gameObject);
		}

		public IObservable<SceneParam> Add(string name) {
			_SceneList.Add(name);

			// Only the first added name becomes active; later calls to Add leave _ActiveName
			// unchanged.
			if (string.IsNullOrEmpty(_ActiveName)) {
				_ActiveName = name;
			}

			return _StreamScene ?? (_StreamScene = new Subject<SceneParam>());
		}

		/// <summary>
		/// Removes only the first matching entry; Add does not prevent duplicates.
		/// </summary>
		public void Remove(string name) {
			_SceneList.Remove(name);
		}

		public bool IsExist(string name) {
			return _SceneList.Any(x => x.Equals(name));
		}

		public void Change(string name, bool isSingle = false, object param = null) {
			// Set at once, before the load or hide has finished.
			_ActiveName = name;
			if (!_SceneList.Any(x => x.Equals(name))) {
				_StreamScene?.OnNext(new SceneParam { Event = SceneEvent.PreLoad, Name = name });
				// Loaded is sent when the async load completes. Nothing is added to _SceneList
				// here, so the scene stays unlisted until Add is called with its name.
				UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, isSingle ? LoadSceneMode.Single : LoadSceneMode.Additive)
					.AsObservable()
					.Subscribe(__ => {
						_StreamScene?.OnNext(new SceneParam {
							Event = SceneEvent.Loaded,
							Name = name,
							Priority = _SceneList.Count,
							Param = param,
							CallbackAnim = () => {
								var sceneParam = new SceneParam { Event = SceneEvent.Showed, Name = name };
								_StreamScene?.OnNext(sceneParam);
								_StreamChangeScene?.OnNext(sceneParam);

								if (isSingle) {
									Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount - 1)
										.Select(x => UnityEngine.SceneManagement.SceneManager.GetSceneByName(_SceneList[x]))
										.Where(x => !x.name.Equals(name))
										.ToList()
										.ForEach(x => {
											UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x.name);
										});
								}
							}
						});
					});
				return;
			}

			_StreamScene?.OnNext(new SceneParam {
				Event = SceneEvent.Hide,
				Name = name,
				Priority = _SceneList.Count,
				Param = param,
				CallbackAnim = () => {
					// Unloads each name listed after the target and leaves the names in
					// _SceneList. Example: with [Title, Menu, Shop, Popup], Change("Menu") finds
					// index 1, and Range(2, 2) unloads Shop and Popup.
					var index = _SceneList.IndexOf(name);
					Enumerable.Range(index + 1, _SceneList.Count - (index + 1)).Select(x => _SceneList[x])
						.ToList()
						.ForEach(x => {
							UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(x);
						});
					var sceneParam = new SceneParam { Event = SceneEvent.Hidden, Name = name };
					_StreamScene?.OnNext(sceneParam);
					_StreamChangeScene?.OnNext(sceneParam);
				}
			});
		}

		/// <summary>
		/// Reloads the active scene in Single mode and announces Showed directly, with no PreLoad,
		/// Loaded or CallbackAnim step.
		/// </summary>
		public void Reload() {
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_ActiveName, LoadSceneMode.Single).AsObservable()
				.Subscribe(_ => {
					var sceneParam = new SceneParam { Event = SceneEvent.Showed, Name = _ActiveName };
					_StreamScene?.OnNext(sceneParam);
					_StreamChangeScene?.OnNext(sceneParam);
				});
		}

		public IObservable<SceneParam> OnChangeScene() {
			return _StreamChangeScene ?? (_StreamChangeScene = new Subject<SceneParam>());
		}
	}
}
