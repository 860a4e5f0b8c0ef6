/*
 * Moves this Rigidbody2D back and forth between the positions of _StartPos and _EndPos. Every
 * frame it sets the velocity to _Speed toward the current target. Two update subscriptions share
 * _IsReverse, and only one of them passes its filter in a given frame. When the body is within
 * _Threshold of its target, that frame flips the flag instead of moving, and the other leg starts
 * next frame. Disabling the component stops the updates and zeroes the velocity.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// ギミック: Rigidbody2D Velocity 移動: botToTop, leftToRight
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class GimmickVelocityPingpong : MonoBehaviour
    {
        [SerializeField] private float _Speed = 0.0f;
        [SerializeField] private bool _IsReverse = false;
        [SerializeField] private Transform _StartPos;
        [SerializeField] private Transform _EndPos;
        [SerializeField] private float _Threshold = 0.1f;

        private void Start()
        {
            // The endpoints are read once here, so moving the marker transforms later has no
            // effect.
            var startPos = _StartPos.position;
            var endPos = _EndPos.position;
            var rigid = GetComponent<Rigidbody2D>();

            // 終点に向かって移動する
            this.UpdateAsObservable()
                .Where(_ => enabled == true)
                .Where(_ => _IsReverse == false)
                .Subscribe(_ =>
                {
                    if (Vector2.Distance(endPos, rigid.position) <= _Threshold)
                    {
                        _IsReverse = !_IsReverse;
                    }
                    else
                    {
                        var direction = (Vector2)endPos - rigid.position;
                        direction.Normalize();
                        rigid.velocity = direction * _Speed;
                    }
                });

            // 始点に向かって移動する
            this.UpdateAsObservable()
                .Where(_ => enabled == true)
                .Where(_ => _IsReverse == true)
                .Subscribe(_ =>
                {
                    if (Vector2.Distance(startPos, rigid.position) <= _Threshold)
                    {
                        _IsReverse = !_IsReverse;
                    }
                    else
                    {
                        var direction = (Vector2)startPos - rigid.position;
                        direction.Normalize();
                        rigid.velocity = direction * _Speed;
                    }
                });

            // ObserveEveryValueChanged checks enabled every frame, so the velocity is zeroed on
            // the frame it turns false. Without this the body would keep its last velocity.
            this.ObserveEveryValueChanged(x => x.enabled)
                .Where(x => x == false)
                .Subscribe(_ =>
                {
                    rigid.velocity = Vector2.zero;
                });
        }
    }
}
