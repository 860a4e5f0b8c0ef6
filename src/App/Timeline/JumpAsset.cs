/*
 * Timeline clip asset for a jump effect. Its Parameter sets the target object, the number of hops
 * and whether the timeline waits for them. CreatePlayable passes the Parameter and the graph to a
 * Jump behaviour, which resolves the target through that graph.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
    [Serializable]
    public class JumpAsset : PlayableAsset
    {
        #region メンバ変数
        [Serializable]
        public class Parameter
        {
            public ExposedReference<GameObject> Target;
            public int Count = 1;
            public bool IsStop;
            /// <summary>
            /// Hidden in the inspector because CreatePlayable fills it in.
            /// </summary>
            [HideInInspector] public PlayableDirector Director;
        }

        [SerializeField] private Parameter _Parameter;
        #endregion

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<Jump>.Create(graph);
            var behaviour = playable.GetBehaviour();
            // The serialized Parameter instance itself is handed over, not a copy, so every
            // playable built from this asset shares it and its Director field.
            _Parameter.Director = go.GetComponent<PlayableDirector>();
            behaviour.Parameter = _Parameter;
            behaviour.Graph = graph;
            return playable;
        }
    }
}
