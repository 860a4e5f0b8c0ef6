/*
 * Picks the player sprite each frame from flags and horizontal movement. Jump comes before damage,
 * damage before idle, and idle before the run cycle. It flips the sprite to face the direction of
 * travel unless flips are fixed. The previous position kept in a local is what tells it whether
 * the player is moving and which way.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Player
{
    public class PlayerAnimationRun : MonoBehaviour
    {
        /// <summary>
        /// Write-only, so outside code can set the damage pose. It only shows while _IsJump is
        /// false.
        /// </summary>
        public bool IsDamage
        {
            set { _IsDamage = value; }
        }

        private const float IntervalRun = 0.1f;
        [SerializeField] private Sprite _Idol;
        [SerializeField] private Sprite[] _Run;
        [SerializeField] private Sprite _Jump;
        [SerializeField] private Sprite _Damage;
        [SerializeField] private bool _IsJump;
        [SerializeField] private bool _IsDamage;

        [SerializeField] private bool _IsFixedFlips;

        private void Start()
        {
            var sr = GetComponentInChildren<SpriteRenderer>();
            var old = transform.position;
            float timer = 0;
            int index = 0;
            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (_IsJump)
                {
                    sr.sprite = _Jump;
                }
                else if (_IsDamage)
                {
                    sr.sprite = _Damage;
                }
                else if (Mathf.Abs(transform.position.x - old.x) <= Mathf.Epsilon)
                {
                    timer = 0;
                    index = 0;
                    sr.sprite = _Idol;
                }
                else
                {
                    timer += Time.deltaTime;
                    // The first run frame shows only after 0.1 s of movement, and the earlier
                    // sprite stays until then. With 4 frames, index goes 0,1,2,3,0.
                    if (timer >= IntervalRun)
                    {
                        sr.sprite = _Run[index];
                        index = (index + 1) % _Run.Length;
                        timer = 0;
                    }
                }

                // When X doesn't change the facing stays as it was, so a stopped player keeps
                // looking the last way it moved.
                if (!_IsFixedFlips && transform.position.x != old.x)
                {
                    sr.flipX = transform.position.x < old.x;
                }

                old = transform.position;
            });
        }
    }
}
