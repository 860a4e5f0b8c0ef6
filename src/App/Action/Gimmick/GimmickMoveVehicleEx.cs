/*
 * Drives a platform's Rigidbody2D through a list of target points, started in Start when _AutoPlay
 * is set or by the first message. Move records the initial and target positions, then a fixed-step
 * subscription pushes the body with a constant velocity until it passes the current target, snaps
 * it there, waits that target's delay and picks the next segment by LoopType. MoveStop holds the
 * body still while set.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Gimmick
{
	public class GimmickMoveVehicleEx : MonoBehaviour, IReceiveMessage
	{
		[Serializable]
		public class Target
		{
			public float _Velocity;
			public Transform _Transform;
			public float _Delay;
		}

		public enum LoopType
		{
			Reverse,
			Restart,
		}

		[SerializeField] private bool _AutoPlay = false;
		[SerializeField] private float _Delay = 0f;
		[SerializeField] private List<Target> _Target = null;
		[SerializeField] private bool _IsLoop = false;
		[SerializeField] private LoopType _LoopType = LoopType.Restart;
		[SerializeField, HideInInspector] private int _MoveCount = 0;

		[SerializeField, HideInInspector] private List<GameObject> _CompleteAct = null;

		private List<Vector2> _TargetPos = new List<Vector2>();
		private Rigidbody2D _Rigid = null;
		private Vector2 _InitPos = Vector2.zero;
		private Vector2 _StartPos = Vector2.zero;
		private Vector2 _CompletePos = Vector2.zero;
		private Vector2 _Velocity = Vector2.zero;

		private bool _Stop = false;

		private Rigidbody2D _DefaultRigid = null;

		private void Start()
		{
			_Rigid = GetComponent<Rigidbody2D>();

			// The body and its direct children are tagged "Vehicle"; only the body is moved to the
			// "vsPlayer" layer.
			tag = "Vehicle";
			gameObject.layer = LayerMask.NameToLayer("vsPlayer");
			foreach (Transform t in transform)
			{
				t.tag = "Vehicle";
			}

			if (_AutoPlay)
			{
				Move();
			}
		}

		public void OnReceive()
		{
			// Only the first message starts movement; setting _AutoPlay afterwards makes later
			// messages, and the case where Start already moved it, do nothing, so Move runs once.
			if (!_AutoPlay)
			{
				Move();
			}
			_AutoPlay = true;
		}

		private void Move()
		{
			if (_Target == null) return;
			_InitPos = _Rigid.transform.position;		// 初期位置記憶
			_StartPos = _Rigid.transform.position;		// 初期位置記憶
			_Rigid.mass = 1.0f;							// 物理演算状態にしておく必要がある
			_Rigid.drag = 0.0f;
			_Rigid.angularDrag = 0.0f;
			_Rigid.gravityScale = 0.0f;
			// Starts kinematic; the fixed-step loop switches to Dynamic only while moving, and
			// zero gravity and drag keep the set velocity constant.
			_Rigid.bodyType = RigidbodyType2D.Kinematic;
			_Rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
			foreach (var t in _Target)
			{
				_TargetPos.Add(t._Transform.position);
			}

			bool isMove = false;
			bool isReverse = false;
			int index = 0;
			int moveCount = 0;
			int maxIndex = _Target.Count - 1;

			_CompletePos = _Target[index]._Transform.position;	// 最終位置記憶
			_Velocity = DirVelocity(_StartPos, _CompletePos, _Target[index]._Velocity);
			// Movement begins after _Delay seconds; until then isMove keeps the fixed-step handler
			// idle.
			DelayMethod(_Delay, () => isMove = true);
			// Each fixed step checks whether the body is still no farther from _StartPos than the
			// target is; e.g. start (0,0) and target (3,4) keep it moving until its distance
			// exceeds 5, then the segment completes.
			this.FixedUpdateAsObservable()
					.Where(_ => enabled)
					.Where(_ => isMove)
					.Subscribe(_ =>
					{
						// 移動中
						if (Vector2.Distance(_StartPos, _Rigid.transform.position) <= Vector2.Distance(_StartPos, _CompletePos))
						{
							if (_Stop)
							{
								_Rigid.velocity = Vector2.zero;
								_Rigid.bodyType = RigidbodyType2D.Kinematic;
							}
							else
							{
								_Rigid.bodyType = RigidbodyType2D.Dynamic;
								_Rigid.velocity = _Velocity;
							}
						}
						// 移動完了
						else
						{
							moveCount++;
							isMove = false;
							_Rigid.bodyType = RigidbodyType2D.Kinematic;
							_Rigid.velocity = Vector2.zero;
							_Rigid.transform.position = _CompletePos;
							// Without looping, movement ends after _MoveCount arrivals (the first
							// one when it is 0 or 1); isMove stays false, so the handler idles
							// from then on.
							if (!_IsLoop && moveCount >= _MoveCount)
							{
								_CompleteAct.ForEach(x => x?.SendEvent());
								return;
							}

							switch (_LoopType)
							{
								// Reverse runs back and forth through the targets and the initial
								// point; with three targets the order is I→T0→T1→T2→T1→T0→I→T0 and
								// so on.
								case LoopType.Reverse:
									_StartPos = _Rigid.transform.position;
									// 最終地点を返す
									if (!isReverse)
									{
										index++;
										if (index > maxIndex)
										{
											index = maxIndex;
											_CompletePos = (maxIndex > 0) ? _TargetPos[maxIndex - 1] : _InitPos;
											isReverse = true;
										}
										else
										{
											_CompletePos = _TargetPos[index];
										}
									}
									else
									{
										index--;
										if (index >= 0)
										{
											_CompletePos = (index - 1 >= 0) ? _TargetPos[index - 1] : _InitPos;
										}
										else
										{
											index = 0;
											_CompletePos = _TargetPos[index];
											isReverse = false;
										}
									}
									break;
								case LoopType.Restart:
									index = (index >= maxIndex) ? 0 : ++index;
									_StartPos = (index <= 0) ? _InitPos : _Rigid.transform.position;
									_CompletePos = _TargetPos[index];
									break;
							}
							// 往復方向ベクトル修正
							_Velocity = DirVelocity(_StartPos, _CompletePos, _Target[index]._Velocity);
							// After the delay the body is placed on _StartPos (the arrival point,
							// or _InitPos after a Restart wrap) before movement resumes.
							DelayMethod(_Target[index]._Delay, () => {
								_Rigid.transform.position = _StartPos;
								isMove = true;
							});
						}
					});
		}

		/// <summary>
		/// 動作停止
		/// </summary>
		/// <param name="isStop"></param>
		public void MoveStop(bool isStop)
		{
			// While set, the moving phase zeroes velocity and keeps the body kinematic; arrival
			// handling and pending delays are unaffected.
			_Stop = isStop;
		}

		/// <summary>
		/// 方向ベクトル
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <returns></returns>
		private Vector2 DirVelocity(Vector2 p1, Vector2 p2, float velocity)
		{
			// Gives a vector of length velocity pointing from p1 to p2 via the Atan2 angle; e.g.
			// p1 (0,0), p2 (3,4), velocity 5 gives (3,4).
			float direction_x = p2.x - p1.x;
			float rad = Mathf.Atan2(p2.y - p1.y, direction_x);
			return new Vector2(Mathf.Cos(rad) * velocity, Mathf.Sin(rad) * velocity);
		}

		/// <summary>
		/// DoTween遅延
		/// </summary>
		/// <param name="delay">遅延</param>
		/// <param name="act">アクション</param>
		private void DelayMethod(float delay, System.Action act)
		{
			// The timer runs in DOTween rather than on this component, so the callback still fires
			// if the component is disabled.
			DOVirtual.DelayedCall(delay, () => act?.Invoke());
		}
	}
}
