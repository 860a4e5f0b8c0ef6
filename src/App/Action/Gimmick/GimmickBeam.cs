/*
 * Stretches the sprite's height at 50 units per second until it passes 30 units, about 0.6 s, or
 * touches a "Ground" trigger. Either case disposes the growth subscription, and the height stays
 * where it stopped.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickBeam : MonoBehaviour
    {
        private const float Speed = 50;
        private const float Limit = 30;

        private void Start()
        {
            var sr = GetComponent<SpriteRenderer>();
            // Declared before the lambda so that the lambda can dispose its own subscription.
            System.IDisposable disposable = null;
            disposable = this.UpdateAsObservable().Subscribe(_ =>
            {
                sr.size = new Vector2(sr.size.x, sr.size.y + Time.deltaTime * Speed);
                if (sr.size.y > Limit)
                {
                    disposable?.Dispose();
                }
            });

            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag("Ground"))
                .Subscribe(_ =>
            {
                disposable?.Dispose();
            });
        }
    }
}
