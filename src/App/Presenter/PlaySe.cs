/*
 * Plays one chosen sound effect, either on Start when auto play is set or whenever Play is called.
 */
using UnityEngine;
using LansaNo.App.Manager;
using LansaNo.Utility;

namespace LansaNo.App.Presenter
{
	public class PlaySe : MonoBehaviour
	{
		[SerializeField]
		private SoundManager.Se _Se;
		[SerializeField]
		private bool _IsAutoPlay;

		private void Start()
		{
			if (_IsAutoPlay) {
				Play();
			}
		}

		public void Play()
		{
			// Does nothing if no SoundManager instance exists.
			SoundManager.Instance?.PlaySe(_Se);
		}
	}
}
