/*
 * Makes this body hop when the player jumps, at most once between collisions. A collision clears
 * isJump. While isJump is clear, a true value from the player's jump stream adds an upward force
 * of _Power and sets isJump again, so further jumps are ignored until the next collision.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Action.Player;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickJumpWithPlayer : MonoBehaviour {
        [SerializeField]
        private float _Power = 10f;

        private void Start() {
            var rigid = this.GetComponent<Rigidbody2D>();
            var player = GameObject.FindWithTag("Player")?.GetComponent<Provider>();
            // Starting true means no hop happens until the body has collided with something once.
            var isJump = true;
            if (player == null) {
            } else {
                player
                    .OnStreamJump
                    .Where(x => x)
                    .Where(_ => this.enabled)
                    .Where(_ => !(isJump))
                    .Subscribe(x =>
                    {
                        rigid.AddForce(new Vector2(0f, this._Power));
                        isJump = x;
                    })
                    .AddTo(this);
            }
            this
                .OnCollisionEnter2DAsObservable()
                .Where(_ => isJump)
                .Subscribe(_ => {
                    isJump = false;
                });
        }
    }
}
