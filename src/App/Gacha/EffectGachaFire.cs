/*
 * Loops one fire sprite. After a random wait of 0.2 to 0.8 s it grows to double size while fading
 * in, then fades out. It then re-arms with a new wait and a sprite chosen by the callback given to
 * Play. The countdown runs in a UniRx update subscription that only ticks while _Timer is
 * positive.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.App.Gacha
{
    public class EffectGachaFire : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer _Sprite;
        UnityAction<SpriteRenderer> _ChangeSprite;
        float _Timer;

        // 開始時
        void Start()
        {
            this.UpdateAsObservable().Where(_ => _Timer > 0).Subscribe(_ =>
            {
                _Timer -= Time.deltaTime;
                // Reaching zero stops the ticking until Reboot sets a new time, at the end of the
                // fade-out chain.
                if (_Timer <= 0)
                {
                    PlayAnim();
                }
            });
        }

        /// <summary>
        /// スプライト切り替え
        /// </summary>
        /// <param name="cb"></param>
        public void Play(UnityAction<SpriteRenderer> cb)
        {
            gameObject.SetActive(true);
            _ChangeSprite = cb;
            Reboot();
        }

        void Reboot()
        {
            _Timer = Random.Range(0.2f, 0.8f);
            // Shrinks the sprite to zero so the next grow starts from nothing; the callback then
            // picks the next sprite.
            _Sprite.transform.localScale = Vector3.zero;
            _ChangeSprite?.Invoke(_Sprite);
        }

        void PlayAnim()
        {
            LeanTween.scale(_Sprite.gameObject, Vector3.one * 2, 0.3f).setEaseLinear().setOnComplete(() =>
                LeanTween.alpha(_Sprite.gameObject, 0.0f, 0.4f).setDelay(0.2f).setEaseLinear().setOnComplete(Reboot));
            LeanTween.alpha(_Sprite.gameObject, 1.0f, 0.1f);
        }
    }
}
