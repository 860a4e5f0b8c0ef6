/*
 * Makes this object grow. Over half a second it bounces to a scale of 2 on every axis and rises
 * 0.75 units, and it plays the GetMushroom sound effect if a SoundManager instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Event
{
    public class EventMushroom : MonoBehaviour, IReceiveMessage
    {
        private const float _GrowScaleV = 2f;
        private const float _GrowHeight = .75f;

        void IReceiveMessage.OnReceive()
        {
            LeanTween.scale(gameObject, Vector3.one * _GrowScaleV, 0.5f).setEaseOutBounce();
            LeanTween.move(gameObject, transform.position + new Vector3(0, _GrowHeight, 0), 0.5f).setEaseOutBounce();
            Manager.SoundManager.Instance?.PlaySe(Manager.SoundManager.Se.GetMushroom);
        }
    }
}
