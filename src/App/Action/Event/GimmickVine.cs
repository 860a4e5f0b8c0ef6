/*
 * Extends a sprite and its box collider to a configured size when a message arrives. The collider
 * stays disabled until then. Start must run before OnReceive, because Start fetches the sprite
 * renderer and collider that OnReceive tweens.
 */
using DG.Tweening;
using UnityEngine;

namespace LansaNo.App.Action.Event
{
    using UnityEngine.EventSystems;

    public class GimmickVine : MonoBehaviour, IReceiveMessage
    {
        public Ease _EaseType;
        [SerializeField] private Vector2 _Size;
        [SerializeField] private float   _Sec;
        [SerializeField] private float   _Delay;

        public SpriteRenderer _Sprite   { get; private set; }
        public BoxCollider2D  _BoxColl { get; private set; }

        private void Start()
        {
            _Sprite  = GetComponent<SpriteRenderer>();
            _BoxColl = GetComponent<BoxCollider2D>();

            // The collider is off until the vine extends, so nothing can collide with it before
            // then.
            _BoxColl.enabled = false;
        }

        public void OnReceive()
        {
            _BoxColl.enabled = true;
            // All three tweens share the same duration, delay and ease, so the sprite and the
            // collider grow in step.
            DOTween.To(()      => { return _Sprite.size; }, n => { _Sprite.size = n; }, _Size, _Sec).SetDelay(_Delay)
                   .SetEase(_EaseType);
            DOTween.To(()      => { return _BoxColl.size; }, n => { _BoxColl.size = n; }, _Size, _Sec).SetDelay(_Delay)
                   .SetEase(_EaseType);
            // Setting the offset's y to half the height keeps the box's bottom edge at the
            // object's origin as it grows upward; for example, _Size (1, 4) gives offset (0, 2).
            DOTween.To(()      => { return _BoxColl.offset; }, n => { _BoxColl.offset = n; }, new Vector2(0f, _Size.y / 2f), _Sec).SetDelay(_Delay)
                   .SetEase(_EaseType);
        }
    }
}
