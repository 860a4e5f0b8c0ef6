/*
 * Reveals a hidden box when the player enters this trigger from below while moving upward. The box
 * is shown and the trigger object is deactivated, SendEvent is called on each non-null listed
 * object, and the base class's StartBoxAction runs.
 */
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickHiddenBox : GimmickBoxBase {
        [SerializeField]
        private List<GameObject> _BoxAction;
        [SerializeField]
        private GameObject _Trigger;
        [SerializeField]
        private GameObject _Box;

        private void Start() {
            this._Box.SetActive(false);
            // The player must be below this object's origin (a negative y difference) and rising,
            // so walking or falling into the trigger does nothing.
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag("Player"))
                .Where(x => (x.attachedRigidbody.position.y - this.transform.position.y) < 0.0f)
                .Where(x => x.attachedRigidbody.velocity.y > 0.0f)
                .Subscribe(x =>
                {
                    this._Box.SetActive(true);
                    this._Trigger.SetActive(false);
                    this._BoxAction?.ForEach(y => y?.SendEvent());
                    this.StartBoxAction();
                });
        }
    }
}
