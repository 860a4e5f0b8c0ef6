/*
 * Waits for the first clear signal from the Player component on the Player-tagged object, then
 * calls SendEvent on each non-null entry of _Gameobjests. With no such object, or a null stream,
 * nothing is subscribed.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using LansaNo.App.Action.Player;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickPlayerClearReceiver : MonoBehaviour {
        [SerializeField]
        private List<GameObject> _Gameobjests;

        private void Start() {
            var player = GameObject.FindWithTag("Player");
            if (player == null) return;
            var onClear = player.GetComponent<Player.Player>().OnClear();
            if (onClear == null) return;
            onClear
                .Take(1)
                .Subscribe(_ => this._Gameobjests.ForEach(x =>x?.SendEvent()));
        }

        private void SendEvents(Unit unit) {
            this._Gameobjests.ForEach(x => x?.SendEvent());
        }
    }
}
