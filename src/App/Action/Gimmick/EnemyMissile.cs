/*
 * Fires missiles that fly horizontally toward the side named by _Zone and recycles them through a
 * pool. Start builds an add step that puts a body into _Targets, and every FixedUpdate sets each
 * target's x velocity to plus or minus _Speed and clears its y. A body that leaves a Zone-layer
 * collider named after _Zone moves from _Targets to _Pools and is deactivated. Later spawns reuse
 * _Pools[0] before instantiating a clone of the Sprite body.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
	public class EnemyMissile : MonoBehaviour
	{
		public enum Zone
		{
			Left,
			Right,
		}

		[SerializeField]
		private Zone _Zone = Zone.Left;
		[SerializeField, HideInInspector]
		private float _Speed;
		[SerializeField, HideInInspector]
		private bool _IsLoop;
		[SerializeField, HideInInspector]
		private int _Count = 1;
		[SerializeField, HideInInspector]
		private float _Delay;

		private Rigidbody2D _Rigid;
		private List<Rigidbody2D> _Targets = new List<Rigidbody2D>();
		private List<Rigidbody2D> _Pools = new List<Rigidbody2D>();

		private void Awake()
		{
			this._Rigid = this.transform.Find("Sprite").GetComponent<Rigidbody2D>();
			this._Rigid.GetComponent<SpriteRenderer>().flipX = this._Zone == Zone.Right;
			this._Rigid.GetComponent<CapsuleCollider2D>().offset = this._Zone == Zone.Right ? new Vector2(0.2f, 0) : new Vector2(-0.2f, 0);
		}

		private void Start()
		{
			// A zero speed leaves the missile idle: no streams are set up and no clones spawn.
			if (Mathf.Abs(this._Speed) == 0f) return;
			System.Action<Rigidbody2D> add = (rigid) => {
				this._Targets.Add(rigid);
				rigid.gameObject.SetActive(true);
				// The exit subscription is attached only the first time a body is added, so a body
				// reused from the pool is never subscribed twice.
				if (this._Pools.Exists(x => x.Equals(rigid))) this._Pools.Remove(rigid);
				else
					rigid.OnTriggerExit2DAsObservable()
						.Where(_ => enabled)
						.Where(x => x.gameObject.name.Equals($"{this._Zone}") && LayerMask.LayerToName(x.gameObject.layer).Equals("Zone"))
						.Subscribe(_ => {
							this._Targets.Remove(rigid);
							if (!this._Pools.Exists(x => x.Equals(rigid))) this._Pools.Add(rigid);
							rigid.velocity = Vector2.zero;
							rigid.gameObject.SetActive(false);
						});
			};

			this.FixedUpdateAsObservable()
				.Where(_ => enabled)
				.Subscribe(_ => {
					this._Targets.ForEach(x => {
						var velo = x.velocity;
						var speed = this._Zone == Zone.Left ? -this._Speed : this._Speed;
						if (Mathf.Abs(speed) > 0) velo.x = speed;
						velo.y = 0;
						x.velocity = velo;
					});
				});

			add(this._Rigid);
			var timer = 0f;
			var index = 1;
			this.UpdateAsObservable()
				.Where(_ => enabled)
				.Subscribe(_ => {
					// index starts at 1 to count the original body, so _Count 3 spawns two clones,
					// one every _Delay seconds, while _IsLoop ignores the limit.
					if (!this._IsLoop && this._Count <= index) return;
					timer += Time.deltaTime;
					if (timer >= this._Delay)
					{
						var clone = this._Pools.Count <= 0 ? Instantiate(this._Rigid, this.transform) : this._Pools[0];
						clone.transform.localPosition = Vector2.zero;
                        add(clone);
						timer = 0f;
						index++;
					}
				});
		}
	}
}
