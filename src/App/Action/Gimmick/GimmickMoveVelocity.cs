/*
 * Drives a body at a configured velocity on each physics step and reverses its horizontal
 * direction at walls or turn zones. The FixedUpdate loop writes _Velocity, scaled by _Scale, into
 * the body. The reflection handlers negate _Velocity.x, flip the sprite and mirror the listed
 * children, so the next step moves the other way. Stop triggers pause the loop while the body is
 * inside them.
 */
using System.Collections.Generic;
using KoganeUnityLib;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickMoveVelocity : MonoBehaviour {
        [SerializeField]
        private Vector2 _Velocity;
        [SerializeField]
        private bool _IsReflection;
        private SpriteRenderer sprite;
        [SerializeField]
        private List<Collider2D> _TurnBackTrigger;
        [SerializeField]
        private List<Collider2D> _StopMoveTrigger;
        [SerializeField]
        private List<GameObject> _InChildlen;
        private Vector2 _DefaultVelocity = Vector2.zero;
        /// <summary>
        /// Multiplier applied to every nonzero velocity component: 1 keeps the configured speed and
        /// 0 pins those components to zero.
        /// </summary>
        public float      _Scale { get; private set; } = 1;
        /// <summary>
        /// While this is set, the body is no longer driven and keeps whatever velocity physics
        /// gives it.
        /// </summary>
        private bool      _StopMove;

        private void Start() {
            // The Rigidbody2D may sit on this object or on a child. The collision and trigger
            // streams below are attached to the body's object, not necessarily to this one.
            var rigid = this.HasComponent<Rigidbody2D>() ? this.GetComponent<Rigidbody2D>() : this.GetComponentInChildren<Rigidbody2D>();
            this.sprite = this.GetComponentInChildren<SpriteRenderer>();
            this._DefaultVelocity = this._Velocity;
            this
                .FixedUpdateAsObservable()
                .Where(_ => !this._StopMove)
                .Where(_ => this.enabled)
                .Subscribe(_ => {
                    var velo = rigid.velocity;
                    // Zero components are left to physics, so a horizontal mover still falls under
                    // gravity; the scale multiplies only the set components.
                    if (Mathf.Abs(this._Velocity.x) > 0f) velo.x = this._Velocity.x * this._Scale;
                    if (Mathf.Abs(this._Velocity.y) > 0f) velo.y = this._Velocity.y * this._Scale;
                    rigid.velocity = velo;
                });
            // Sets the new horizontal velocity and sprite flip, and mirrors each listed child's
            // local x (for example 0.5 becomes -0.5), so attached parts swap sides with the
            // sprite.
            var reflectionAct  = new System.Action<float, bool>((veloX, flipX) => {
                this._Velocity.x = veloX;
                this.sprite.flipX = flipX;
                this._InChildlen?.ForEach(y => {
                    if (y != null) {
                        var pos = y.transform.localPosition;
                        pos.x = -pos.x;
                        y.transform.localPosition = pos;
                    }
                });
            });
            // Wall reflection fires only when a Ground contact opposes the current direction.
            // After the flip, CheckDir fails for the same wall, so a lasting contact does not flip
            // the body back on every step.
            rigid
                .OnCollisionStay2DAsObservable()
                .Where(_ => this._IsReflection)
                .Where(x   => x.gameObject.CompareTag("Ground"))
                .Where(x   => this.CheckDir(x))
                .Subscribe(_ => reflectionAct(-this._Velocity.x, !this.sprite.flipX));
            // Each turn collider is forced to be a trigger tagged Turn on the Default layer,
            // overriding its scene settings. The handlers then react to any Turn-tagged trigger,
            // listed or not, and do not depend on _IsReflection.
            if (this._TurnBackTrigger != null && this._TurnBackTrigger.Count > 0) {
                this._TurnBackTrigger.ForEach(x => {
                    if (x != null) {
                        x.isTrigger = true;
                        x.tag = "Turn";
                        x.gameObject.layer = LayerMask.NameToLayer("Default");
                    }
                });
                // turnZone remembers the last Turn zone entered; stay limits reflection to once per
                // visit until that zone is exited.
                GameObject turnZone = null;
                var stay = true;
                rigid
                    .OnTriggerEnter2DAsObservable()
                    .Where(_ => this.enabled)
                    .Where(x => x.CompareTag("Turn"))
                    .Subscribe(x => turnZone = x.gameObject);
                rigid
                    .OnTriggerStay2DAsObservable()
                    .Where(_ => this.enabled)
                    .Where(_ => stay)
                    .Where(x => x.CompareTag("Turn")
                                && x.gameObject.Equals(turnZone))
                    .Subscribe(_ => {
                        reflectionAct(-this._Velocity.x, !this.sprite.flipX);
                        stay = false;
                    });
                rigid
                    .OnTriggerExit2DAsObservable()
                    .Where(_ => this.enabled)
                    .Where(x => x.CompareTag("Turn")
                                && x.gameObject.Equals(turnZone))
                    .Subscribe(_ => stay = true);
            }
            // Entering the object of a listed stop collider halts driving, and leaving it resumes
            // driving.
            if (this._StopMoveTrigger != null && this._StopMoveTrigger.Count > 0) {
                rigid
                    .OnTriggerEnter2DAsObservable()
                    .Where(_ => this.enabled)
                    .Where(_ => !this._StopMove)
                    .Where(x => this._StopMoveTrigger.Exists(y => y.gameObject.Equals(x.gameObject)))
                    .Subscribe(_ => this._StopMove = true);
                rigid
                    .OnTriggerExit2DAsObservable()
                    .Where(_ => this.enabled)
                    .Where(_ => this._StopMove)
                    .Where(x => this._StopMoveTrigger.Exists(y => y.gameObject.Equals(x.gameObject)))
                    .Subscribe(_ => this._StopMove = false);
            }
        }

        /// <summary>
        /// For example, _Velocity (2, 0) with scale 0.5 drives x at 1 while y stays under physics.
        /// A negative scale reverses motion without flipping the sprite.
        /// </summary>
        public void ChangeSpeed(float scale) {
            this._Scale = scale;
        }

        private bool CheckDir(Collision2D collision) {
            var result = false;
            for (var i = 0; i < collision.contacts.Length; i++) {
                // True when any contact normal points against the motion by more than 0.5 on x,
                // such as moving left at -2 into a wall whose normal is (1, 0). A zero x velocity
                // never matches.
                if (this._Velocity.x < 0f && collision.contacts[i].normal.x > 0.5f || this._Velocity.x > 0f && collision.contacts[i].normal.x < -0.5f) {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
