/*
 * Plays the chosen sound effect through SoundManager.Instance. When no instance exists, the
 * null-conditional call does nothing.
 */
using UnityEngine;
using LansaNo.Core;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventPlaySe : MonoBehaviour, IReceiveMessage
    {
        [SerializeField] private Manager.SoundManager.Se _Se;

        void IReceiveMessage.OnReceive()
        {
            Manager.SoundManager.Instance?.PlaySe(_Se);
        }
    }
}
