/*
 * Drives the stage's event components by building small GameObject graphs in a launched game. Set
 * fills each component's private fields, and SendEvent fires the first component. The engine is
 * then stepped by frames or seconds before positions, states and the frames recorded by Probe
 * objects are checked. Components are chained by listing target GameObjects, so each one that
 * fires passes the event on. The asserted timings follow from the seconds, delays and frame counts
 * set on each component. Every test ends by asserting that nothing was logged to Errors.
 */
using System.Collections.Generic;
using System.Linq;
using LansaNo.App.Action;
using LansaNo.App.Action.Event;
using LansaNo.App.Action.Gimmick;
using LansaNo.Host;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    /// <summary>The stage's event components, built on the host's first stage as a scene would hold them.</summary>
    public class EventTests : GameTest
    {
        /// <summary>Keeps the frames in which it was sent an event.</summary>
        internal class Probe : MonoBehaviour, IReceiveMessage
        {
            /// <summary>
            /// Frame numbers in arrival order; the count shows how often the object was reached,
            /// and the values show when.
            /// </summary>
            public readonly List<int> Frames = new List<int>();
            public void OnReceive() => Frames.Add(Time.frameCount);
        }

        static GameObject Player => GameObject.FindWithTag("Player");

        /// <summary>
        /// Puts each component on a new GameObject, optionally under a parent without moving it in
        /// world space, as scene objects are laid out.
        /// </summary>
        static T Add<T>(string name, GameObject parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The event components take lists of GameObjects, so this turns the components built here
        /// into their objects.
        /// </summary>
        static List<GameObject> L(params Component[] xs) => xs.Select(x => x.gameObject).ToList();

        [Fact]
        public void ATriggerFiresItsTargetsWhichFireTheirsThroughMessagesWaitsFramesMethodsAndTimerTicks()
        {
            Launch();
            var player = Player;
            var probe = Add<Probe>("Probe");
            var called = new List<int>();
            var call = Add<EventCallMethod>("Call");
            var callEvent = new UnityEngine.Events.UnityEvent();
            callEvent.AddListener(() => called.Add(Time.frameCount));
            call.Set("_Event", callEvent);
            var text = Add<Text>("Count");
            // The timer counts down from 2 and writes the remaining seconds into the Text. The
            // Probe in its _SecAct is reached only once in this test.
            var timer = Add<EventTimer>("Timer").Set("_IsEvent", true).Set("_StartingTime", 2).Set("_TextNum", text).Set("_SecAct", L(probe));
            var delay = Add<EventDelayFrame>("Delay").Set("_Delay", 2).Set("_GameObjects", L(call, timer));
            var wait = Add<EventWait>("Wait").Set("_Sec", 0.5f).Set("_Gameobjects", L(delay));
            var group = new GameObject("Group");
            var inner = Add<Probe>("Inner", group);
            // Both the group and its child start inactive; the message must make the child active
            // in the hierarchy and reach it in the frame the trigger is entered.
            group.SetActive(false);
            inner.gameObject.SetActive(false);
            var message = Add<EventMessage>("Message").Set("_GameObjects", L(wait, group.transform));
            var exit = Add<Probe>("Exit");
            var stay = Add<Probe>("Stay");
            var box = Add<BoxCollider2D>("Trigger");
            box.isTrigger = true;
            // The trigger starts three units to the right, so the player is outside it; the two
            // steps let the physics settle before the enter.
            box.transform.position = player.transform.position + Vector3.right * 3;
            box.gameObject.AddComponent<EventTriggerEnter>().Set("_Target", L(message));
            box.gameObject.AddComponent<EventTriggerExit>().Set("_Target", L(exit));
            box.gameObject.AddComponent<EventTriggerWait>().Set("_Sec", 0.3f).Set("_Target", L(stay));
            box.gameObject.AddComponent<EventTriggerHidden>().Set("_Type", EventTriggerHidden.Type.Exit);
            Engine.Step(2);

            // Moving the box onto the player makes EventTriggerEnter fire in the next step. That
            // frame is kept as the reference for the stay timing.
            box.transform.position = player.transform.position;
            Engine.Step();
            var entered = Time.frameCount;
            Assert.True(inner.gameObject.activeInHierarchy);
            Assert.Equal(new[] { entered }, inner.Frames);
            // After 0.5 s the wait has not yet let the two-frame delay finish, and by 0.6 s the
            // method has run exactly once.
            Engine.Run(0.5f);
            Assert.Empty(called);
            Engine.Run(0.1f);
            Assert.Single(called);
            // The timer's probe fires one frame after the method call, while the Text still shows
            // the starting 2.
            Assert.Equal(new[] { called[0] + 1 }, probe.Frames);
            Assert.Equal("2", text.text);
            // After 2.5 s the count has reached 0 without the probe being reached again.
            Engine.Run(2.5f);
            Assert.Equal("0", text.text);
            Assert.Equal(new[] { called[0] + 1 }, probe.Frames);

            // Moving the trigger five units up takes the player out: the exit probe fires, and
            // EventTriggerHidden of type Exit deactivates the player.
            box.transform.position += Vector3.up * 5;
            Engine.Step(2);
            Assert.Single(exit.Frames);
            Assert.False(player.activeSelf);
            Assert.Single(stay.Frames);
            // The stay probe fired once, about 0.3 s of frames after the enter, which is the time
            // set on EventTriggerWait.
            Assert.Equal(0.3f, (stay.Frames[0] - entered) * Engine.FrameSeconds, 1);
            Assert.Empty(Errors);
        }

        [Fact]
        public void VariableEventsSetTheGimmickVariablesAndTransitionsBranchOnThem()
        {
            Launch();
            var flag = Add<GimmickVariableBoolean>("Flag");
            // The integer variable starts at 1, and the boolean at its default.
            var count = Add<GimmickVariableInteger>("Count").Set("_Default", 1);
            var level = Add<GimmickVariableSingle>("Level");
            Probe yes = Add<Probe>("Yes"), no = Add<Probe>("No"), more = Add<Probe>("More"), less = Add<Probe>("Less"), moved = Add<Probe>("Moved");
            var ifFlag = Add<EventTransitionVariableBoolean>("IfFlag").Set("_Variable", flag.gameObject).Set("_True", L(yes)).Set("_False", L(no));
            // With _Type 1 and _Value 3, the assertions below show a count of 1 taking the False
            // branch and a count of 3 the True branch.
            var ifCount = Add<EventTransitionVariableInteger>("IfCount").Set("_Variable", count.gameObject).Set("_Type", 1).Set("_Value", 3)
                .Set("_True", L(more)).Set("_False", L(less));
            var setFlag = Add<EventVariableBoolean>("SetFlag").Set("_Variable", flag.gameObject).Set("_Value", true);
            var setCount = Add<EventVariableInteger>("SetCount").Set("_Variable", count.gameObject).Set("_Value", 3);
            // Moves the float variable to 2 over one second, then sends the event to the moved
            // probe.
            var move = Add<EventVariableMoveFloat>("Move").Set("_Variable", level.gameObject).Set("_Target", 2f).Set("_Time", 1f).Set("_GameObject", moved.gameObject);
            var seen = new List<float>();
            ((IVariable<float>)level).OnStream().Subscribe(seen.Add);
            // One step lets the new components start before any event is sent.
            Engine.Step();

            ifFlag.gameObject.SendEvent();
            ifCount.gameObject.SendEvent();
            // Before any set, the flag goes to No and count 1 goes to Less.
            Assert.Equal((0, 1, 0, 1), (yes.Frames.Count, no.Frames.Count, more.Frames.Count, less.Frames.Count));
            setFlag.gameObject.SendEvent();
            setCount.gameObject.SendEvent();
            ifFlag.gameObject.SendEvent();
            ifCount.gameObject.SendEvent();
            // After setting the flag true and the count to 3, each transition takes its other
            // branch once more.
            Assert.Equal((1, 1, 1, 1), (yes.Frames.Count, no.Frames.Count, more.Frames.Count, less.Frames.Count));

            move.gameObject.SendEvent();
            Engine.Run(0.5f);
            // Halfway through the one-second move the value is near 1, which fits a steady rise
            // from 0 to 2.
            Assert.InRange(((IVariable<float>)level).Get(), 0.9f, 1.1f);
            Assert.Empty(moved.Frames);
            Engine.Run(0.55f);
            Assert.Equal(2f, ((IVariable<float>)level).Get());
            Assert.Single(moved.Frames);
            // Over the run the stream gave more than 30 values, each no smaller than the last.
            Assert.True(seen.Count > 30 && seen.SequenceEqual(seen.OrderBy(x => x)));
            Assert.Empty(Errors);
        }

        [Fact]
        public void StateAndLookEventsSwitchObjectsCollidersComponentsLayersSortingSpritesTagsAnimationsColoursAndMakeAndDestroy()
        {
            Launch();
            GameObject a = new GameObject("A"), b = new GameObject("B"), c = new GameObject("C"), e = Add<Transform>("E").gameObject;
            b.SetActive(false);
            var eChild = Add<Transform>("EChild", e);
            var box = Add<BoxCollider2D>("Box");
            var anim = Add<Animator>("Anim");
            // Closed goes to Opening on the Open trigger, and Opening goes to Open when the IsOpen
            // bool is set.
            anim.runtimeAnimatorController = new RuntimeAnimatorController().State("Closed", 1).State("Opening", 1).State("Open", 1)
                .Transition("Closed", "Opening", "Open").Transition("Opening", "Open", "IsOpen");
            var sprite = Add<SpriteRenderer>("Sprite", e);
            var origin = Add<SpriteRenderer>("Origin");
            var act = new GameObject("Act");
            // Turns a off and b on: the list takes _Value, and each Target carries its own value.
            act.AddComponent<EventActivate>().Set("_GameObjects", new List<GameObject> { a }).Set("_Value", false)
                .Set("_Targets", new List<EventActivate.Target> { new EventActivate.Target { _GameObject = b, _Value = true } });
            act.AddComponent<EventActivateEx>().Set("_TargetList", new List<EventActivateEx.Target> { new EventActivateEx.Target { _Targets = new List<GameObject> { c } } });
            act.AddComponent<EventColliderActivate>().Set("_Target", new List<EventColliderActivate.Data> { new EventColliderActivate.Data { _Coll = box, _Colls = new List<Collider2D>() } });
            act.AddComponent<EventColliderChangeOffset>().Set("_Target", new List<EventColliderChangeOffset.Data>
                { new EventColliderChangeOffset.Data { _Colls = new List<Collider2D> { box }, _Offset = new Vector2(1, 2) } });
            act.AddComponent<EventComponentActivate>().Set("_GameObjects", L(anim)).Set("_ClassName", "Animator");
            var eBox = Add<BoxCollider2D>("EBox", e);
            act.AddComponent<EventComponentActivate>().Set("_GameObjects", new List<GameObject> { e }).Set("_ClassName", "BoxCollider2D");
            // With no object list set, the test expects this EventActivate to deactivate its own
            // object once the message reaches it.
            var self = Add<EventActivate>("Self").Set("_Value", false);
            // The assertions expect layer 8 for vsPlayer, on e and also on its child.
            act.AddComponent<EventChangeLayer>().Set("_GameObjects", L(e.transform)).Set("_Name", "vsPlayer");
            act.AddComponent<EventChangeSorting>().Set("_GameObjects", L(e.transform)).Set("_LayerNamer", "UI").Set("_Order", 5);
            var face = new Sprite { name = "Face" };
            act.AddComponent<EventChangeSprite>().Set("_SpriteRenderers", new List<SpriteRenderer> { sprite }).Set("_Sprite", face);
            act.AddComponent<EventChangeSpriteLayer>().Set("_Sprite", origin).Set("_IsOrigin", true);
            act.AddComponent<EventFlip>().Set("_Sprite", new List<SpriteRenderer> { sprite }).Set("_FlipX", true);
            act.AddComponent<EventTag>().Set("_GameObjects", L(e.transform)).Set("_Tag", "Goal");
            act.AddComponent<EventAnimationBool>().Set("_Anim", anim).Set("_Name", "IsOpen");
            act.AddComponent<EventAnimationTrigger>().Set("_GameObject", anim.gameObject).Set("_Name", "Open");
            var done = Add<Probe>("Done");
            var colour = Add<SpriteRenderer>("Colour");
            // A one-shot colour change lasting 0.5 s: the sprite is tinted while it runs, then
            // returns to white and fires the done probe.
            colour.gameObject.AddComponent<EventChangeRandomColor>().Set("_IsSetUp", true).Set("_IsLoop", false).Set("_MaxTimer", 0.5f).Set("_CompleteAct", L(done));
            var coin = Engine.NewPrefab("Coin");
            // The coin is made as a child of the creator, at the local offset (0, 1).
            var creator = Add<EventCreator>("Creator").Set("_Original", coin).Set("_Offset", new Vector2(0, 1));
            var doomed = Add<EventDestroyer>("Doomed");
            act.AddComponent<EventMessage>().Set("_GameObjects", L(colour, creator, doomed, self));
            Engine.Step();
            // Set after the first step, so the assert of 0 below shows that EventChangeSpriteLayer
            // with _IsOrigin replaced the 9.
            origin.sortingOrder = 9;

            act.SendEvent();
            Engine.Step();
            Assert.Equal((false, true, false, false), (a.activeSelf, b.activeSelf, c.activeSelf, self.gameObject.activeSelf));
            Assert.Equal((false, new Vector2(1, 2), false, false), (box.enabled, box.offset, anim.enabled, eBox.enabled));
            // Both e and its child are expected on layer 8, so the layer change reaches children.
            Assert.Equal((8, 8, "Goal"), (e.layer, eChild.gameObject.layer, e.tag));
            Assert.Equal(("UI", 5, face, true, 0), (sprite.sortingLayerName, sprite.sortingOrder, sprite.sprite, sprite.flipX, origin.sortingOrder));
            Assert.Equal(new Vector3(0, 1), creator.transform.Find("Coin(Clone)").localPosition);
            // Destroyed objects compare equal to null in Unity, so this checks that EventDestroyer
            // removed its object.
            Assert.True(doomed == null);
            Engine.Run(0.2f);
            Assert.NotEqual(Color.white, colour.color);
            Assert.Empty(done.Frames);
            Engine.Run(0.4f);
            Assert.Single(done.Frames);
            Assert.Equal(Color.white, colour.color);
            // The Animator was disabled by EventComponentActivate while the trigger and bool were
            // set; once re-enabled, three steps take it from Closed through Opening to Open.
            anim.enabled = true;
            Engine.Step(3);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Open"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void TweenEventsMoveTurnScaleFadeAndShakeAndFireTheirStartAndCompleteListsOnTime()
        {
            Launch();
            var camera = Camera.main;
            // Following is switched off, so only the shake and slide events move the camera.
            camera.GetComponent<CameraFollow>().IsDisable = true;
            var blur = camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            // The blur starts at size 0, so the values asserted later come from
            // EventBlurOptimized.
            blur.blurSize = 0;
            var cam0 = camera.transform.position;
            Probe started = Add<Probe>("Started"), completed = Add<Probe>("Completed");
            var act = new GameObject("Act");
            GameObject Target(string name, Vector3 at) { var go = new GameObject(name); go.transform.position = at; return go; }
            var mover = Target("Mover", new Vector3(5, 5));
            var body = Add<Rigidbody2D>("Body");
            body.bodyType = RigidbodyType2D.Kinematic;
            var spin = Target("Spin", Vector3.right * 5);
            var fade = Add<SpriteRenderer>("Fade");
            var shake = Target("Shake", new Vector3(3, 3));
            act.AddComponent<EventMoveAdd>().Set("_GameObjects", new List<GameObject> { mover }).Set("_Amount", Vector2.right).Set("_Sec", 0.5f);
            act.AddComponent<EventMovePos>().Set("_GameObjects", L(body)).Set("_Pos", new Vector2(2, 3)).Set("_Target", null).Set("_Sec", 0.5f);
            act.AddComponent<EventRotateAdd>().Set("_GameObjects", new List<GameObject> { spin }).Set("_Amount", 90f).Set("_Sec", 0.5f);
            act.AddComponent<EventScaling>().Set("_GameObjects", new List<GameObject> { spin }).Set("_Amount", new Vector2(2, 3)).Set("_Sec", 0.5f);
            act.AddComponent<EventAlpha>().Set("_GameObjects", L(fade)).Set("_Alpha", 0.2f).Set("_Sec", 0.5f);
            act.AddComponent<EventShake>().Set("_GameObjects", new List<GameObject> { shake }).Set("_Range", Vector2.up);
            act.AddComponent<EventShakeCamera>();
            act.AddComponent<EventBlurOptimized>().Set("_Sec", 0.5f);
            var shroom = Add<EventMushroom>("Shroom");
            // Slides the camera 4 units right over 1 s, relative to where it is, then reaches the
            // completed probe.
            var slide = Add<EventCameraSlide>("Slide").Set("_MovePos", new Vector2(4, 0)).Set("_IsRelative", true).Set("_Sec", 1f).Set("_CompleteAct", L(completed));

            var dt = Add<SpriteRenderer>("Dt");
            var box = Add<BoxCollider2D>("DtBox");
            var dtMove = Target("DtMove", Vector3.zero);
            var dtTurn = Target("DtTurn", Vector3.zero);
            var dtScale = Target("DtScale", Vector3.zero);
            var starts = L(started);
            var ends = L(completed);
            var tweens = new GameObject("Tweens");
            tweens.AddComponent<EventTweenFade>().Set("_GameObjects", new List<EventTweenFade.Data> { new EventTweenFade.Data { _GameObject = dt.gameObject, _GameObjects = new List<GameObject>(), EaseType = DG.Tweening.Ease.Linear } })
                .Set("Sec", 0.5f).Set("Delay", 0.2f).Set("StartAct", starts).Set("CompleteAct", ends);
            tweens.AddComponent<EventTweenMovePos>().Set("_GameObjects", new List<EventTweenMovePos.Data> { new EventTweenMovePos.Data { _GameObject = dtMove, _Targets = new List<GameObject>(), MovePos = Vector2.right, IsRelative = true } })
                .Set("Sec", 0.5f).Set("Delay", 0.2f).Set("StartAct", starts).Set("CompleteAct", ends);
            // The rotate tween has no start list, so five of the six tweens report to started.
            tweens.AddComponent<EventTweenRotate>().Set("_TargetList", new List<EventTweenRotate.Target> { new EventTweenRotate.Target { _Target = dtTurn, _Targets = new List<GameObject>(), _Rotate = new Vector3(0, 0, 90) } })
                .Set("_Sec", 0.5f).Set("_Delay", 0.2f).Set("_CompleteAct", ends);
            tweens.AddComponent<EventTweenScaleSize>().Set("_Target", new List<EventTweenScaleSize.Target> { new EventTweenScaleSize.Target { _GameObject = dtScale, _GameObjects = new List<GameObject>(), _Scale = new Vector2(2, 2), _PivotX = EventTweenScaleSize.PivotX.Left, _PivotY = EventTweenScaleSize.PivotY.Bottom } })
                .Set("_Sec", 0.5f).Set("_Delay", 0.2f).Set("_StartAct", starts).Set("_CompleteAct", ends);
            tweens.AddComponent<EventTweenSpriteSize>().Set("_SpriteRenderer", dt).Set("_Size", new Vector2(3, 1)).Set("Sec", 0.5f).Set("Delay", 0.2f).Set("StartAct", starts).Set("CompleteAct", ends);
            tweens.AddComponent<EventTweenBoxColliderSize>().Set("_BoxCollider", box).Set("Amount", 1f).Set("Sec", 0.5f).Set("Delay", 0.2f).Set("StartAct", starts).Set("CompleteAct", ends);
            act.AddComponent<EventMessage>().Set("_GameObjects", L(shroom, slide, tweens.transform));
            Engine.Step();
            var shroom0 = shroom.transform.position;

            act.SendEvent();
            var sent = Time.frameCount;
            Engine.Run(0.05f);
            Assert.NotEqual(cam0, camera.transform.position);
            Assert.NotEqual(new Vector3(3, 3), shake.transform.position);
            // At 0.25 s in total, the move of 1 over 0.5 s has covered half its distance (x 5.5),
            // and the 4-unit slide over 1 s a quarter (x + 1).
            Engine.Run(0.2f);
            Assert.Equal(5.5f, mover.transform.position.x, 3);
            Assert.Equal(cam0.x + 1, camera.transform.position.x, 3);
            Engine.Run(0.75f);
            // All five start lists are reached 12 frames after the send, which matches the 0.2 s
            // delay at 60 frames a second.
            Assert.Equal(Enumerable.Repeat(sent + 12, 5), started.Frames);
            Assert.Equal(sent + 60, completed.Frames.Last());
            // Each tween ends near 0.2 s delay + 0.5 s = 0.7 s, about 42 frames. The slide's 1 s
            // gives the last completion at 60 frames, for seven completions in all.
            Assert.All(completed.Frames.SkipLast(1), x => Assert.InRange(x - sent, 41, 43));
            Assert.Equal(7, completed.Frames.Count);
            Assert.Equal(new Vector3(6, 5), mover.transform.position);
            Assert.Equal(new Vector2(2, 3), body.position);
            Assert.Equal(new Vector3(2, 3, 0), spin.transform.localScale);
            Assert.Equal(90f, spin.transform.eulerAngles.z, 3);
            Assert.Equal(0.2f, fade.color.a, 3);
            // The shake leaves its object back where it started.
            Assert.Equal(new Vector3(3, 3), shake.transform.position);
            Assert.Equal((1, 3f, 2, false), (blur.downsample, blur.blurSize, blur.blurIterations, blur.enabled));
            Assert.Equal((Vector3.one * 2, shroom0 + new Vector3(0, 0.75f)), (shroom.transform.localScale, shroom.transform.position));
            Assert.Equal(new Vector2(cam0.x + 4, cam0.y), (Vector2)camera.transform.position);
            Assert.Equal(0f, dt.color.a);
            Assert.Equal(new Vector2(3, 1), dt.size);
            Assert.Equal((new Vector2(1, 2), new Vector2(0, 1)), (box.size, box.offset));
            Assert.Equal(Vector3.right, dtMove.transform.position);
            Assert.Equal(90f, dtTurn.transform.eulerAngles.z, 3);
            // Scaling by 2 with a left and bottom pivot moves the object to (1.5, 2), so its
            // left-bottom side stays put.
            Assert.Equal((new Vector3(2, 2), new Vector3(1.5f, 2)), (dtScale.transform.localScale, dtScale.transform.position));
            Assert.Empty(Errors);
        }

        [Fact]
        public void PhysicsEventsDropABodyAndSetTheBodiesTypesForcesTorquesDragAndMass()
        {
            Launch();
            // Each body starts kinematic at height 5 with a child box, so only the events make it
            // move.
            Rigidbody2D Body(string name, float x)
            {
                var body = Add<Rigidbody2D>(name);
                body.bodyType = RigidbodyType2D.Kinematic;
                body.position = new Vector2(x, 5);
                Add<BoxCollider2D>("Box", body.gameObject);
                return body;
            }
            Rigidbody2D drop = Body("Drop", 6), pushed = Body("Pushed", 8), turned = Body("Turned", 10), set = Body("Set", 12);
            // EventDrop is sent the event on its own object; _IsHideCollider disables the child
            // collider.
            drop.gameObject.AddComponent<EventDrop>().Set("_IsHideCollider", true);
            var act = new GameObject("Act");
            act.AddComponent<EventRigidAddForce>().Set("_Rigids", new List<Rigidbody2D> { pushed }).Set("_Force", new Vector2(60, 0));
            act.AddComponent<EventRigidAddTorque>().Set("_GameObjects", L(turned)).Set("_Force", new Vector2(2, 0)).Set("_ForceMode", ForceMode2D.Impulse);
            act.AddComponent<EventRigidBodyType>().Set("_Rigids", new List<Rigidbody2D> { set }).Set("_RigidbodyType2D", RigidbodyType2D.Static);
            act.AddComponent<EventRigidLinearDrag>().Set("_Rigids", new List<Rigidbody2D> { set }).Set("_Amount", 2f);
            act.AddComponent<EventRigidMass>().Set("_GameObjects", L(set)).Set("_Mass", 4f);
            // The turned body is dynamic without gravity, so the torque spins it without moving
            // it.
            turned.bodyType = RigidbodyType2D.Dynamic;
            turned.gravityScale = 0;
            Engine.Step();

            drop.gameObject.SendEvent();
            act.SendEvent();
            Engine.Run(0.5f);
            Assert.Equal((RigidbodyType2D.Dynamic, 3f, 6f, false), (drop.bodyType, drop.gravityScale, drop.position.x, drop.GetComponentInChildren<Collider2D>().enabled));
            // With gravity scale 3, after 0.5 s the drop has fallen about ½ · 9.81 · 3 · 0.25 ≈
            // 3.68, to y ≈ 1.32; the check is to the nearest whole number.
            Assert.Equal(5 - 0.5f * 9.81f * 3 * 0.25f, drop.position.y, 0);
            // The force event leaves the pushed body dynamic, and after 0.5 s it has moved half a
            // unit.
            Assert.Equal(RigidbodyType2D.Dynamic, pushed.bodyType);
            Assert.Equal(8.5f, pushed.position.x, 3);
            // An impulse of 2 gives 2 rad/s, which Unity reports in degrees, about 114.6; half a
            // second of it turns the body about 57.3°.
            Assert.Equal(2 * Mathf.Rad2Deg, turned.angularVelocity, 3);
            Assert.Equal(Vector2.zero, turned.velocity);
            Assert.Equal(57.3f, turned.transform.eulerAngles.z, 1);
            // The static body keeps its place and takes the drag and mass set on it.
            Assert.Equal((RigidbodyType2D.Static, 2f, 4f, new Vector2(12, 5)), (set.bodyType, set.drag, set.mass, set.position));
            Assert.Empty(Errors);
        }

        [Fact]
        public void PlayerEventsWarpThroughPipesTakeControlPlaceFadeOnPlaySoundsAndTypeTextUntilATap()
        {
            Launch();
            var player = Player;
            var stage = Object.FindObjectOfType<App.Scene.Stage>();
            Transform Spot(string name, float x, float y) { var t = new GameObject(name).transform; t.position = new Vector3(x, y); return t; }
            Probe middle = Add<Probe>("Middle"), complete = Add<Probe>("Complete"), faded = Add<Probe>("Faded"), typed = Add<Probe>("Typed");
            var warp = Add<EventWarp>("Warp").Set("_Trans", Spot("WarpTo", 4, 0.5f));
            var pipe = Add<EventWarpPipe>("Pipe").Set("_Trans", Spot("PipeTo", 8, 0.5f)).Set("_PipeFrom", PipeDir.Downward).Set("_PipeTo", PipeDir.Upward)
                .Set("_Delay", 0.5f).Set("_MiddleAct", L(middle)).Set("_CompleteAct", L(complete));
            var cart = Add<Rigidbody2D>("Cart");
            cart.bodyType = RigidbodyType2D.Kinematic;
            cart.position = new Vector2(20, 5);
            Add<BoxCollider2D>("Sprite", cart.gameObject).tag = "Gimmick";
            var pipeEx = Add<BoxCollider2D>("PipeEx");
            pipeEx.isTrigger = true;
            pipeEx.transform.position = new Vector3(20, 10);
            // Warps whatever enters this trigger. Here that is the cart, whose child collider
            // carries the Gimmick tag, and the warp goes from a downward pipe to a rightward exit
            // at (30, 5).
            pipeEx.gameObject.AddComponent<EventWarpPipeEx>().Set("_Trans", Spot("PipeExTo", 30, 5)).Set("_PipeFrom", PipeDir.Downward)
                .Set("_PipeTo", PipeDir.Rightward).Set("_StartAct", L(middle)).Set("_CompleteAct", L(complete));
            var act = new GameObject("Act");
            act.AddComponent<EventSetControl>().Set("_IsDisable", true);
            var moved = Spot("Moved", 0, 0);
            act.AddComponent<EventSetPosition>().Set("_Move", moved).Set("_Target", Spot("Here", 3, 4));
            var axis = Spot("Axis", 0, 0);
            // Only x is copied from the target, so the axis ends at (5, 0).
            act.AddComponent<EventSetPositionAxis>().Set("_Move", axis).Set("_Target", Spot("There", 5, 6)).Set("_X", true);
            act.AddComponent<EventFader>().Set("_Sec", 0.5f).Set("_GameObjects", L(faded));
            act.AddComponent<EventPlaySe>().Set("_Se", App.Manager.SoundManager.Se.Decide);
            var text = Add<TextMesh>("Text");
            text.text = "Hello";
            text.gameObject.AddComponent<EventTextAnimation>().Set("_GameObject", typed.gameObject);
            var line = Add<TextMesh>("Line", text.gameObject);
            line.text = "Hi";
            // A null _GameObject means this line has nothing to send when it finishes.
            line.gameObject.AddComponent<EventTextAnimation>().Set("_GameObject", null);
            var nested = Add<TextMesh>("Nested", text.gameObject);
            nested.text = "<b><i>X</i></b>Y";
            var next = Add<Probe>("Next");
            // With rich-text tags and _IsAuto set, the next probe is reached by 0.2 s while the
            // text reads the same as before.
            nested.gameObject.AddComponent<EventTextAnimation>().Set("_GameObject", next.gameObject).Set("_IsAuto", true);
            var blank = Add<TextMesh>("Blank", text.gameObject);
            var afterBlank = Add<Probe>("AfterBlank");
            blank.gameObject.AddComponent<EventTextAnimation>().Set("_GameObject", afterBlank.gameObject).Set("_IsAuto", true);
            Engine.Step();

            warp.gameObject.SendEvent();
            Engine.Run(1f);
            Assert.Equal(new Vector3(4, 0.5f), player.transform.position);
            pipe.gameObject.SendEvent();
            // The pipe trigger is put onto the cart so the cart enters it while the player's pipe
            // warp is running.
            pipeEx.transform.position = cart.position;
            Engine.Run(0.5f);
            // After the 0.5 s delay the player has sunk 0.75 into the downward pipe, and the
            // middle list has been reached once.
            Assert.Equal(0.5f - 0.75f, player.transform.position.y, 2);
            Assert.InRange(cart.position.y, 4.2f, 4.3f);
            Assert.Single(middle.Frames);
            Engine.Run(1f);
            // Another second in, the player waits below the exit at (8, -1). The cart is nearly at
            // x 30, and the pipe trigger's start list has reached middle a second time.
            Assert.Equal(new Vector3(8, -1), player.transform.position);
            Assert.InRange(cart.position.x, 29.2f, 29.3f);
            Assert.Equal(2, middle.Frames.Count);
            Engine.Run(1f);
            // By the end the player has risen out of the upward pipe to (8, 0.5), the cart rests
            // at (30, 5), and both complete lists have fired.
            Assert.Equal(new Vector3(8, 0.5f), player.transform.position);
            Assert.Equal(new Vector2(30, 5), cart.position);
            Assert.Equal(2, complete.Frames.Count);

            act.SendEvent();
            text.gameObject.SendEvent();
            Engine.Step();
            Assert.True(stage.IsDisableControl);
            Assert.Equal((new Vector3(3, 4), new Vector3(5, 0)), (moved.position, axis.position));
            Assert.Contains(App.Manager.SoundManager.Instance.GetComponents<AudioSource>(), x => x.isPlaying && x.clip.name == "Decide");
            Engine.Run(0.2f);
            // The text is typed out over time: after 0.2 s it begins "He", and by 0.6 s it reads
            // the whole "Hello".
            Assert.StartsWith("He", text.text);
            Assert.Equal("Hi", line.text);
            Assert.Equal(("<b><i>X</i></b>Y", 1, 1), (nested.text, next.Frames.Count, afterBlank.Frames.Count));
            Engine.Run(0.4f);
            Assert.Equal("Hello", text.text);
            Assert.Single(faded.Frames);
            Engine.Run(0.5f);
            // A text that is not auto keeps its target waiting after the typing ends, until a tap;
            // two steps after the tap the target fires once.
            Assert.Empty(typed.Frames);
            UnityEngine.EventSystems.Pointer.Tap(new Vector3(500, 500));
            Engine.Step(2);
            Assert.Single(typed.Frames);
            Assert.Empty(Errors);
        }
    }
}
