/*
 * Timeline clip asset that builds an EventSend playable and gives it the scene GameObject that the
 * exposed reference points to.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
    [Serializable]
    public class EventSendAsset : PlayableAsset
    {
        #region メンバ変数

        [SerializeField] private ExposedReference<GameObject> _Event;

        #endregion

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<EventSend>.Create(graph);
            var eventSend = playable.GetBehaviour();
            // Resolving through the graph's resolver is what turns the stored reference into a
            // live scene object.
            eventSend.Event = _Event.Resolve(graph.GetResolver());
            return playable;
        }
    }
}
