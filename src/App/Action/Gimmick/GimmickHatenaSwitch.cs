/*
 * Switch with a trigger collider in its children. Entry by "Player" or "PlayerDummy" sends the
 * _ActionsOn events, swaps in _Sprite and plays the switch sound. In Once mode it then turns
 * itself off. In Switch mode, exit restores the original sprite and sends the _ActionsOff events,
 * and every new entry fires the On events again.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Manager;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickHatenaSwitch : MonoBehaviour
    {
        private enum Type
        {
            Once,
            Switch,
        }

        [SerializeField, HideInInspector] private string _Tag = "Player";
        [SerializeField] private List<GameObject> _ActionsOn;
        [SerializeField] private List<GameObject> _ActionsOff;
        [SerializeField] private Sprite _Sprite;
        [SerializeField] private Type _Type;

        private void Start()
        {
            var sr = GetComponentInChildren<SpriteRenderer>();
            var rigid = GetComponent<Rigidbody2D>();
            // Looks at inactive children too and takes the first trigger collider. If there is
            // none, no handlers are subscribed.
            var collT = GetComponentsInChildren<Collider2D>(true).FirstOrDefault(x => x.isTrigger);
            var collH = GetComponentsInChildren<Collider2D>(true).FirstOrDefault(x => !x.isTrigger);
            // Saved before any swap so that exit can restore it.
            var defaultSprite = sr.sprite;

            collT?.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag) || x.CompareTag("PlayerDummy"))
                .Subscribe(_ =>
                {
                    _ActionsOn?.ForEach(x =>
                    {
                        if (!ReferenceEquals(x, null))
                        {
                            x.SendEvent();
                        }
                    });
                    sr.sprite = _Sprite;
                    if (_Type == Type.Once)
                    {
                        // Disabling the trigger stops later entries, so Once mode never sends the
                        // Off events.
                        collT.enabled = false;
                        gameObject.SetLayer(LayerMask.NameToLayer("vsDefault"));
                    }

                    SoundManager.Instance?.PlaySe(SoundManager.Se.Switch);
                });
            // Exit matters only in Switch mode.
            collT?.OnTriggerExit2DAsObservable().Where(_ => _Type == Type.Switch)
                .Where(x => x.CompareTag(_Tag) || x.CompareTag("PlayerDummy"))
                .Subscribe(_ =>
                {
                    sr.sprite = defaultSprite;
                    _ActionsOff?.ForEach(x =>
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
