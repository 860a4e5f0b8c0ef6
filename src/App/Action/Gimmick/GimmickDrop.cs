/*
 * Turns a static platform into a falling one the first time a "Player" touches it with a contact
 * normal whose y is below -0.5. It waits _Delay seconds, then drops straight down and fires the
 * listed events once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickDrop : MonoBehaviour
    {
        [SerializeField] private bool _IsHideCollider;
        [SerializeField] private float _Delay;
        [SerializeField] private List<GameObject> _GameObjects;

        private void Start()
        {
            var rigid = GetComponent<Rigidbody2D>();
            // Merging Stay counts a player who was already in contact when this component became
            // enabled.
            this.OnCollisionEnter2DAsObservable()
                .Merge(this.OnCollisionStay2DAsObservable()) // 最後まで乗っていないと駄目ならこっちを削除
                .Where(_ => enabled)
                .Where(x => x.gameObject.CompareTag("Player"))
                .Where(x => x.contacts.ToList().Any(y => y.normal.y < -0.5f))
                .Take(1)
                .Delay(TimeSpan.FromSeconds(_Delay))
                .Subscribe(_ =>
                {
                    rigid.gravityScale = 3;
                    rigid.bodyType = RigidbodyType2D.Dynamic;
                    // Freezing X and rotation makes the platform fall straight down without
                    // tipping.
                    rigid.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
                    if (_IsHideCollider)
                    {
                        // Disables only the first Collider2D found, which may be on this object
                        // itself, so it can fall through what it hits.
                        GetComponentInChildren<Collider2D>().enabled = false;
                    }

                    _GameObjects?.ForEach(x =>
                    {
                        if (!ReferenceEquals(x, null))
                        {
                            x.SendEvent();
                        }
                    });
                });
        }
    }
}
