/*
 * On receiving a message, hides the coin sprite, plays the effect, and shows a text that rises 1.5
 * units while fading over one second and is then hidden; the coin count is incremented and saved
 * immediately.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickGetCoin : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private GameObject _Sprite = null;
		[SerializeField] private TextMesh _TextMesh = null;
		[SerializeField] private ParticleSystem _Effect = null;

		/// <summary>
		/// Static, so it is shared by every coin and fetched only while still null.
		/// </summary>
		private static LansaNo.App.Manager.SaveManager _SaveManager = null;

		private void Start()
		{
			if (_SaveManager == null)
			{
				_SaveManager = LansaNo.App.Manager.SaveManager.Instance;
			}
		}

		public void OnReceive()
		{
			_Sprite.SetActive(false);
			_Effect.Play();
			_TextMesh.gameObject.SetActive(true);

			float duration = 1f;
			DOTween.ToAlpha(() => _TextMesh.color, x => _TextMesh.color = x, 0f, duration).SetEase(Ease.InCubic);
			_TextMesh.transform.DOMoveY(1.5f, duration).SetRelative().SetEase(Ease.OutCubic).OnComplete(() => _TextMesh.gameObject.SetActive(false));
			_SaveManager.Game.Coin++;
			_SaveManager.Save();
		}
	}
}
