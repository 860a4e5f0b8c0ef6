/*
 * Lets the player drag a ghost shown on the game-over screen and, with a long enough drag, restart
 * the stage as a ghost. The drag handlers move the ghost with a fixed grab offset. A qualifying
 * drag end fades the ghost, sets a static flag and reloads the scene through a black fade. The
 * flag survives the reload, so the next Start turns the player into a ghost by changing its
 * sprite, layer and tag, then clears the flag. A game-over stream places and shows the ghost at
 * the logo. It also sets the start position that drag ends are measured from.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Action.Player;
using LansaNo.App.Action.Presenter;
using LansaNo.App.Manager;
using LansaNo.Core;
using LansaNo.Touch;
using LansaNo.Utility;

namespace LansaNo.App.Action.Gimmick
{
    public class Stage16 : MonoBehaviour
    {
        [SerializeField] private Image _GameOverLogoImage;
        [SerializeField] private Sprite _GameOverLogoSprite;
        [SerializeField] private GameObject _Ghost;
        [SerializeField] private GameObject _Grid;
        /// <summary>
        /// This is static so it outlives the scene reload. Only the drag-end handler sets it, and
        /// the next Start clears it.
        /// </summary>
        private static bool _IsGhost;

        private void Start()
        {
            if (_IsGhost)
            {
                _IsGhost = false;
                            
                var player = GameObject.FindWithTag("Player");
                var renderer = player.GetComponentInChildren<SpriteRenderer>();
                // The player takes the first sprite found under this object, inactive ones
                // included. Its renderer is then raised by 0.6 local units.
                renderer.sprite = GetComponentInChildren<SpriteRenderer>(true).sprite;
                renderer.transform.AddLocalPositionY(0.6f);
                            
                player.GetComponent<LansaNo.App.Action.Player.Player>().StartGhostAction();
                player.gameObject.SetLayer(LayerMask.NameToLayer("Gimmick"));
                player.gameObject.tag = "Gimmick";

                this.transform.parent.gameObject.SetLayer(LayerMask.NameToLayer("Gimmick"));

                _Grid.SetLayer(LayerMask.NameToLayer("Gimmick"));
                
                GameObject.FindWithTag("Goal").SetLayer(LayerMask.NameToLayer("Default"));
                
                
                // This fades in from the black-out started before the reload.
                Singleton<FadeManager>.Instance.BlackIn(1f);
            }


            Observable.ReturnUnit().DelayFrame(1)
                .Subscribe(_ =>
                {
                    _GameOverLogoImage.sprite = _GameOverLogoSprite;
                });
            
            var offset = Vector3.zero;
            var startPos = Vector3.zero;
            var dragStart = GetComponentInChildren<IObservableDragStart>(true);
            dragStart?.OnDragStart()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Subscribe(pos =>
                {
                    // The grab offset keeps the ghost from jumping to the pointer. With the
                    // pointer at (3,2) and the ghost at (2,2), the offset is (1,0), so a drag to
                    // (5,2) puts the ghost at (4,2).
                    offset = pos - _Ghost.transform.position;
                });

            var drag = GetComponentInChildren<IObservableDrag>(true);
            drag?.OnDrag()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Subscribe(pos =>
                {
                    _Ghost.transform.position = pos - offset;
                });
            
            var dragEnd = GetComponentInChildren<IObservableDragEnd>(true);
            dragEnd?.OnDragEnd()
                .Where(_ => this.enabled)
                .Where(_ => Time.timeScale > 0f)
                .Subscribe(pos =>
                {
                    // The distance is measured from the logo position recorded by the game-over
                    // stream, not from where the drag began. For example, a start at (0,0) and an
                    // end at (1,-4.5) passes on Y.
                    if (Mathf.Abs(startPos.y - pos.y) >= 4.5f ||
                        Mathf.Abs(startPos.x - pos.x) >= 5f)
                    {
                        this.enabled = false;
                        _IsGhost = true;
                        // Input is turned off while the ghost fades and the scene reloads.
                        EventSystemController.IsEnable = false;
                                
                        LeanTween.alpha(_Ghost, 0f, 0.5f)
                            .setOnComplete(() =>
                                {
                                    Singleton<FadeManager>.Instance.BlackOut(1f, () =>
                                    {
                                        Singleton<SceneManager>.Instance?.Reload();
                                    });
                                }
                            );
                    }
                });
            
            
            var root = GameObject.FindWithTag("Canvas/Root");
            // Each of these lookups can end Start early. The drag handlers above are already
            // subscribed by then.
            if (root == null) 
                return;
            
            var gameOver = root.GetComponentInChildren<GameOver>();
            if (gameOver == null)
                return;

            var stream = gameOver.GetComponent<IObservableEx<bool>>();
            if (stream == null)
                return;
            
            stream.OnStream().Subscribe(x =>
            {
                startPos = _GameOverLogoImage.transform.position;
                // The bool from the stream shows or hides the ghost. Its X and Y come from the
                // logo, and Z is set to -1.
                _Ghost.SetActive(x);
                var pos = startPos;
                pos.x += 0f;
                pos.z = -1f;
                _Ghost.transform.position = pos;
            });
        }
    }
}
