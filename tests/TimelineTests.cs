/*
 * Plays timelines built in code through the engine's simulated frames and checks how the custom
 * clips drive scene objects: an event send, a jump that pauses the director, and event texts that
 * hold it until tapped; a third test covers two standalone animation components. Each timeline
 * test fills the shared _Timeline through Clip, then calls Director, which binds the clips'
 * exposed names to scene objects and counts stops in _Stops. Only after that does the test advance
 * time.
 */
using System;
using LansaNo.App.Action;
using LansaNo.App.Timeline;
using LansaNo.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

namespace LansaNo.Tests
{
    public class TimelineTests : GameTest
    {
        class Receiver : MonoBehaviour, IReceiveMessage
        {
            public int Count;
            public void OnReceive() => Count++;
        }

        /// <summary>
        /// Shared by Clip and Director: clips added here are the ones the director plays.
        /// </summary>
        readonly TimelineAsset _Timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        /// <summary>
        /// Incremented by the stopped handler that Director attaches, so it counts how often the
        /// director finished.
        /// </summary>
        int _Stops;

        /// <summary>
        /// Carries only the exposed name; it resolves to an object only through the director's
        /// SetReferenceValue under the same name.
        /// </summary>
        static ExposedReference<GameObject> Ref(string name) => new ExposedReference<GameObject> { exposedName = name };

        /// <summary>
        /// Setup runs on the new asset before it is placed on the timeline at start for length
        /// seconds; the asset is returned so a test can still reach it.
        /// </summary>
        T Clip<T>(double start, double length, Action<T> setup) where T : PlayableAsset
        {
            var asset = ScriptableObject.CreateInstance<T>();
            setup(asset);
            _Timeline.CreateClip(asset, start, length);
            return asset;
        }

        /// <summary>The scene's director, holding the timeline and the objects its clips name; it plays on the next frame.</summary>
        PlayableDirector Director(params (string name, GameObject target)[] references)
        {
            var director = new GameObject("Timeline").AddComponent<PlayableDirector>();
            director.playableAsset = _Timeline;
            foreach (var (name, target) in references) director.SetReferenceValue(name, target);
            director.stopped += _ => _Stops++;
            return director;
        }

        [Fact]
        public void EventSendSendsOnceAndJumpHopsItsTargetWhileTheDirectorWaits()
        {
            Engine.Reset(Folder);
            var receiver = new GameObject("Event").AddComponent<Receiver>();
            var target = new GameObject("Target");
            target.transform.position = new Vector3(0, 1, 0);
            // The send clip spans 0.1 to 0.6, so the timeline ends at 0.6; the jump clip spans 0.2
            // to 0.3 and holds the director while its two hops play.
            Clip<EventSendAsset>(0.1, 0.5, x => x.Set("_Event", Ref("Event")));
            Clip<JumpAsset>(0.2, 0.1, x => x.Set("_Parameter", new JumpAsset.Parameter { Target = Ref("Target"), Count = 2, IsStop = true }));
            var director = Director(("Event", receiver.gameObject), ("Target", target));

            // At 0.15 the send clip has begun and its single message has arrived.
            Engine.Run(0.15f);
            Assert.Equal(1, receiver.Count);
            // At 0.25 the jump clip is active and the director waits, so the loop below runs while
            // its state is Paused, capped at 60 frames.
            Engine.Run(0.1f);
            var (hops, up, frames) = (0, false, 0);
            for (; director.state == PlayState.Paused && frames < 60; frames++)
            {
                Engine.Step();
                var y = target.transform.position.y;
                // A hop is counted on each rise above 1.4, which is 0.4 above the start height of
                // 1; up stops one hop from being counted twice.
                if (y > 1.4f && !up) hops++;
                up = y > 1.4f;
            }
            Assert.Equal((2, 1f), (hops, target.transform.position.y));
            Assert.InRange(frames, 25, 28);
            Engine.Run(0.5f);
            // Running past 0.6 ends the timeline: the send clip delivered nothing more, the
            // director stopped once and its time went back to 0.
            Assert.Equal((1, 1, 0d), (receiver.Count, _Stops, director.time));
            Assert.Empty(Errors);
        }

        [Fact]
        public void EventTextHoldsTheDirectorAtItsClipsStartOrEndUntilTheTextIsDoneAndTapped()
        {
            Launch();
            var text = new GameObject("Text", typeof(TextMesh)).AddComponent<EventTextAnimation>();
            var mesh = text.GetComponent<TextMesh>();
            var arrow = text.transform.Find("_Arrow").gameObject;
            // Three clips: text at 0.1 held at its start, an empty text at 0.35, and text at 0.5
            // with StopType.End, which holds at its end instead.
            Clip<EventTextAsset>(0.1, 0.2, x => x.Set("_Event", Ref("Text")).Set("_TextId", "Error4"));
            Clip<EventTextAsset>(0.35, 0.1, x => x.Set("_Event", Ref("Text")).Set("_TextId", ""));
            Clip<EventTextAsset>(0.5, 0.1, x => x.Set("_Event", Ref("Text")).Set("_TextId", "Error4").Set("_StopType", StopType.End));
            var director = Director(("Text", text.gameObject));

            Engine.Run(0.4f);
            Assert.Equal(PlayState.Paused, director.state);
            // Part way through typing, the missing characters show as ideographic spaces and the
            // arrow stays hidden.
            Assert.Equal("メンテナ\u3000\u3000\u3000\u3000\u3000", mesh.text);
            Assert.False(arrow.activeSelf);
            // A tap before the text is done completes it; a second tap is needed to release the
            // director.
            Pointer.Tap(Vector3.zero);
            Engine.Run(0.1f);
            Assert.Equal("メンテナンス中です", mesh.text);
            Assert.True(arrow.activeSelf);
            Assert.Equal(PlayState.Paused, director.state);
            Pointer.Tap(Vector3.zero);
            Engine.Run(0.1f);
            Assert.Equal(PlayState.Playing, director.state);

            // An empty text is done at once: its arrow shows and a tap goes on.
            Engine.Run(0.3f);
            Assert.Equal((PlayState.Paused, "", true), (director.state, mesh.text, arrow.activeSelf));
            Pointer.Tap(Vector3.zero);
            Engine.Run(0.1f);
            Assert.Equal(PlayState.Playing, director.state);

            Engine.Run(0.6f);
            Assert.Equal(PlayState.Paused, director.state);
            // The third clip holds at its end, so time waits near 0.6, checked to one decimal
            // place.
            Assert.Equal(0.6, director.time, 1);
            Engine.Run(1f);
            Assert.Equal("メンテナンス中です", mesh.text);
            // Even after a further second, with the text complete, nothing moves on without a tap.
            Assert.Equal((PlayState.Paused, 0), (director.state, _Stops));
            Pointer.Tap(Vector3.zero);
            Engine.Run(0.1f);
            Assert.Equal(1, _Stops);
            Assert.Empty(Errors);
        }

        [Fact]
        public void FixedPositionKeepsItsAxesAndCharacterAnimationLoopsItsJump()
        {
            Engine.Reset(Folder);
            var fixedObject = new GameObject("Fixed");
            fixedObject.transform.position = new Vector3(1, 2, 3);
            // Only X and Z are fixed, so after the move below y follows (6) while x and z return
            // to 1 and 3.
            fixedObject.AddComponent<FixedPosition>().Set("_X", true).Set("_Z", true);
            var character = new GameObject("Character").AddComponent<CharacterAnimation>();
            Engine.Step();

            fixedObject.transform.position = new Vector3(5, 6, 7);
            Engine.Step();
            Assert.Equal(new Vector3(1, 6, 3), fixedObject.transform.position);

            var (jumps, up) = (0, false);
            for (var i = 0; i < 180; i++)
            {
                Engine.Step();
                var y = character.transform.localPosition.y;
                if (y > 0.09f && !up) jumps++;
                up = y > 0.09f;
                // Each frame the character's x scale tracks 1 plus its jump height, to two decimal
                // places.
                Assert.Equal(1 + y, character.transform.localScale.x, 2);
            }
            // Rises above 0.09 are counted as jumps; 180 frames hold three.
            Assert.Equal(3, jumps);
            Assert.Empty(Errors);
        }
    }
}
