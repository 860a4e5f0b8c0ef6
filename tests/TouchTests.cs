/*
 * Drives the touch components with simulated pointer presses and frame steps and checks what their
 * observables report. Each test creates the components, subscribes lists that record every event,
 * and steps one frame before any input. It then compares the recorded sequence after a series of
 * strokes.
 */
using System.Collections.Generic;
using LansaNo.Touch;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace LansaNo.Tests
{
    /// <summary>The touch components on the host's first stage, under its camera, driven by the finger on the screen.</summary>
    public class TouchTests : GameTest
    {
        /// <summary>
        /// Projects a world point at z 0 through the main camera, so strokes can aim at colliders
        /// by world position.
        /// </summary>
        static Vector3 OnScreen(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y));

        /// <summary>The finger goes down, stays for the given frames and lifts at the end point.</summary>
        static void Stroke(Vector3 from, Vector3 to, int frames = 1)
        {
            Pointer.Down(from);
            Engine.Step(frames);
            Pointer.Up(to);
            // The extra step lets the release be handled before the next stroke begins.
            Engine.Step();
        }

        [Fact]
        public void SwipeTellsTheFourDirectionsAndATapApartByDistanceAndTime()
        {
            Launch();
            var swipe = new GameObject("Swipe").AddComponent<Swipe>();
            var seen = new List<string>();
            ((IObservableSwipeLeft)swipe).OnSwipeLeft().Subscribe(_ => seen.Add("left"));
            ((IObservableSwipeRight)swipe).OnSwipeRight().Subscribe(_ => seen.Add("right"));
            ((IObservableSwipeUp)swipe).OnSwipeUp().Subscribe(_ => seen.Add("up"));
            ((IObservableSwipeDown)swipe).OnSwipeDown().Subscribe(_ => seen.Add("down"));
            ((IObservableTouchUp)swipe).OnTouchUp().Subscribe(x => seen.Add($"tap {x.x}"));
            Engine.Step();

            // From (500, 900): the larger axis of each move picks the direction, so (-300, 100) is
            // left and (90, 120) is up.
            var at = new Vector3(500, 900);
            Stroke(at, at + new Vector3(-300, 100));
            Stroke(at, at + new Vector3(300, -100), 10);
            Stroke(at, at + new Vector3(90, 120));
            Stroke(at, at + new Vector3(0, -100));
            // A move of (60, -70) is too short for a swipe and counts as a tap, reported at its
            // release x of 560.
            Stroke(at, at + new Vector3(60, -70));
            // Held for 70 frames, this long move yields neither a swipe nor a tap.
            Stroke(at, at + new Vector3(300, 0), 70);
            Assert.Equal(new[] { "left", "right", "up", "down", "tap 560" }, seen);
            Assert.Empty(Errors);
        }

        [Fact]
        public void TouchAndDragReportOnTheirColliderOnlyWithWorldPointsAndALongTapWaitsForItsHoldTime()
        {
            Launch();
            var touch = new GameObject("Touch", typeof(BoxCollider2D)).AddComponent<Touch2D>();
            touch.transform.position = new Vector3(2, 5);
            var drag = new GameObject("Drag", typeof(BoxCollider2D)).AddComponent<Drag2D>();
            drag.transform.position = new Vector3(-1, 5);
            var anywhere = new GameObject("Anywhere").AddComponent<Drag2DNoCollider>();
            var hold = new GameObject("Hold").AddComponent<LongTap>();
            var seen = new List<string>();
            touch.OnTouchDown().Subscribe(x => seen.Add($"down {x}"));
            touch.OnTouchUp().Subscribe(x => seen.Add($"up {x}"));
            drag.OnDragStart().Subscribe(x => seen.Add($"start {x}"));
            drag.OnDrag().Subscribe(x => seen.Add($"drag {x}"));
            drag.OnDragEnd().Subscribe(x => seen.Add($"end {x}"));
            var far = new List<Vector3>();
            anywhere.OnDragEnd().Subscribe(far.Add);
            var longTaps = new List<Vector3>();
            hold.OnLongTap().Subscribe(longTaps.Add);
            Engine.Step();

            // Pointer.Tap by name returns whether the object was hit, and the tap reports down and
            // up at the collider's world point.
            Assert.True(Pointer.Tap("Touch"));
            Engine.Step(2);
            Stroke(OnScreen(2, 5), OnScreen(2.2f, 5.1f));
            // The finger lifts at (4, 5), off the collider, so only its down is recorded; the next
            // stroke starts off the collider and records nothing.
            Stroke(OnScreen(2, 5), OnScreen(4, 5));
            Stroke(OnScreen(4, 5), OnScreen(2, 5));
            Assert.Equal(new[] { "down (2.0, 5.0, 0.0)", "up (2.0, 5.0, 0.0)", "down (2.0, 5.0, 0.0)", "up (2.2, 5.1, 0.0)", "down (2.0, 5.0, 0.0)" }, seen);
            seen.Clear();
            Pointer.Down(OnScreen(-1, 5));
            Engine.Step();
            // Moving the pointer while it is held reports a drag at the new world point before the
            // release ends the drag.
            Input.mousePosition = OnScreen(0, 6);
            Engine.Step();
            Pointer.Up(OnScreen(1, 7));
            Engine.Step();
            Assert.Equal(new[] { "start (-1.0, 5.0, 0.0)", "drag (-1.0, 5.0, 0.0)", "drag (0.0, 6.0, 0.0)", "end (1.0, 7.0, 0.0)" }, seen);
            // The collider-free drag sees every stroke: the tap and three strokes come first, so
            // the fifth end, index 4, is the drag's release.
            Assert.Equal(new Vector3(1, 7), far[4]);
            Assert.Empty(longTaps);

            // A 59-frame hold is released before the hold time, so no long tap fires.
            Stroke(OnScreen(3, 3), OnScreen(3, 3), 59);
            Assert.Empty(longTaps);
            Pointer.Down(OnScreen(3, 3));
            // Held for 1.05 seconds without release, exactly one long tap fires at the press
            // point.
            Engine.Run(1.05f);
            Assert.Equal("(3.0, 3.0, 0.0)", Assert.Single(longTaps).ToString());
            Assert.Empty(Errors);
        }
    }
}
