/*
 * Turns one drag gesture into a scripted player reaction. The drag start position is stored, and
 * the first drag position at least _Threshold away from it triggers the reaction. The reaction
 * stops the player's Animator, swaps its sprite, makes it invincible and disables stage control.
 * After a one-second delay the player is shaken sideways, and when that tween completes each
 * object in _SendEvents gets SendEvent. Take(1) makes this happen only once per object.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using LansaNo.App.Action.Player;
using LansaNo.App.Scene;
using LansaNo.Touch;

namespace LansaNo.App.Action.Gimmick
{
    /// <summary>
    /// limbo: ドラッグ処理
    /// </summary>
    [RequireComponent(typeof(Drag2D))]
    public class Stage13 : MonoBehaviour
    {
        [SerializeField] private Sprite _SpriteSuccess;
        [SerializeField] private float _Threshold = 1.0f;
        [SerializeField] private System.Collections.Generic.List<GameObject> _SendEvents;

        private void Start()
        {
            var startPos = Vector3.zero;
            var player = GameObject.FindWithTag("Player");
            var comp = player.GetComponentInChildren<Player.Player>();
            var stage = GameObject.FindWithTag("Stage").GetComponent<Scene.Stage>();

            GetComponent<IObservableDragStart>().OnDragStart()
                .Subscribe(pos =>
                {
                    startPos = pos;
                });

            GetComponent<IObservableDrag>().OnDrag()
                .Where(pos => Vector3.Distance(startPos, pos) >= _Threshold)
                .Take(1)
                .Subscribe(pos =>
                {
                    player.GetComponentInChildren<Animator>().enabled = false;
                    var spriteRenderer = player.GetComponentInChildren<SpriteRenderer>();
                    spriteRenderer.sprite = _SpriteSuccess;
                    // Flips the sprite when the drag moved left of where it started.
                    spriteRenderer.flipX = pos.x < startPos.x;
                    comp.SetInvincible(true);
                    stage.IsDisableControl = true;

                    // Shakes toward a point 0.1 units along x for 0.2 seconds per loop, twice,
                    // starting after 1 second.
                    LeanTween.move(player, player.transform.position + new Vector3(0.1f, 0.0f, 0.0f), 0.2f)
                            .setEaseShake()
                            .setLoopCount(2)
                            .setDelay(1.0f)
                            .setOnComplete(() =>
                            {
                                _SendEvents?.ForEach(x =>
                                {
                                    x?.SendEvent();
                                });
                            });
                });
        }
    }
}
