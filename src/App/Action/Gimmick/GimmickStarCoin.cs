/*
 * Star coin indexed by _Type. Start marks it collected when the current stage's save data lists
 * that index, showing the star image in the stage slot and dimming the coin to 40% alpha. On
 * message an uncollected coin plays the effect, fills the slot and adds its index to GetStarCoin;
 * either way it then spins, rises, fades and is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using KoganeUnityLib;
using LansaNo.Core;
using LansaNo.App.Scene;
using LansaNo.App.Manager;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickStarCoin : MonoBehaviour,IReceiveMessage
	{
		public enum Type
		{
			One,
			Two,
			Three,
		}

		[SerializeField] private SpriteRenderer _Sprite = null;
		[SerializeField] private Collider2D _Coll = null;
		[SerializeField] private ParticleSystem _Effect = null;
		[SerializeField] private Sprite _StarImage = null;

		private static LansaNo.App.Manager.SaveManager _SaveManager = null;

		public Type _Type;
		public bool _IsGet { get; private set; } = false;
		private Stage _Stage = null;

        private void Start()
		{
			if (_SaveManager == null)
			{
				_SaveManager = LansaNo.App.Manager.SaveManager.Instance;
			}

			_Stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
			if (_SaveManager.Game.Stage[_Stage.StageNo].StarCoin.Exists(x => x.Equals((int)_Type)))
			{
				_Stage.StarCoin[(int)_Type].sprite = _StarImage;
				_Sprite.SetColorA(0.4f);
				_IsGet = true;
			}
		}

        public void OnReceive()
        {
			if (!_IsGet)
			{
				_Effect.Play();
				_Stage.StarCoin[(int)_Type].sprite = _StarImage;
				_IsGet = true;
				_Stage.GetStarCoin.Add((int)_Type);
			}
			// Ten incremental half-turns of 0.1 s give five spins in one second, while the rise
			// and fade run over the first half.
			_Sprite.transform.DORotate(new Vector3(0f, 180f, 0f), 0.1f).SetRelative().SetEase(Ease.Linear).SetLoops(10, LoopType.Incremental).OnStart(() =>
			{
				_Sprite.transform.DOMoveY(2f * this.transform.localScale.y, 0.5f).SetRelative().SetEase(Ease.OutCubic);
				_Sprite.DOFade(0f, 0.5f).SetEase(Ease.InCubic);
			}).OnComplete(() => 
			{
				_Coll.SetActive(false);
				_Sprite.SetActive(false);
			});
		}
	}
}
