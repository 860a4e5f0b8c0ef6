/*
 * Runs a clock puzzle where the player drags the minute hand clockwise around this transform, and
 * all Update streams share the local angle and flags. A drag only advances the hand within
 * _ValidAngle degrees ahead of it. Reaching _TargetAngle sends _Lock an event and auto-rotates the
 * hand to Oclock7Angle over _SecAuto seconds, then sends _CompleteAction. An early release rewinds
 * the hand to zero at 360 degrees a second, and the hour hand follows at one twelfth of the angle.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick
{
	public class Stage17 : MonoBehaviour
	{
		// 7時の時のZ座標 12*30=360 360*11=3960
		private const float Oclock7Angle = 3960.0f;

		[SerializeField]
		private Transform _MinuteHand;
		[SerializeField]
		private Transform _HourHand;
		[SerializeField]
		private float _ValidAngle = 30.0f;
		[SerializeField]
		private float _Distance = 2.0f;
		[SerializeField]
		private float _TargetAngle = 300.0f;
		[SerializeField]
		private float _SecAuto = 5.0f;
		[SerializeField]
		private GameObject _Tap;
		[SerializeField]
		private SpriteRenderer _RenderAMPM;
		[SerializeField]
		private Sprite _SpriteAM;
		[SerializeField]
		private SpriteRenderer _RenderWindow;
		[SerializeField]
		private Sprite _SpriteMorning;
		[SerializeField]
		private GameObject _Lock;
		[SerializeField]
		private GameObject _CompleteAction;

		private void Start()
		{
			float angle = 0.0f;
			bool isMove = false;
			bool isAuto = false;
			bool isReset = false;

			// アクティブ操作
			this.UpdateAsObservable()
				.Where(_ => enabled && !isAuto  && !isReset)
				.Where(_ => Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
				.Select(_ => (Vector2)Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition))
				.Where(x => Vector2.Distance(x, this.transform.position) <= this._Distance)
				.Subscribe(pos =>
				{
					var norm = (pos - (Vector2)this.transform.position).normalized;
					// Atan2(x, y) measures clockwise from straight up, so a point to the right
					// gives 90 and one to the left gives -90, which becomes 270.
					float current = Mathf.Atan2(norm.x, norm.y) * Mathf.Rad2Deg;
					current = (current < 0.0f ? current + 360.0f : current) % 360.0f;

					// With angle 100 and _ValidAngle 30, only readings from 100 up to 130 move the
					// hand, so it can neither jump ahead nor go backwards.
					if (current >= angle && current < angle + _ValidAngle)
					{
						angle = current;
						// Positive z rotation turns counter-clockwise, so the angle is negated to
						// turn the hand clockwise.
						this._MinuteHand.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);

						this._Tap.SetActive(false);

						isMove = true;
						if (angle >= _TargetAngle)
						{
							isAuto = true;
							_Lock?.SendEvent();
						}
					}
				});

			// 解放時の挙動
			this.UpdateAsObservable()
				.Where(_ => enabled && isMove && !isAuto)
				.Where(_ => Input.GetMouseButtonUp(0))
				.Subscribe(_ =>
				{
					this._Tap.SetActive(true);
					isMove = false;
					isReset = true;
				});

			// オートの時の挙動
			this.UpdateAsObservable()
				.Where(_ => isAuto)
				.TakeWhile(_ => angle < Oclock7Angle)
				.Subscribe(_ =>
				{
					angle += (Oclock7Angle / this._SecAuto) * Time.deltaTime;
					if (angle >= Oclock7Angle)
					{
						angle = Oclock7Angle;
						// Sent once: the stream ends on the next frame, once the angle is clamped.
						_CompleteAction?.SendEvent();
					}
					this._MinuteHand.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);
				});

			// 自動回転を無効にして基準に戻す
			this.UpdateAsObservable()
				.Where(_ => isReset && !isAuto)
				.Subscribe(_ =>
				{
					angle -= 360.0f * Time.deltaTime;
					if (angle <= 0.0f)
					{
						angle = 0.0f;
						isReset = false;
					}
					this._MinuteHand.rotation = Quaternion.Euler(0.0f, 0.0f, -angle);
				});

			var defaultH = this._HourHand.rotation.eulerAngles.z;
			this.UpdateAsObservable()
				.Subscribe(_ =>
				{
					// Each 360 degrees of minute angle turns the hour hand 30 degrees, which is
					// one hour mark.
					float h = (angle / 360.0f) * 30.0f;
					this._HourHand.rotation = Quaternion.Euler(0.0f, 0.0f, defaultH - h);
				});

			// 4周以上回転して本日に
			this.UpdateAsObservable()
				.Where(_ => angle >= 360.0f * 4)
				.Take(1)
				.Subscribe(_ =>
				{
				 	_RenderAMPM.sprite = _SpriteAM;
				});

			// 10周以上回転して朝に
			this.UpdateAsObservable()
				.Where(_ => angle >= 360.0f * 10)
				.Take(1)
				.Subscribe(_ =>
				{
				 	_RenderWindow.sprite = _SpriteMorning;
				});
		}
	}
}
