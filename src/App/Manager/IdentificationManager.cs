/*
 * Hands out increasing integer IDs, starting at 1 because GetID pre-increments the counter. The
 * counter goes back to 0 each time GameController publishes Init.
 */
using UnityEngine;
using LansaNo.Core;
using UniRx;
using System;

namespace LansaNo.App.Manager {
    [DisallowMultipleComponent]
    public class IdentificationManager : MonoBehaviour, IID {
        int Id;

        void Start() {
            GameController.Instance.StreamStatus
                .Where(s => s == GameStatus.Init)
                .Subscribe(_ => Id = 0);
        }

        public int GetID() {
            return ++Id;
        }
    }
}
