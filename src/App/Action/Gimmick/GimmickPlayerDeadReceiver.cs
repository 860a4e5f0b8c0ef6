/*
 * Waits for the first value from OnDead on the Player-tagged object's Player component, then calls
 * SendEvent on each non-null entry of _Gameobjests through SendEvents. Without that object or
 * stream, nothing is subscribed.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using LansaNo.App.Action.Player;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick {
    public class GimmickPlayerDeadReceiver : MonoBehaviour {
        [SerializeField]
        private List<GameObject> _Gameobjests;

        private void Start() {
            var player = GameObject.FindWithTag("Player");
            if (player == null) return;
            var onDead = player.GetComponent<Player.Player>().OnDead();
            if (onDead == null) return;
            onDead
                .Take(1)
                .Subscribe(this.SendEvents);
        }

        private void SendEvents(Unit unit) {
            this._Gameobjests.ForEach(x => x?.SendEvent());
        }
    }
}
