/*
 * Moves the sprite to the screen edge in the direction of each swipe, using optional swipe
 * components on the same object. The screen edges and the sprite's half-size are computed once in
 * Start, so later camera or sprite changes are not reflected.
 */
using UnityEngine;

namespace LansaNo.App.Sample
{
    using Touch;
    using UniRx;

    public class SampleSwipe : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            // The viewport corners (1, 1) and (0, 0) give the world-space top-right and
            // bottom-left of the main camera's view.
            Vector3 maxPos = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
            Vector3 minPos = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));

            // Half of the sprite's bounds, used to stop the sprite flush against an edge instead
            // of centring it on the edge.
            Vector3 size = GetComponent<SpriteRenderer>().bounds.size * 0.5f;
            
            var up = GetComponent<IObservableSwipeUp>();
            if (up != null)
            {
                up.OnSwipeUp().Subscribe(_ =>
                                         {
                                             // Any running tween is cancelled first, so a new
                                             // swipe replaces the current move instead of
                                             // competing with it.
                                             LeanTween.cancel(this.gameObject);
                                             // For example, a view top of 5 and a half-height of
                                             // 0.5 give a target y of 4.5, which puts the sprite's
                                             // top edge on the screen edge in 0.5 seconds.
                                             LeanTween.moveY(this.gameObject, maxPos.y - size.y, 0.5f);
                                         });
            }

            var down = GetComponent<IObservableSwipeDown>();
            if (down != null)
            {
                down.OnSwipeDown().Subscribe(_ =>
                                             {
                                                 LeanTween.cancel(this.gameObject);
                                                 LeanTween.moveY(this.gameObject, minPos.y + size.y, 0.5f);
                                             });
            }

            var right = GetComponent<IObservableSwipeRight>();
            if (right != null)
            {
                right.OnSwipeRight().Subscribe(_ =>
                                               { 
                                                   LeanTween.cancel(this.gameObject);
                                                   LeanTween.moveX(this.gameObject, maxPos.x - size.x, 0.5f);
                                               });
            }

            var left = GetComponent<IObservableSwipeLeft>();
            // With no left-swipe component, the other directions still work.
            if (left == null) return;

            left.OnSwipeLeft().Subscribe(_ =>
                                         { 
                                             LeanTween.cancel(this.gameObject);
                                             LeanTween.moveX(this.gameObject, minPos.x + size.x, 0.5f); 
                                         });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
