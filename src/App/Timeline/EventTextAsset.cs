/*
 * Timeline clip asset that sets up an EventText behaviour. It resolves the object holding
 * EventTextAnimation from an exposed reference and copies the text id, the reveal speed in
 * characters per second (10 by default) and the stop mode from its serialized fields.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
    [Serializable]
    public class EventTextAsset : PlayableAsset
    {
        #region メンバ変数
        [SerializeField] private ExposedReference<GameObject> _Event;
        [SerializeField] private string _TextId = "";
        [SerializeField] private float _Speed = 10.0f;
        [SerializeField] private StopType _StopType;
        #endregion

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<EventText>.Create(graph);
            var eventText = playable.GetBehaviour();
            // Takes the director from the graph's owner object so that EventText can pause and
            // resume the timeline this clip belongs to.
            eventText.Director = go.GetComponent<PlayableDirector>();
            eventText.Event = _Event.Resolve(graph.GetResolver());
            eventText.TextId = this._TextId;
            eventText.StopType = this._StopType;
            eventText.Speed = this._Speed;
            return playable;
        }
    }
}
