/*
 * Box that reacts to a "Player" or "PlayerDummy" collision whose first contact normal has y above
 * 0.5. Each hit walks through _BoxAction in order: it shows the "Coin" child, plays the base box
 * animation and sends the next entry's event. When the animation ends after the list is used up,
 * the box sprites switch to _SpriteDisable.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Manager;

namespace LansaNo.App.Action.Gimmick
{
    public class GimmickHatenaBox : GimmickBoxBase
    {
        [SerializeField, HideInInspector] private string _Tag = "Player";
        [SerializeField] private GameObject[] _BoxAction;
        [SerializeField] private bool _IsInfinite;
        [SerializeField] private bool _IsCoin = true;
        [SerializeField] private Sprite _SpriteDisable;
        private GameObject _Coin;
        private IDisposable _DisposableCoin;

        private int _Count;

        protected override void Awake()
        {
            base.Awake();
            // Needs a direct child named "Coin", or this throws at startup.
            _Coin = transform.Find("Coin").gameObject;
        }

        private void Start()
        {
            this.OnCollisionEnter2DAsObservable()
                .Where(x => x.gameObject.CompareTag(_Tag) || x.gameObject.CompareTag("PlayerDummy"))
                .Where(x => x.contacts[0].normal.y > 0.5f)
                .Subscribe(_ =>
                {
                    Action();
                });
        }

        private void Action()
        {
            // Once _Count passes the list length in non-infinite mode, later hits do nothing.
            if (_Count < _BoxAction.Length)
            {
                if (_IsCoin)
                {
                    // Deactivating and reactivating replays the coin's OnEnable even if it is
                    // still showing.
                    _Coin.SetActive(false);
                    _Coin.SetActive(true);
                    // Cancels the previous hide timer, so a quick second hit isn't hidden early by
                    // the first hit's timer.
                    _DisposableCoin?.Dispose();
                    _DisposableCoin = Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(1)).Take(1).Subscribe(_ =>
                    {
                        _Coin.SetActive(false);
                    });

                    SoundManager.Instance?.PlaySe(SoundManager.Se.Coin);
                }

                StartBoxAction();
                _BoxAction[_Count].SendEvent();
            }

            _Count++;

            // With 2 actions, hits send entries 0 and 1. In infinite mode _Count then goes back to
            // 0, so the disable sprite is never used.
            if (_IsInfinite && _Count == _BoxAction.Length)
            {
                _Count = 0;
            }
        }

        protected override void EndBoxAction()
        {
            base.EndBoxAction();
            // Runs after each animation. The sprite changes only once the last action has been
            // used, e.g. after the second hit when there are 2 actions.
            if (_Count >= _BoxAction.Length && _SpriteDisable != null)
            {
                // Changes only renderers whose direct parent is named "Box".
                GetComponentsInChildren<SpriteRenderer>().Where(x => x.transform.parent.name.Equals("Box")).ToList()
                    .ForEach(x =>
                    {
                        x.sprite = _SpriteDisable;
                    });
            }
        }
    }
}
