/*
 * Builds stage gimmicks by hand inside the stage a launch opens, then drives the player, pointer
 * and engine clock, and checks positions, active flags and the save. Make puts every object under
 * one root that stays off, so the private fields written with Set are in place when Go switches
 * the root on and Awake runs. Probe objects stay off until a gimmick's event reaches them, so an
 * activeSelf check shows whether that event was sent. Box, Body and Place set up physics and
 * component-made children, and Hold, Drag, At and PlayerAt drive input. Every test ends by
 * asserting that no errors were logged.
 */
using System.Collections.Generic;
using System.Linq;
using LansaNo.App.Action;
using LansaNo.App.Action.Gimmick;
using LansaNo.App.Action.Player;
using LansaNo.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace LansaNo.Tests
{
    /// <summary>
    /// Gimmicks set up in the first stage beside its player, as a stage scene would hold them: each
    /// test builds its objects under one root that is off until Go switches it on, so that Awake
    /// sees the fields the test sets.
    /// </summary>
    public class GimmickTests : GameTest
    {
        /// <summary>
        /// Looked up on each use, so after a relaunch or a scene change it is the current player.
        /// </summary>
        static Player Player => Object.FindObjectOfType<Player>();
        /// <summary>
        /// The root every Make puts its object under. Created off by the first Make of a test.
        /// </summary>
        GameObject _root;

        GameObject Make(string name, float x, float y, string tag = "Untagged")
        {
            // Unity's == treats a root destroyed by a scene change as null, so a Build after
            // Change gets a new root.
            if (_root == null)
            {
                _root = new GameObject("Gimmicks");
                _root.SetActive(false);
            }
            // The tag is set as the object is made. Unity rejects a tag missing from the project's
            // tag list.
            var go = new GameObject(name) { tag = tag };
            // Parented without keeping the world position, then placed in world space.
            go.transform.SetParent(_root.transform, false);
            go.transform.position = new Vector3(x, y);
            return go;
        }

        /// <summary>Switches the built objects on and runs the game for the given seconds.</summary>
        void Go(float seconds = 0.1f)
        {
            // Activating the root runs the Awake and OnEnable of every child at once, with the
            // fields set before.
            _root.SetActive(true);
            Engine.Run(seconds);
        }

        /// <summary>An object that is off until an event reaches it (SendEvent switches it on).</summary>
        static GameObject Probe()
        {
            // Kept outside the root, so Go does not switch it on. Only an event does.
            var go = new GameObject("Probe");
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Turns arguments into the List that list-typed gimmick fields hold.
        /// </summary>
        static List<T> L<T>(params T[] items) => items.ToList();

        static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(w, h);
            box.isTrigger = trigger;
            return box;
        }

        static Rigidbody2D Body(GameObject go, RigidbodyType2D type, float gravity = 0)
        {
            // Reuses an existing body, so a second call only changes its type and gravity.
            var body = go.GetComponent<Rigidbody2D>() ?? go.AddComponent<Rigidbody2D>();
            body.bodyType = type;
            // Gravity defaults to 0, so a body stays put unless the test passes a gravity.
            body.gravityScale = gravity;
            return body;
        }

        /// <summary>Puts the placeholder a component got for that field (a child named after it) at a place.</summary>
        static void Place(Component c, string field, float x, float y) => c.transform.Find(field).position = new Vector3(x, y);

        static App.Manager.SaveManager.GameData Save => App.Manager.SaveManager.Instance.Game;

        /// <summary>
        /// Changes the scene (alone if single is true) and gives it one second to load.
        /// </summary>
        static void Change(string scene, bool single = false)
        {
            Core.Singleton<App.Manager.SceneManager>.Instance.Change(scene, single);
            Engine.Run(1f);
        }

        /// <summary>Holds a finger on the button for the given seconds.</summary>
        static void Hold(string button, float seconds)
        {
            // The on-screen button stays pressed for the whole run, so the player keeps moving
            // until the release.
            Assert.True(Pointer.Press(Pointer.Find(button)));
            Engine.Run(seconds);
            Pointer.Release(Pointer.Find(button));
        }

        static void PlayerAt(float x, float y)
        {
            Player.transform.position = new Vector3(x, y);
            // Zeroed so the teleport carries no earlier motion.
            Player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }

        /// <summary>
        /// The tweened ping-pong and the velocity ping-pong both cover 2 units in 0.5 s each way.
        /// The walker turns at a solid box and waits while it is inside a stop zone. A velocity
        /// mover under gravity keeps its horizontal speed as changed by ChangeSpeed.
        /// </summary>
        [Fact]
        public void PingPongMoversGoAndComeBackAndAVelocityMoverTurnsInItsTurnZoneAndWaitsInItsStopZone()
        {
            Launch();
            // With _Sec 0.5 the mover is at the end (x = 2) after 0.5 s and back at the start (x =
            // 0) after another 0.5 s.
            var pingpong = Make("Pingpong", 0, 6).AddComponent<GimmickMovePingpong>().Set("_Sec", 0.5f);
            Place(pingpong, "_StartPos", 0, 6);
            Place(pingpong, "_EndPos", 2, 6);
            var velocity = Make("VelocityPingpong", 0, 8);
            Body(velocity, RigidbodyType2D.Kinematic);
            // At speed 4 the 2-unit span takes 0.5 s, the same timing as the tween above.
            var pong = velocity.AddComponent<GimmickVelocityPingpong>().Set("_Speed", 4f);
            Place(pong, "_StartPos", 0, 8);
            Place(pong, "_EndPos", 2, 8);

            var walker = Make("Walker", 0, 10);
            Box(walker, 1, 1);
            Body(walker, RigidbodyType2D.Dynamic).drag = 5;
            var sprite = walker.AddComponent<SpriteRenderer>();
            var turn = Box(Make("Turn", 4, 10), 1, 1);
            // Trigger zone from x = -6.5 to -3.5, where the walker is expected to stop.
            var stop = Box(Make("Stop", -5, 10), 3, 1, true);
            walker.AddComponent<GimmickMoveVelocity>().Set("_Velocity", new Vector2(3, 0))
                .Set("_TurnBackTrigger", L<Collider2D>(turn)).Set("_StopMoveTrigger", L<Collider2D>(stop));
            var faller = Make("Faller", 20, 30);
            var fall = Body(faller, RigidbodyType2D.Dynamic, 1);
            // ChangeSpeed(2f) doubles the x velocity from 2 to 4, asserted exactly. Gravity 1 for
            // 0.5 s gives about -9.81 × 0.5 ≈ -4.9 in y, hence the range -5.5 to -4.3.
            faller.AddComponent<GimmickMoveVelocity>().Set("_Velocity", new Vector2(2, 0)).ChangeSpeed(2f);
            Go(0.5f);
            Assert.Equal(4f, fall.velocity.x);
            Assert.InRange(fall.velocity.y, -5.5f, -4.3f);
            Assert.Equal(2, pingpong.transform.position.x, 1);
            Assert.InRange(velocity.transform.position.x, 1.8f, 2.1f);
            Engine.Run(0.5f);
            Assert.Equal(0, pingpong.transform.position.x, 1);
            Assert.InRange(velocity.transform.position.x, -0.1f, 0.2f);

            Engine.Run(1.2f);
            // The walker has met the turn box at x = 4, so its sprite is flipped.
            Assert.True(sprite.flipX);
            Engine.Run(3f);
            var waiting = walker.transform.position.x;
            // It has walked back into the stop zone, and for the next second it stays within 0.1
            // of where it stopped.
            Assert.InRange(waiting, -6, -3);
            Engine.Run(1f);
            Assert.Equal(waiting, walker.transform.position.x, 1);
            // With the zone off the walker moves on leftwards, more than a unit in a second.
            stop.gameObject.SetActive(false);
            Engine.Run(1f);
            Assert.True(walker.transform.position.x < waiting - 1);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Delivers the star-on or star-off message to every IRecieverCustomMessage on the enemy.
        /// </summary>
        static void Custom(GameObject enemy, bool star)
            => ExecuteEvents.Execute<IRecieverCustomMessage>(enemy, null, (x, _) => x.OnReceiveCustom(star));

        /// <summary>
        /// Flower and turtle enemies switch parts on the star message. Missiles loop and are kept
        /// within their zone, the wheel lays out four spokes around a circle, the spinning fire
        /// carries its flame, and the beam's sprite grows.
        /// </summary>
        [Fact]
        public void EnemiesTakeTheStarMessageMissilesAreRecycledInTheirZoneAndRotatingFireAndBeamsMove()
        {
            Launch();
            var flower = Make("Flower", 30, 0.5f);
            Body(flower, RigidbodyType2D.Dynamic, 1);
            // The order Root, Body, Star sets the indices the asserts use: 0, 1 and 2.
            var parts = new[] { "Root", "Body", "Star" }.Select(x => Box(Make(x, 30, 0.5f), 1, 1, true)).ToArray();
            foreach (var part in parts) part.transform.SetParent(flower.transform, true);
            flower.AddComponent<GimmickMoveVelocity>().Set("_Velocity", new Vector2(-2, 0));
            flower.AddComponent<EnemyFlower>();
            var turtle = Make("Turtle", 35, 0.5f);
            var shell = new[] { "StarAnim", "Dead" }.Select(x => Box(Make(x, 35, 0.5f), 1, 1, true).gameObject).ToArray();
            foreach (var part in shell) part.transform.SetParent(turtle.transform, true);
            turtle.AddComponent<EnemyTurtle>();

            var missiles = Make("Missiles", 40, 8);
            var missile = Make("Sprite", 40, 8);
            missile.transform.SetParent(missiles.transform, true);
            missile.AddComponent<SpriteRenderer>();
            missile.AddComponent<CapsuleCollider2D>().isTrigger = true;
            Body(missile, RigidbodyType2D.Kinematic);
            // Missiles fly at speed 5, in a loop, starting after a 0.5 s delay.
            missiles.AddComponent<EnemyMissile>().Set("_Speed", 5f).Set("_IsLoop", true).Set("_Delay", 0.5f);
            // The zone spans x = 36 to 41 on the Zone layer.
            var zone = Box(Make("Left", 38.5f, 8), 5, 2, true);
            zone.gameObject.layer = LayerMask.NameToLayer("Zone");

            var wheel = Make("Wheel", 40, 3);
            var circle = wheel.AddComponent<CircleCollider2D>();
            var spokes = Enumerable.Range(0, 4).Select(i => Make("Spoke", 40, 3).AddComponent<SpriteRenderer>()).ToArray();
            foreach (var spoke in spokes) spoke.transform.SetParent(wheel.transform, true);
            wheel.AddComponent<EnemyActRotation>();
            var fire = Make("Fire", 45, 5).AddComponent<GimmickSpinFire>().Set("_Speed", 90f);
            var flame = fire.transform.Find("_Spirte").GetComponent<SpriteRenderer>();
            flame.size = new Vector2(1, 2);
            Body(flame.gameObject, RigidbodyType2D.Kinematic);
            var beam = Make("Beam", 48, 5);
            var ray = beam.AddComponent<SpriteRenderer>();
            ray.size = new Vector2(0.5f, 1);
            // autoTiling lets the trigger follow the sprite's size as the beam grows.
            Box(beam, 1, 1, true).autoTiling = true;
            Body(beam, RigidbodyType2D.Kinematic);
            beam.AddComponent<GimmickBeam>();

            Go(1f);
            Assert.Equal(30, flower.transform.position.x, 1);
            // Despite its -2 velocity, the flower stays at x = 30 with a Static body after a
            // second.
            Assert.Equal(RigidbodyType2D.Static, flower.GetComponent<Rigidbody2D>().bodyType);
            // Before any message, the flower's Body and Star parts and the turtle's StarAnim are
            // off.
            Assert.False(parts[1].gameObject.activeSelf || parts[2].gameObject.activeSelf || shell[0].activeSelf);
            Custom(flower, true);
            Custom(turtle, true);
            // Star on: the flower's Root collider is disabled and the turtle's Dead part is off,
            // while the star parts come on. Star off, below, reverses all of it.
            Assert.False(parts[0].enabled || shell[1].activeSelf);
            Assert.True(parts[2].gameObject.activeSelf && shell[0].activeSelf);
            Custom(flower, false);
            Custom(turtle, false);
            Assert.True(parts[0].enabled && shell[1].activeSelf);
            Assert.False(parts[2].gameObject.activeSelf || shell[0].activeSelf);

            // Four spokes sit 3 units from the centre, neighbours 90° apart, inside a circle
            // collider of radius about 3.7.
            Assert.Equal(3.7f, circle.radius, 1);
            Assert.All(spokes, x => Assert.Equal(3, Vector3.Distance(x.transform.position, wheel.transform.position), 1));
            Assert.Equal(90, Vector3.Angle(spokes[0].transform.localPosition, spokes[1].transform.localPosition), 0);
            Assert.Equal(0, Vector3.Distance(new Vector3(44, 4), flame.transform.position), 1);
            Assert.InRange(ray.size.y, 10, 12);

            Assert.Contains(missiles.GetComponentsInChildren<Rigidbody2D>(), x => x.transform.position.x < 38.5f);
            Engine.Run(3f);
            // After 3 s the missile root has two children, and every missile body lies between x =
            // 35 and 40.
            Assert.Equal(2, missiles.transform.childCount);
            Assert.All(missiles.GetComponentsInChildren<Rigidbody2D>(), x => Assert.InRange(x.transform.position.x, 35, 40));
            Assert.Empty(Errors);
        }

        /// <summary>A trigger there that sends the event to its targets when the player enters it, once.</summary>
        GimmickTriggerCollision Touch(string name, float x, float y, params GameObject[] targets)
        {
            // A thin trigger. _IsHideCollider is set so the trigger fires on the first entry only.
            var go = Make(name, x, y);
            Box(go, 0.5f, 1, true);
            return go.AddComponent<GimmickTriggerCollision>().Set("_TargetObject", targets.ToList()).Set("_IsHideCollider", true);
        }

        /// <summary>
        /// Walking right for 0.45 s passes a coin at x = 1.8, a star coin at 2.6 and a star at 3.4.
        /// The coin adds one to the save, which persists through a launch. The star coin fills slot
        /// 1 of the stage's bar, and the star makes the player flash for about a second, then sends
        /// its event.
        /// </summary>
        [Fact]
        public void PickupsAddACoinToTheSaveFillTheStarBarAndMakeThePlayerFlash()
        {
            Launch();
            var coins = Save.Coin;
            var coin = Touch("Coin", 1.8f, 0.5f).gameObject;
            var getCoin = coin.AddComponent<GimmickGetCoin>();
            // The coin's trigger targets the coin itself, so GimmickGetCoin receives the event.
            coin.GetComponent<GimmickTriggerCollision>().Set("_TargetObject", L(coin));
            var label = coin.transform.Find("_TextMesh").gameObject;
            // The label starts off. The pickup switches it on, and it is off again after 1.2 s.
            label.SetActive(false);

            var star = new Sprite();
            var starCoin = Make("StarCoin", 2.6f, 0.5f).AddComponent<GimmickStarCoin>().Set("_StarImage", star);
            // Type.Two corresponds to slot index 1: the asserts expect the sprite in StarCoin[1]
            // and GetStarCoin equal to [1].
            starCoin._Type = GimmickStarCoin.Type.Two;
            var hit = starCoin.transform.Find("_Coll").gameObject;
            hit.GetComponent<BoxCollider2D>().isTrigger = true;
            // The _Coll child the component made becomes a trigger with its own trigger collision,
            // sending to the star coin.
            hit.AddComponent<GimmickTriggerCollision>().Set("_TargetObject", L(starCoin.gameObject)).Set("_IsHideCollider", true);

            var power = Make("Star", 3.4f, 0.5f);
            Box(Make("Sprite", 3.4f, 0.5f), 0.5f, 1, true).transform.SetParent(power.transform, true);
            var flashed = Probe();
            // No loop and a 1 s timer: after it, the player's colour is white again and the probe
            // is on.
            power.AddComponent<GimmickStar>().Set("_IsLoop", false).Set("_MaxTimer", 1f).Set("_CompleteAct", L(flashed));
            var glow = Make("Glow", 0, 5).AddComponent<SpriteRenderer>();
            // Expected to have a colour other than white once running.
            glow.gameObject.AddComponent<GimmickChangeRandomColor>();
            Go();

            Hold("ButtonRight", 0.45f);
            Engine.Run(0.2f);
            Assert.Equal(coins + 1, Save.Coin);
            Assert.False(getCoin.transform.Find("_Sprite").gameObject.activeSelf);
            Assert.True(label.activeSelf);
            var stage = Object.FindObjectOfType<App.Scene.Stage>();
            Assert.Same(star, stage.StarCoin[1].sprite);
            Assert.Equal(new[] { 1 }, stage.GetStarCoin);
            Assert.False(power.transform.Find("Sprite").gameObject.activeSelf);
            Assert.NotEqual(Color.white, Player.GetComponent<SpriteRenderer>().color);
            Assert.NotEqual(Color.white, glow.color);

            Engine.Run(1.2f);
            Assert.False(label.activeSelf);
            Assert.False(starCoin.transform.Find("_Sprite").gameObject.activeSelf || hit.activeSelf);
            Assert.Equal(Color.white, Player.GetComponent<SpriteRenderer>().color);
            Assert.True(flashed.activeSelf);
            Assert.Equal(coins + 1, Save.Coin);
            Launch();
            // The coin was written to the save: a relaunch still shows the one extra.
            Assert.Equal(coins + 1, Save.Coin);
            Assert.Empty(Errors);
        }

        /// <summary>An animator that goes from Idle to each state on the trigger "Is" + state, and back at the state's end.</summary>
        static Animator Animate(GameObject go, params string[] states)
        {
            // Idle lasts 1 s. Each named state lasts 0.5 s, is entered from Idle by the trigger
            // "Is" plus the state name, and returns to Idle at its end.
            var controller = new RuntimeAnimatorController().State("Idle", 1);
            foreach (var state in states) controller.State(state, 0.5f).Transition("Idle", state, "Is" + state).Transition(state, "Idle", atEnd: true);
            var animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        /// <summary>
        /// A tap on the jump button, then a run for the given seconds.
        /// </summary>
        static void Jump(float seconds = 1f) => Tap("ButtonJump", seconds);

        /// <summary>
        /// Covers the boxes hit from below, the weighted switch, the door pair, and the spring that
        /// launches the player.
        /// </summary>
        [Fact]
        public void BoxesHitFromBelowPlayTheirActionsSwitchesDoorsAndSpringsAnswerThePlayer()
        {
            Launch();
            // The box sits just above the player's head, so a jump from (2, 0.5) hits it.
            var hatena = Make("Hatena", 2, 2.5f);
            Box(hatena, 1, 1);
            var box = Make("Box", 2, 2.5f);
            box.transform.SetParent(hatena.transform, true);
            Animate(box, "Action");
            var face = Make("Face", 2, 2.5f).AddComponent<SpriteRenderer>();
            face.transform.SetParent(box.transform, true);
            var coin = Make("Coin", 2, 3.5f);
            coin.transform.SetParent(hatena.transform, true);
            var pop = Animate(coin.AddComponent<GimmickCoin>().transform.Find("_Anim").gameObject, "Play");
            // The first hit turns on the first action. The second hit turns on the second and
            // leaves the face with the spent sprite.
            var actions = new[] { Probe(), Probe() };
            var spent = new Sprite();
            hatena.AddComponent<GimmickHatenaBox>().Set("_BoxAction", actions).Set("_SpriteDisable", spent);

            var hidden = Make("Hidden", 7.5f, 2.5f);
            Body(hidden, RigidbodyType2D.Kinematic);
            var hiddenBox = Make("Box", 7.5f, 2.5f);
            hiddenBox.transform.SetParent(hidden.transform, true);
            Box(hiddenBox, 1, 1);
            Animate(hiddenBox, "Action");
            var reveal = Make("Trigger", 7.5f, 2.5f);
            reveal.transform.SetParent(hidden.transform, true);
            Box(reveal, 1, 1, true);
            var revealed = Probe();
            // The box stays hidden until the player jumps into the reveal trigger. Then it shows,
            // the trigger goes off and the player stays below it.
            hidden.AddComponent<GimmickHiddenBox>().Set("_Box", hiddenBox).Set("_Trigger", reveal).Set("_BoxAction", L(revealed));

            var plate = Make("Switch", 13, 0.5f);
            Box(plate, 1, 1, true);
            var lamp = Make("Lamp", 13, 0.5f).AddComponent<SpriteRenderer>();
            lamp.transform.SetParent(plate.transform, true);
            var (on, off, pressed) = (Probe(), Probe(), new Sprite());
            // _Type is a private nested enum, so value 1 is built by reflection.
            var mode = System.Enum.ToObject(typeof(GimmickHatenaSwitch).GetNestedType("Type", System.Reflection.BindingFlags.NonPublic), 1);
            // The switch reacts to objects tagged "Gimmick". The weight below carries that tag and
            // falls onto it.
            plate.AddComponent<GimmickHatenaSwitch>().Set("_Type", mode).Set("_Tag", "Gimmick").Set("_Sprite", pressed)
                .Set("_ActionsOn", L(on)).Set("_ActionsOff", L(off));
            var weight = Make("Weight", 13, 3, "Gimmick");
            Box(weight, 0.5f, 0.5f);
            Body(weight, RigidbodyType2D.Dynamic, 1);

            var doors = new[] { ("Enter", 16f), ("Exit", 22f) }.Select(x => Make("Door" + x.Item1, x.Item2, 0.5f)).ToArray();
            foreach (var door in doors)
            {
                Box(door, 1, 1, true);
                door.AddComponent<GimmickDoor>().Set("_Image", new[] { new Sprite(), new Sprite() });
            }
            doors[0].GetComponent<GimmickDoor>().Set("_ExitDoor", doors[1].GetComponent<GimmickDoor>());
            doors[1].GetComponent<GimmickDoor>()._Type = GimmickDoor.Type.Exit;
            // The exit door's target is at x = 23.5. Standing on the entry door once moves the
            // player there, and a second stand moves nothing.
            Place(doors[1].GetComponent<GimmickDoor>(), "_Target", 23.5f, 0.5f);

            var spring = Make("Spring", 19, 0.5f);
            Box(spring, 1, 1, true);
            var coil = Animate(spring, "Play", "Break");
            var sprung = Probe();
            // An upward force of 1200, with a Play state for the player's landing and a Break
            // state for afterwards.
            spring.AddComponent<GimmickSpring>().Set("_Force", new Vector2(0, 1200)).Set("_Actions", L(sprung));
            Go();

            PlayerAt(2, 0.5f);
            Jump(0.3f);
            Assert.True(actions[0].activeSelf && !actions[1].activeSelf);
            Assert.True(coin.activeSelf);
            Assert.True(pop.GetCurrentAnimatorStateInfo(0).IsName("Play"));
            Engine.Run(1f);
            Assert.Null(face.sprite);
            Assert.False(coin.activeSelf);
            Jump();
            Assert.True(actions[1].activeSelf);
            Assert.Same(spent, face.sprite);

            PlayerAt(7.5f, 0.5f);
            Engine.Run(0.5f);
            Assert.False(hiddenBox.activeSelf);
            Jump();
            Assert.True(hiddenBox.activeSelf && revealed.activeSelf);
            Assert.False(reveal.activeSelf);
            Assert.True(Player.transform.position.y < 1);

            Assert.True(on.activeSelf && !off.activeSelf);
            Assert.Same(pressed, lamp.sprite);
            weight.SetActive(false);
            // Two frames after the weight leaves, the off action runs and the lamp loses its
            // sprite.
            Engine.Step(2);
            Assert.True(off.activeSelf);
            Assert.Null(lamp.sprite);

            PlayerAt(16, 0.5f);
            Engine.Run(0.2f);
            Assert.Equal(23.5f, Player.transform.position.x, 1);
            PlayerAt(16, 0.5f);
            Engine.Run(0.2f);
            Assert.Equal(16, Player.transform.position.x, 1);

            // A y of 0.6 puts the player in the spring's trigger, and two frames let the trigger
            // register.
            PlayerAt(19, 0.6f);
            Engine.Step(2);
            Assert.True(coil.GetCurrentAnimatorStateInfo(0).IsName("Play"));
            // Sent by name as animation events would be: OnJump launches the player, and
            // OnFinished runs the actions, disables the collider and plays Break.
            spring.SendMessage("OnJump", null);
            Engine.Run(0.3f);
            Assert.True(Player.transform.position.y > 3);
            spring.SendMessage("OnFinished", null);
            Engine.Run(0.3f);
            Assert.True(sprung.activeSelf);
            Assert.False(spring.GetComponent<Collider2D>().enabled);
            Assert.True(coil.GetCurrentAnimatorStateInfo(0).IsName("Break"));
            Assert.Empty(Errors);
        }

        /// <summary>
        /// A checkpoint entry that sets one object active and runs one action.
        /// </summary>
        static StageCheckPoint.Data Entry(int no, GameObject target, GameObject action) => new StageCheckPoint.Data
        {
            _CheckPointNo = no,
            _Target = L(new StageCheckPoint.Target { _GameObject = target, _Value = true }),
            _Action = L(action),
        };

        /// <summary>
        /// The save point remembers checkpoint 1 and the star coins, and a restart places the
        /// player there with checkpoint 1's objects applied. The start, call, dead, clear, delayed
        /// trigger and child trigger gimmicks each switch on their own probe.
        /// </summary>
        [Fact]
        public void ASavePointKeepsTheCheckPointAcrossARestartAndStartCallDeadClearAndTriggerGimmicksSendTheirEvents()
        {
            Launch();
            // Builds the same layout twice: here, and again after Change destroys the first.
            GameObject[] Build()
            {
                // Probe roles by index: 0 and 1 for checkpoint 0, 2 for checkpoint 1, 3 start, 4
                // call, 5 dead, 6 clear, 7 delayed trigger, 8 child of the plain trigger.
                var probes = Enumerable.Range(0, 9).Select(_ => Probe()).ToArray();
                Box(Make("SavePoint", 3, 0.5f), 0.5f, 1, true).gameObject.AddComponent<GimmickSavePoint>();
                var hidden = Make("Hidden", 8, 8);
                // Hidden is switched off on Awake and only checkpoint 1's target brings it back.
                hidden.AddComponent<GimmickDefaultDisable>().Set("_IsAwake", true);
                Make("CheckPoints", 0, 0).AddComponent<StageCheckPoint>()
                    .Set("_TargetList", L(Entry(0, probes[0], probes[1]), Entry(1, hidden, probes[2])));
                Make("Start", 0, 0).AddComponent<GimmickStartEvent>().Set("_GameObjects", L(probes[3]));
                var call = Make("Call", 0, 0).AddComponent<GimmickCallEvent>().Set("_GameObjects", L(probes[4]));
                // Wires the button's click to OnCall, so Tap("Call") reaches the gimmick.
                call.gameObject.AddComponent<Button>().onClick.AddListener(call.OnCall);
                Make("Dead", 0, 0).AddComponent<GimmickPlayerDeadReceiver>().Set("_Gameobjests", L(probes[5]));
                Make("Clear", 0, 0).AddComponent<GimmickPlayerClearReceiver>().Set("_Gameobjests", L(probes[6]));
                // The player must stay 0.5 s: leaving after 0.3 s sends nothing, and staying 0.6 s
                // sends the event.
                Box(Make("Wait", 12, 0.5f), 0.5f, 1, true).gameObject.AddComponent<GimmickTriggerCollisionWait>().Set("_Wait", 0.5f).Set("_TargetObject", L(probes[7]));
                var trigger = Box(Make("Trigger", 2, 0.5f), 0.5f, 1, true).gameObject;
                probes[8].transform.SetParent(trigger.transform, false);
                trigger.AddComponent<GimmickTrigger>();
                Go();
                return probes;
            }

            var stage = Object.FindObjectOfType<App.Scene.Stage>();
            // A star coin marked as got now is expected in the save after the relaunch.
            stage.GetStarCoin.Add(2);
            var events = Build();
            Assert.False(events[2].activeSelf);
            Assert.True(events[3].activeSelf);
            Assert.False(GameObject.Find("Hidden"));
            Tap("Call");
            Assert.True(events[4].activeSelf);

            PlayerAt(12, 0.5f);
            Engine.Run(0.3f);
            PlayerAt(13, 0.5f);
            Engine.Run(0.5f);
            Assert.False(events[7].activeSelf);
            PlayerAt(12, 0.5f);
            Engine.Run(0.6f);
            Assert.True(events[7].activeSelf);

            PlayerAt(1, 0.5f);
            // Pressed without release, so the player keeps walking right past the trigger and the
            // save point until it dies.
            Assert.True(Pointer.Press(Pointer.Find("ButtonRight")));
            Engine.Run(0.3f);
            Assert.True(events[8].activeSelf);
            Engine.Run(1.5f);
            Assert.True(events[5].activeSelf && !events[6].activeSelf);
            // The save point is gone once touched.
            Assert.False(GameObject.Find("SavePoint"));

            Launch();
            // The save holds checkpoint 1 and star coin 2 for stage 1.
            Assert.Equal(1, Save.Stage[1].CheckPointNo);
            Assert.Equal(new[] { 2 }, Save.Stage[1].StarCoin);
            Change("Stage1", true);
            events = Build();
            Assert.Equal(3, Player.transform.position.x, 1);
            Assert.False(GameObject.Find("SavePoint"));
            // After the restart the player starts at the save point (x = 3). Checkpoint 1's target
            // and action are applied, while checkpoint 0's are not.
            Assert.True(GameObject.Find("Hidden") && events[2].activeSelf);
            Assert.False(events[0].activeSelf || events[1].activeSelf);
            // At (10, 1) the stage is cleared: the clear receiver fires and the dead one does not.
            PlayerAt(10, 1);
            Engine.Run(0.2f);
            Assert.True(events[6].activeSelf && !events[5].activeSelf);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// An integer variable set to 2 shows "2" and moves to the camera's centre at y = 11 with
        /// scale 5. A float of 5.2 shows "6", rounded up, and stays where it was.
        /// </summary>
        [Fact]
        public void ANumberShowsItsIntegerOrRoundedUpSingleVariableAndMovesToTheMiddleOnceItIsLow()
        {
            Launch();
            TextMesh Number(GameObject variable)
            {
                var text = Make("Number", 20, 5).AddComponent<TextMesh>();
                text.gameObject.AddComponent<TextMeshScalable>();
                text.gameObject.AddComponent<GimmickTextMeshNumber>().Set("_Variable", variable).Set("_IsCenterView", true);
                return text;
            }
            var count = Make("Count", 0, 0);
            count.AddComponent<GimmickVariableInteger>().Set("_Default", 5);
            var shown = Number(count);
            var set = Make("Set", 0, 0);
            set.AddComponent<LansaNo.App.Action.Event.EventVariableInteger>().Set("_Variable", count).Set("_Value", 2);
            var time = Make("Time", 0, 0);
            time.AddComponent<GimmickVariableSingle>().Set("_Default", 4.5f);
            var rounded = Number(time);
            Go();

            // Shows nothing before the variable changes.
            Assert.Equal("", shown.text);
            set.SendEvent();
            // A float set to 5.2 is shown rounded up, as "6".
            time.GetComponent<IVariable<float>>().Set(5.2f);
            Engine.Run(0.6f);
            Assert.Equal("2", shown.text);
            Assert.Equal(new Vector2(Camera.main.transform.position.x, 11), (Vector2)shown.transform.position);
            Assert.Equal(5, shown.GetComponent<TextMeshScalable>().FontScale, 1);
            Assert.Equal(1, shown.color.a, 1);
            Assert.Equal("6", rounded.text);
            Assert.Equal(20, rounded.transform.position.x);
            Assert.Empty(Errors);
        }

        /// <summary>The screen point over that place.</summary>
        static Vector3 At(float x, float y) => Camera.main.WorldToScreenPoint(new Vector3(x, y));

        /// <summary>A finger goes down at one place, moves to the other over some frames, and lifts there.</summary>
        static void Drag(Vector3 from, Vector3 to, float seconds = 0.3f)
        {
            Pointer.Down(from);
            // Two frames after the press let it register before the finger moves.
            Engine.Step(2);
            // Frames needed for the drag, rounded up. If FrameSeconds were 0.02, 0.3 s would give
            // 15 frames, and the last step puts the finger exactly at the end point.
            var frames = Mathf.CeilToInt(seconds / Engine.FrameSeconds);
            for (var i = 1; i <= frames; i++)
            {
                Input.mousePosition = Vector3.Lerp(from, to, (float)i / frames);
                Engine.Step();
            }
            Pointer.Up(to);
            // Two frames after the lift let the release be handled before the caller's asserts.
            Engine.Step(2);
        }

        /// <summary>
        /// Covers a tap target that steps through its actions, a right swipe, a drag target that
        /// returns home after sending its start and end events, and a long-tap follower that moves
        /// by the drag's offset.
        /// </summary>
        [Fact]
        public void TapsSwipesAndDragsOnTheScreenDriveTheirGimmicks()
        {
            Launch();
            var x = Camera.main.transform.position.x;
            var taps = new[] { Probe(), Probe() };
            var button = Make("Tap", x, 7);
            Box(button, 1, 1);
            button.AddComponent<GimmickTapSingle>().Set("_Actions", taps.ToList());
            var (right, up) = (Probe(), Probe());
            Make("Swipe", 0, 0).AddComponent<GimmickSwipe>().Set("_RightActions", L(right)).Set("_UpActions", L(up));
            var (picked, dropped) = (Probe(), Probe());
            var piece = Make("Piece", x - 1, 5);
            Box(piece, 1, 1);
            piece.AddComponent<GimmickDrag2DTarget>().Set("_IsReturn", true).Set("_StartEvent", picked).Set("_EndEvent", dropped);
            var handle = Make("Handle", x + 1, 5);
            Box(handle, 1, 1);
            handle.AddComponent<LansaNo.Touch.Drag2D>();
            var follower = Make("Follower", x + 1, 3).AddComponent<GimmickDrag2DLongTap>().Set("_DragObject", handle);
            Go();

            Pointer.Tap(At(x, 7));
            Engine.Run(0.2f);
            // The first tap turns on the first action, and the second tap turns on the second.
            Assert.True(taps[0].activeSelf && !taps[1].activeSelf);
            Pointer.Tap(At(x, 7));
            Engine.Run(0.2f);
            Assert.True(taps[1].activeSelf);
            Assert.False(right.activeSelf || up.activeSelf);

            Drag(At(x - 2, 1), At(x + 1, 1));
            // A drag 3 units to the right fires only the right-swipe action.
            Assert.True(right.activeSelf && !up.activeSelf);

            Drag(At(x - 1, 5), At(x - 1, 2), 0.2f);
            Assert.True(picked.activeSelf && dropped.activeSelf);
            Assert.InRange(piece.transform.position.y, 2, 4);
            Engine.Run(0.4f);
            // The dropped piece returns to y = 5 within 0.4 s, since _IsReturn is set.
            Assert.Equal(5, piece.transform.position.y, 1);

            Drag(At(x + 1.2f, 5), At(x + 2.2f, 6));
            // The follower moves by the drag's (+1, +1), from (x + 1, 3) to (x + 2, 4), while the
            // handle ends at its own x.
            Assert.Equal(new Vector2(x + 2, 4), (Vector2)follower.transform.position);
            Assert.Equal(x + 1, handle.transform.position.x);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Covers several stage scripts. Stage14 takes a long tap but not a swipe. Stage9 frees a
        /// button once its lid is dragged far enough, and Stage13 makes the player pose. Stage17
        /// winds from a circular drag and completes once, Stage235Gimmick checks an arrow order,
        /// and Stage4's hopper drops to a free slot once the rocks are gone.
        /// </summary>
        [Fact]
        public void StageScriptsHopAwayFreeButtonsStrikeAPoseTakeALongTapWindTheClockAndCheckTheSwitchOrder()
        {
            Launch();
            var x = Camera.main.transform.position.x;
            var stage = Object.FindObjectOfType<App.Scene.Stage>();
            var (longTap, swiped) = (Probe(), Probe());
            Make("Stage14", 0, 0).AddComponent<Stage14>().Set("_LongTapEvent", longTap).Set("_RightSwipeEvent", swiped).Set("_LeftSwipeEvent", swiped);

            var lid = Make("Lid", x - 1.5f, 4.5f);
            Box(lid, 1, 1);
            Body(lid, RigidbodyType2D.Kinematic, 1);
            lid.AddComponent<GimmickDrag2DTarget>();
            var freed = new GameObject("Freed").AddComponent<Button>();
            freed.gameObject.SetActive(false);
            var lidSprite = Make("Stage9", 0, 0).AddComponent<Stage9>().Set("_DragObject", lid).Set("_ActivateButtons", L(freed))
                .transform.Find("_SpriteRenderer").GetComponent<SpriteRenderer>();

            Player.gameObject.AddComponent<Animator>();
            var (pose, posed) = (new Sprite(), Probe());
            var limbo = Make("Limbo", x + 1.5f, 4.5f);
            Box(limbo, 1, 1);
            limbo.AddComponent<Stage13>().Set("_SpriteSuccess", pose).Set("_SendEvents", L(posed));

            var (locked, wound) = (Probe(), Probe());
            // Records each event it receives, so the single entry below means the clock completed
            // once.
            var windings = wound.AddComponent<EventTests.Probe>();
            var clock = Make("Clock", x + 1.5f, -0.5f).AddComponent<Stage17>().Set("_Lock", locked).Set("_CompleteAction", wound)
                .Set("_SpriteAM", new Sprite()).Set("_SpriteMorning", new Sprite());
            var hour = clock.transform.Find("_HourHand");

            var solved = Probe();
            var arrows = new[] { "↑", "↓" }.Select(a => Make(a, 0, 0).AddComponent<Stage235Gimmick>().Set("_ActName", a).Set("_CorrectAct", solved).gameObject).ToArray();

            var slots = Make("Slots", 0, 0);
            // Ten trigger slots centred at x = 0.5 to 9.5.
            for (var i = 0; i < 10; i++) Box(Make("Slot", i + 0.5f, 0.5f), 1, 1, true).transform.SetParent(slots.transform, true);
            var hopper = Make("Hopper", 8.5f, 3);
            hopper.AddComponent<SpriteRenderer>();
            hopper.AddComponent<Stage4>().Set("_ColliderRoot", slots);
            // Two solid rocks, at x = 2.5 and 5.5.
            var rocks = new[] { 2.5f, 5.5f }.Select(r => Body(Box(Make("Rock", r, 0.5f), 1, 1).gameObject, RigidbodyType2D.Kinematic)).ToArray();
            Go();

            Pointer.Down(At(x, 7));
            Engine.Run(1.1f);
            Pointer.Up(At(x, 7));
            Engine.Step(2);
            // A press held 1.1 s counts as the long tap.
            Assert.True(longTap.activeSelf);
            Drag(At(x - 1, 6), At(x + 1, 6));
            Assert.False(swiped.activeSelf);

            Drag(At(x - 1.5f, 4.5f), At(x - 1.5f, 4f));
            // A half-unit drag is not enough to free the button.
            Assert.False(freed.gameObject.activeSelf);
            Assert.Equal("Default", lidSprite.sortingLayerName);
            Drag(At(x - 1.5f, 4f), At(x - 2, 2.5f));
            // A drag to (x - 2, 2.5) frees it: the button is on, the lid's sprite moves to the UI
            // layer, and its body turns Dynamic.
            Assert.True(freed.gameObject.activeSelf && freed.enabled);
            Assert.Equal("UI", lidSprite.sortingLayerName);
            Assert.Equal(RigidbodyType2D.Dynamic, lid.GetComponent<Rigidbody2D>().bodyType);

            Drag(At(x + 1.5f, 4.5f), At(x, 4.5f));
            var look = Player.GetComponent<SpriteRenderer>();
            // Dragging the limbo object sets the player's sprite to the pose, flipped, and
            // disables control and the Animator. The events follow after 1.5 s.
            Assert.True(look.sprite == pose && look.flipX && stage.IsDisableControl);
            Assert.False(Player.GetComponent<Animator>().enabled);
            Engine.Run(1.5f);
            Assert.True(posed.activeSelf);

            var center = clock.transform.position;
            // The finger starts one unit above the centre and circles clockwise in 10° steps up to
            // 310°, one frame per step: sine for x and cosine for y.
            Pointer.Down(At(center.x, center.y + 1));
            for (var a = 0; a <= 310; a += 10)
            {
                Input.mousePosition = At(center.x + Mathf.Sin(a * Mathf.Deg2Rad), center.y + Mathf.Cos(a * Mathf.Deg2Rad));
                Engine.Step();
            }
            Pointer.Up(Input.mousePosition);
            Engine.Step(2);
            // On release the lock is on but completion waits. After 6 s it has come exactly once,
            // with the hour hand at 30°.
            Assert.True(locked.activeSelf && !wound.activeSelf);
            Engine.Run(6f);
            Assert.Single(windings.Frames);
            Assert.Equal(30, hour.eulerAngles.z, 0);
            Assert.NotNull(clock.transform.Find("_RenderAMPM").GetComponent<SpriteRenderer>().sprite);
            Assert.NotNull(clock.transform.Find("_RenderWindow").GetComponent<SpriteRenderer>().sprite);

            // Five arrows (↑ ↑ ↓ ↑ ↑) leave it unsolved, and a sixth ↑ solves it.
            foreach (var i in new[] { 0, 0, 1, 0, 0 }) arrows[i].SendEvent();
            Assert.False(solved.activeSelf);
            arrows[0].SendEvent();
            Assert.True(solved.activeSelf);

            PlayerAt(8.5f, 0.5f);
            Engine.Run(0.5f);
            // While the rocks are in place the hopper stays at x = 8.5.
            Assert.Equal(8.5f, hopper.transform.position.x);
            foreach (var rock in rocks) rock.position += Vector2.up * 50;
            Engine.Step();
            PlayerAt(7.5f, 0.5f);
            Engine.Run(0.5f);
            Assert.InRange(hopper.transform.position.x, 1.5f, 5.5f);
            // It drops to a slot centre between the rocks' old places: x mod 1 must be 0.5.
            Assert.Equal(0.5f, hopper.transform.position.x % 1, 2);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Unlike GachaTests' version, this one only says whether any instance is shown.
        /// </summary>
        static bool Shown<T>() where T : Core.UI.UIBase => Object.FindObjectsOfType<T>().Any(x => x.IsShow);

        /// <summary>
        /// Tapping the title logo clears the stage: input is off until the clear panel, moved onto
        /// the clear canvas, shows. Home then removes the clear object and plays the Top music. A
        /// tap elsewhere on the stage puts the mistake mark at the tap point and then brings the
        /// hint.
        /// </summary>
        [Fact]
        public void OnStage15TheTitleLogoTapClearsTheStageAndAnyTapOnTheStageEndsTheGame()
        {
            Launch();
            var x = Camera.main.transform.position.x;
            var panel = GameObject.Find("Stage1/Popups").transform.Find("GameClear/Root");
            var stage15 = Make("Stage15", x, 4);
            Box(stage15, 2, 2);
            var mistake = stage15.AddComponent<Stage15>().transform.Find("_Mistake").gameObject;
            mistake.SetActive(false);
            var clear = Make("Stage15Clear", 0, 0);
            var canvas = Make("Canvas", 0, 0).AddComponent<Canvas>();
            canvas.transform.SetParent(clear.transform, false);
            var effect = Engine.NewPrefab("Effect");
            effect.AddComponent<ParticleSystemRenderer>();
            var check = clear.AddComponent<Stage15Clear>().Set("_StageGimmick", stage15).Set("_PrefabEffectClear", effect).transform.Find("_CheckMark");
            Go();
            // Go has moved the GameClear panel under the clear object's canvas.
            Assert.Same(canvas.transform, panel.parent.parent);

            Tap("_BtnHome", 1f);
            Input.mousePosition = At(x, 0);
            Tap("Logo", 0.1f);
            Assert.True(check.gameObject.activeSelf);
            // Input is off during the clear and on again once GameClear shows.
            Assert.False(LansaNo.Utility.EventSystemController.IsEnable);
            Engine.Run(1.5f);
            Assert.True(Shown<App.Action.Presenter.GameClear>());
            Assert.True(LansaNo.Utility.EventSystemController.IsEnable);
            Assert.Equal("UI", clear.GetComponentInChildren<ParticleSystemRenderer>().sortingLayerName);
            Tap("_BtnHome", 0.1f);
            Assert.True(clear == null);
            Assert.Equal("Top", App.Manager.SoundManager.Instance.GetComponent<AudioSource>().clip.name);

            Assert.False(mistake.activeSelf);
            Pointer.Tap(At(x + 0.5f, 4.5f));
            Engine.Run(0.2f);
            Assert.True(mistake.activeSelf);
            // The mistake mark appears at the tapped point.
            Assert.Equal(new Vector2(x + 0.5f, 4.5f), (Vector2)mistake.transform.position);
            Engine.Run(1.5f);
            Assert.True(Shown<App.Action.Presenter.Hint>());
            Assert.Empty(Errors);
        }

        /// <summary>
        /// Without stage 14 entered, the dream removes itself and the goal stays. With it entered,
        /// the dream hides the goal, is still there after Select with its canvas on again, and is
        /// gone on Stage12.
        /// </summary>
        [Fact]
        public void TheStage14DreamComesOnceStage14WasEnteredHidesTheGoalStaysThroughTheStageSelectAndGoesOnStage12()
        {
            Launch();
            var goal = GameObject.FindWithTag("Goal");
            GameObject Dream()
            {
                // A Button child that starts off and a Canvas child that starts on, then two
                // frames for the dream to start.
                var dream = new GameObject("Dream");
                foreach (var part in new[] { typeof(Button), typeof(Canvas) })
                {
                    var child = new GameObject(part.Name, part);
                    child.SetActive(part == typeof(Canvas));
                    child.transform.SetParent(dream.transform, false);
                }
                dream.AddComponent<Stage14Dream>();
                Engine.Step(2);
                return dream;
            }
            // Unity's == reports the destroyed dream as null.
            Assert.True(Dream() == null);
            Assert.True(goal.activeSelf);

            Save.Stage[14].IsEnter = true;
            var kept = Dream();
            Assert.False(goal.activeSelf);
            kept.transform.Find("Button").gameObject.SetActive(true);
            kept.transform.Find("Canvas").gameObject.SetActive(false);
            Engine.Step(2);
            Change("Select", true);
            Assert.True(kept && kept.transform.Find("Canvas").gameObject.activeSelf);
            Change("Stage12", true);
            Assert.True(kept == null);
            Assert.Empty(Errors);
        }

        [Fact]
        public void OnStage16TheGameOverShowsAGhostThatDraggedFarReloadsTheStageWithAGhostPlayer()
        {
            Launch();
            var x = Camera.main.transform.position.x;
            // Built once before the game over and again after the stage reloads.
            Stage16 Build()
            {
                var stage16 = Make("Stage16", x, 4).AddComponent<Stage16>().Set("_GameOverLogoSprite", new Sprite());
                stage16.transform.SetParent(Make("Room", 0, 0).transform, true);
                var ghost = stage16.transform.Find("_Ghost").gameObject;
                Box(ghost, 1, 1);
                ghost.AddComponent<LansaNo.Touch.Drag2D>();
                ghost.AddComponent<SpriteRenderer>();
                Go();
                return stage16;
            }
            var ghost = Build().transform.Find("_Ghost").gameObject;
            Assert.False(ghost.activeSelf);
            Hold("ButtonRight", 1.5f);
            Engine.Run(1.5f);
            Assert.True(ghost.activeSelf);
            // After walking into game over, the ghost shows at the gimmick's place with z = -1.
            Assert.Equal(new Vector3(x, 4, -1), ghost.transform.position);

            // A 2-unit drag keeps the ghost, while dragging on to y = 9 destroys it and reloads
            // the stage with the player back at x = 1.
            Drag(At(x, 4), At(x, 6));
            Engine.Run(2f);
            Assert.True(ghost);
            Drag(At(x, 6), At(x, 9));
            Engine.Run(2f);
            Assert.False(ghost);
            Assert.Equal(1, Player.transform.position.x, 1);
            Build();
            // On the rebuilt stage the player is a ghost: tagged and layered Gimmick. The goal's
            // layer is 0.
            Assert.Equal("Gimmick", Player.tag);
            Assert.Equal(LayerMask.NameToLayer("Gimmick"), Player.gameObject.layer);
            Assert.Equal(0, GameObject.Find("Goal").layer);
            Assert.Empty(Errors);
        }

        /// <summary>
        /// An instance of the needle box keeps Needle and Dead on and Trigger off. Each listed
        /// component keeps the value set on the prefab, read back by reflection from the instance.
        /// </summary>
        [Fact]
        public void AVisibleNeedleBoxKeepsItsNeedleOnAndTheEditorSettingsComeWithTheirPrefab()
        {
            Launch();
            var prefab = Engine.NewPrefab("NeedleBox");
            foreach (var part in new[] { "Trigger", "Needle", "Dead" })
            {
                var child = new GameObject(part);
                child.transform.SetParent(prefab.transform, false);
                if (part != "Trigger") child.AddComponent<GimmickDefaultDisable>();
            }
            var settings = new (System.Type, string, object)[]
            {
                (typeof(BoxNeedleEditor), "IsHide", false), (typeof(BoxEditor), "Size", new Vector2Int(2, 3)),
                (typeof(InfoEditor), "_Type", InfoEditor.Type.Spring), (typeof(NeedleEditor), "SizeX", 7), (typeof(PipeEditor), "SizeY", 4),
                (typeof(ScaleEditor), "_Pivot", ScaleEditor.Pivot.RIGHT), (typeof(Stage21), "_GameClearWaitSec", 4f),
            };
            // Each setting adds its component to the prefab and writes the field by name.
            foreach (var (type, field, value) in settings) prefab.AddComponent(type).Set(field, value);

            var box = Object.Instantiate(prefab);
            Engine.Run(0.1f);
            Assert.False(box.transform.Find("Trigger").gameObject.activeSelf);
            Assert.True(box.transform.Find("Needle").gameObject.activeSelf && box.transform.Find("Dead").gameObject.activeSelf);
            foreach (var (type, field, value) in settings)
            {
                Assert.Equal(value, type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box.GetComponent(type)));
            }
            Assert.Empty(Errors);
        }

        /// <summary>
        /// A cloud tagged Vehicle carries the player and a parented sign to x = 18, with its goal
        /// area disabled while moving. On arrival its body turns Static and it hands the Vehicle
        /// tag to the next mover, which runs its two legs to x = 24. A ball jumps with the player,
        /// and a lift drops after its delay and stays at 0.75.
        /// </summary>
        [Fact]
        public void AVehicleCarriesThePlayerWithItsSignAndGoalThenStartsTheNextAndAPlatformDropsAndStays()
        {
            Launch();
            PlayerAt(15, 3);
            var cloud = Make("Cloud", 15, 1.5f, "Vehicle");
            Box(cloud, 2, 0.5f);
            Body(cloud, RigidbodyType2D.Kinematic);
            var goal = Box(Make("GoalArea", 15, 2.5f), 1, 1, true);
            goal.transform.SetParent(cloud.transform, true);
            cloud.AddComponent<GimmickGoalStop>().Set("_Colls", L<Collider2D>(goal));
            var next = Make("Next", 20, 6);
            Body(next, RigidbodyType2D.Kinematic);
            // Two legs, at x = 22 and 24, each at velocity 4.
            var legs = new[] { 22, 24 }.Select(x => new GimmickMoveVehicleEx.Target { _Velocity = 4, _Transform = Make("Leg", x, 6).transform }).ToList();
            var done = Probe();
            next.AddComponent<GimmickMoveVehicleEx>().Set("_Target", legs).Set("_MoveCount", 2).Set("_CompleteAct", L(done));
            var vehicle = cloud.AddComponent<GimmickMoveVehicle>().Set("_Velocity", 2f).Set("_Completes", L(next));
            Place(vehicle, "_Target", 18, 1.5f);
            var sign = Make("Sign", 15, 4).AddComponent<GimmickParent>().Set("_Parent", cloud.transform);
            var ball = Make("Ball", 21, 0.5f);
            Box(ball, 1, 1);
            Body(ball, RigidbodyType2D.Dynamic, 1);
            ball.AddComponent<GimmickJumpWithPlayer>().Set("_Power", 600f);
            var lift = Make("Lift", 27, 1.5f);
            Box(lift, 2, 0.5f);
            var liftBody = Body(lift, RigidbodyType2D.Kinematic);
            var (fell, stayed) = (Probe(), Probe());
            // The lift drops 0.3 s after the player lands on it. It stops at y = 0.75 as a
            // Kinematic body and sends its stay event.
            lift.AddComponent<GimmickDrop>().Set("_Delay", 0.3f).Set("_GameObjects", L(fell));
            lift.AddComponent<DropStay>().Set("_StopPosY", 0.75f).Set("_CompleteAct", L(stayed));

            Go(1f);
            Assert.True(cloud.transform.position.x > 15.5f);
            // The goal area is off while the cloud moves and on once it stops.
            Assert.False(goal.enabled);
            Engine.Run(1.5f);
            Assert.Equal(18, cloud.transform.position.x, 1);
            Assert.Equal(18, Player.transform.position.x, 0);
            Assert.Equal(18, sign.transform.position.x, 1);
            Assert.True(goal.enabled);
            Assert.Equal(RigidbodyType2D.Static, cloud.GetComponent<Rigidbody2D>().bodyType);
            Assert.Equal("Vehicle", next.tag);
            Engine.Run(1.5f);
            Assert.Equal(24, next.transform.position.x, 1);
            Assert.True(done.activeSelf);

            Tap("ButtonJump", 0.2f);
            // The ball jumps along when the player does.
            Assert.True(ball.transform.position.y > 1);

            PlayerAt(27, 3);
            Engine.Run(0.3f);
            Assert.False(fell.activeSelf);
            Engine.Run(0.5f);
            Assert.True(fell.activeSelf);
            Assert.True(lift.transform.position.y < 1.4f);
            Engine.Run(1f);
            Assert.Equal(0.75f, lift.transform.position.y, 2);
            Assert.Equal(RigidbodyType2D.Kinematic, liftBody.bodyType);
            Assert.True(stayed.activeSelf);
            // The player rests on the stopped lift at y = 1.5.
            Assert.Equal(1.5f, Player.transform.position.y, 1);
            Assert.Empty(Errors);
        }
    }
}
