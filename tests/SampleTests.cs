/*
 * These tests exercise the sample components in scenes built by hand. Engine.Reset(Folder) gives
 * an empty engine for the button animation and pointer samples. The popup tests Launch the game
 * and set up sample popups under a new Canvas through Game.Popup. The nested Source implements the
 * drag and score interfaces with Subjects that the test pushes values into directly. Under adds
 * child parts beneath a popup's Root, and Root finds that Root again so that a closed popup reads
 * as null.
 */
using System;
using System.Linq;
using LansaNo.App.Manager;
using LansaNo.App.Sample;
using LansaNo.Host;
using LansaNo.Touch;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    public class SampleTests : GameTest
    {
        /// <summary>What the sample scenes' drag and score sources would send (their components are not written here).</summary>
        class Source : MonoBehaviour, IObservableDragStart, IObservableDrag, IObservableDragEnd, IObservableScore
        {
            /// <summary>
            /// Separate subjects let the test send start, move and end one at a time and check the
            /// state between them.
            /// </summary>
            public readonly Subject<Vector3> Begin = new Subject<Vector3>(), Move = new Subject<Vector3>(), End = new Subject<Vector3>();
            public readonly Subject<int> Score = new Subject<int>();
            public IObservable<Vector3> OnDragStart() => Begin;
            public IObservable<Vector3> OnDrag() => Move;
            public IObservable<Vector3> OnDragEnd() => End;
            public IObservable<int> GetScore() => Score;
        }

        /// <summary>
        /// This is the center of the 1080x1920 screen that the fill panels slide across.
        /// </summary>
        static readonly Vector3 Center = new Vector3(540, 960);

        /// <summary>
        /// Root searches under "Canvas/", so this object must keep the name Canvas.
        /// </summary>
        static Transform Canvas() => new GameObject("Canvas", typeof(CanvasScaler)).transform;

        /// <summary>
        /// The part is parented with worldPositionStays false so it takes its local layout under
        /// Root, and it is returned so the test can read its text later.
        /// </summary>
        static T Under<T>(Component popup, string name) where T : Component
        {
            var part = new GameObject(name).AddComponent<T>();
            part.transform.SetParent(popup.transform.Find("Root"), false);
            return part;
        }

        /// <summary>
        /// GameObject.Find skips inactive objects, so a closed popup whose Root was deactivated
        /// returns null here.
        /// </summary>
        static RectTransform Root<T>() => GameObject.Find($"Canvas/{typeof(T).Name}/Root")?.GetRectTransform();

        [Fact]
        public void SampleBtnAnimSlidesItsButtonsInOnceThePlayStatusSaysPlay()
        {
            // No Launch is done here: the animation runs with only a GameController to report the
            // play status.
            Engine.Reset(Folder);
            var panel = new GameObject("Buttons");
            panel.GetRectTransform().sizeDelta = new Vector2(600, 200);
            var buttons = Enumerable.Range(0, 3).Select(i =>
            {
                var button = new GameObject($"Button{i}", typeof(Image), typeof(Button));
                button.transform.SetParent(panel.transform, false);
                return button.GetRectTransform();
            }).ToList();
            panel.AddComponent<SampleBtnAnim>();
            new GameObject(nameof(GameController)).AddComponent<GameController>();
            // At 0.3 s all buttons are still hidden. By 0.4 s they are shown and staggered, with
            // the first partway in and the last still at x 600, the panel width. After 0.7 s more
            // they all rest at zero.
            Engine.Run(0.3f);
            Assert.DoesNotContain(buttons, x => x.gameObject.activeSelf);

            Engine.Run(0.1f);
            Assert.All(buttons, x => Assert.True(x.gameObject.activeSelf));
            Assert.InRange(buttons[0].anchoredPosition.x, -30f, 599f);
            Assert.Equal(600f, buttons[2].anchoredPosition.x);
            Engine.Run(0.7f);
            Assert.All(buttons, x => Assert.Equal(Vector2.zero, x.anchoredPosition));
            Assert.Empty(Errors);
        }

        [Fact]
        public void PointerSamplesLogDoubleClicksAndTouchesAndMoveTheirSprites()
        {
            Engine.Reset(Folder);
            // A tagged main camera at z -10 gives the pointer samples a Camera.main to convert
            // screen points to the world.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
            new GameObject("Clicks", typeof(DoubleClick), typeof(SampleDoubleClick));
            new GameObject("Touches", typeof(BoxCollider2D), typeof(DoubleTouch2D), typeof(SampleDoubleTouch));
            var swiped = new GameObject("Swiped", typeof(SpriteRenderer), typeof(Swipe), typeof(SampleSwipe));
            var dragged = new GameObject("Dragged", typeof(SpriteRenderer), typeof(Source), typeof(SampleDrag));
            var render = dragged.GetSpriteRenderer();
            render.sortingOrder = 3;
            Engine.Step();

            // Two taps at the center two steps apart count as a double click and as a double touch
            // on the collider there. The logs are sorted because the order between the two samples
            // is not asserted.
            Pointer.Tap(Center);
            Engine.Step(2);
            Pointer.Tap(Center);
            Engine.Step(2);
            Assert.Equal(new[] { "OnDoubleClickDown", "OnDoubleClickUp", "OnDoubleTouchDown", "OnDoubleTouchUp" }, Logs.OrderBy(x => x));

            // This is a 300-pixel swipe to the right, after which the swiped sprite settles at x
            // 2.3125.
            Pointer.Down(Center);
            Engine.Step();
            Pointer.Up(Center + new Vector3(300, 0));
            Engine.Run(0.6f);
            Assert.Equal(new Vector3(2.3125f, 0, 0), swiped.transform.position);

            var source = dragged.GetComponent<Source>();
            // Dragging from (1,1) to (3,2) moves the sprite by the difference, from the origin to
            // (2,1,0). While dragged it is on layer 2 with its sorting order raised from 3 to 4.
            // Ending the drag restores layer 0 and order 3 after one step and logs the object's
            // name.
            source.Begin.OnNext(new Vector3(1, 1, 0));
            source.Move.OnNext(new Vector3(3, 2, 0));
            Assert.Equal((new Vector3(2, 1, 0), 2, 4), (dragged.transform.position, dragged.layer, render.sortingOrder));
            source.End.OnNext(new Vector3(3, 2, 0));
            Engine.Step();
            Assert.Equal((0, 3), (dragged.layer, render.sortingOrder));
            Assert.Contains("OnDragEnd Dragged", Logs);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AdPanelShowsTheAdsAndThePopupsOpenCloseAndShowTheScoreWhileOpen()
        {
            Launch();
            var canvas = Canvas();
            var source = new GameObject("SampleUI").AddComponent<Source>();
            Text score = null;
            // Each sample popup is set up under the canvas, and the trailing names are buttons
            // tapped later. SamplePopup1 gets its _SampleUI field set to the source, plus a
            // TextScore label.
            Game.Popup<SampleFill1>(canvas, null);
            Game.Popup<SamplePopupAd>(canvas, null, "ButtonClose");
            Game.Popup<SamplePopup1>(canvas, x => score = Under<Text>(x.Set("_SampleUI", source.gameObject), "TextScore"), "ButtonClose");
            Engine.Step();

            UIManager.Instance.Show(nameof(SampleFill1));
            Engine.Step();
            // _BtnAdRectangle toggles the banner: the first tap shows it and the second hides it.
            Tap("_BtnAdRectangle");
            Assert.True(IronSource.Agent.BannerVisible);
            Tap("_BtnAdRectangle");
            Assert.False(IronSource.Agent.BannerVisible);
            Tap("_BtnAdPopup");
            Assert.NotNull(Root<SamplePopupAd>());
            Tap("ButtonClose");
            Assert.Null(Root<SamplePopupAd>());

            // Scores sent before opening (5) and after closing (9) are ignored, so only 7, sent
            // while the popup is shown, reaches TextScore.
            source.Score.OnNext(5);
            UIManager.Instance.Show(nameof(SamplePopup1));
            Engine.Run(0.5f);
            source.Score.OnNext(7);
            Tap("ButtonClose");
            source.Score.OnNext(9);
            Assert.Equal("7", score.text);
            Assert.Null(Root<SamplePopup1>());
            Assert.Empty(Errors);
        }

        [Fact]
        public void FillPanelsSlideInAndOutAndTheSecondAsksTheDevice()
        {
            Launch();
            var canvas = Canvas();
            Text dpi = null, screen = null;
            // SampleFill2 gets two Text parts where it writes the DPI and screen details.
            Game.Popup<SampleFill2>(canvas, x => (dpi, screen) = (Under<Text>(x, "TextDpi"), Under<Text>(x, "TextScreen")), "ButtonAlert", "ButtonReview", "ButtonClose");
            Game.Popup<SampleFill3>(canvas, null, "ButtonClose");
            Engine.Step();

            UIManager.Instance.Show(nameof(SampleFill2));
            // Three steps into opening, the panel is mid-slide between the right edge at 1080 and
            // 0. After 0.1 s more it rests at 0.
            Engine.Step(3);
            Assert.InRange(Root<SampleFill2>().anchoredPosition.x, 1f, 1079f);
            Engine.Run(0.1f);
            Assert.Equal(0f, Root<SampleFill2>().anchoredPosition.x);
            // These are the values the engine's device reports: dpi 2.625 and a native 1080x1920
            // screen.
            Assert.Equal(("dpi:2.625", "native\nw:1080\nh:1920"), (dpi.text, screen.text));
            Tap("ButtonAlert");
            // The alert lists title, message and its two buttons, and Answer(true) picks decide,
            // which the sample logs.
            Assert.Equal(new[] { "test", "あああああああああ", "cancel", "decide" }, NativeAlert.Shown);
            NativeAlert.Answer(true);
            Assert.Contains("CallbackAlert decide", Logs);
            Tap("ButtonReview");
            Assert.Equal("market://details?id=com.lansano.game", Application.OpenedUrls.Last());
            var root = Root<SampleFill2>();
            Tap("ButtonClose");
            // Closing slides the panel back to x 1080 and deactivates it, so Root would no longer
            // find it.
            Assert.Equal((1080f, false), (root.anchoredPosition.x, root.gameObject.activeSelf));

            // SampleFill3 slides vertically from 1920 and needs 0.2 s more to settle, and it
            // closes back to 1920.
            UIManager.Instance.Show(nameof(SampleFill3));
            Engine.Step(3);
            Assert.InRange(Root<SampleFill3>().anchoredPosition.y, 1f, 1919f);
            Engine.Run(0.2f);
            Assert.Equal(0f, Root<SampleFill3>().anchoredPosition.y);
            root = Root<SampleFill3>();
            Tap("ButtonClose");
            Assert.Equal((1920f, false), (root.anchoredPosition.y, root.gameObject.activeSelf));
            Assert.Empty(Errors);
        }
    }
}
