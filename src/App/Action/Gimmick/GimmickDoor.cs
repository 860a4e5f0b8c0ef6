/*
 * Door gimmick: when the player enters this door's trigger, it swaps to its second sprite, plays a
 * switch sound and calls Move on the paired _ExitDoor, which teleports the player to that door's
 * _Target position. Exit-type doors never react to the player; they only receive. The exit door
 * must be active.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickDoor : MonoBehaviour
	{
		public enum Type
		{
			/// <summary>
			/// 回数制限、リトライで復活なし
			/// </summary>
			Enter,
			/// <summary>
			/// 離れるまでフラグ管理
			/// </summary>
			Exit,
			/// <summary>
			/// ループ
			/// </summary>
			Loop,
		}

		[SerializeField] private Sprite[] _Image = null;
		[SerializeField] private SpriteRenderer _Sprite = null;
		[SerializeField] private GameObject _Target = null;
		
		[SerializeField, HideInInspector] private GimmickDoor _ExitDoor = null;

		public Type _Type;

		private bool _Exit = false;
		private LansaNo.App.Action.Player.Player _Player = null;
		private Vector2 _MovePos = Vector2.zero;

		private void Start()
		{
			_Player = GameObject.FindWithTag("Player").GetComponent<LansaNo.App.Action.Player.Player>();
			_MovePos = _Target.transform.position;
			// Captured by the enter handler, so an Enter-type door lets the player through once
			// per Start and ignores later entries.
			int enterCount = 0;
			// Player当たり判定
			this.OnTriggerEnter2DAsObservable()
					.Where(_ => this.enabled)
					.Where(x => x.CompareTag("Player"))
					.Where(_ => _Type != Type.Exit)
					.Where(_ => _ExitDoor != null)
					.Where(_ => _ExitDoor.gameObject.activeSelf)
					.Where(_ => _ExitDoor.gameObject.activeInHierarchy)
					.Where(_ => !_Exit)
					.Subscribe(_ => {
						if (_Type == Type.Enter && enterCount >= 1) return;
						enterCount++;
						// 次のステージに移動
						_Sprite.sprite = _Image[1];
						_ExitDoor.Move();
						LansaNo.App.Manager.SoundManager.Instance?.PlaySe(LansaNo.App.Manager.SoundManager.Se.Switch);
					});
			// Player当たり判定離れ
			this.OnTriggerExit2DAsObservable()
					.Where(_ => this.enabled)
					.Where(x => x.CompareTag("Player"))
					.Where(_ => _Type != Type.Exit)
					.Where(_ => _Exit)
					.Subscribe(_ => {
						_Exit = false;
					});
		}

		/// <summary>
		/// Sets _Exit on the destination so a player landing in its trigger isn't sent straight
		/// back until leaving clears it; _Image needs at least two sprites.
		/// </summary>
		public void Move()
		{
			_Exit = true;
			_Sprite.sprite = _Image[1];
			_Player.transform.position = _MovePos;
		}
	}
}
