/*
 * Tests two managers in the simulated engine: the effect pool, which hands out prefab copies and
 * takes them back when their particles finish, and the game controller, whose status changes drive
 * the logs, the id counter and the interstitial count. The effect test builds its prefab and its
 * pool entry by hand and reaches the manager's prefab list through reflection.
 */
using System;
using System.Collections;
using System.Linq;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core.Effect;
using LansaNo.Data;
using LansaNo.Host;
using UnityEngine;
using Xunit;

namespace LansaNo.Tests
{
    public class ManagerTests : GameTest
    {
        [Fact]
        public void EffectManagerPoolsEachPrefabAndAnEffectGoesBackWhenItsParticlesDie()
        {
            Engine.Reset(Folder);
            var prefab = Engine.NewPrefab("Spark");
            var particles = Engine.NewPrefab("Particles").AddComponent<ParticleSystem>();
            particles.duration = 0.5f;
            particles.transform.SetParent(prefab.transform);
            prefab.AddComponent<EffectParticle>();
            var manager = new GameObject(nameof(EffectManager)).AddComponent<EffectManager>();
            // The pool's entries are kept in a non-public _Prefabs list declared on
            // EffectManager's base type; the element type is read from the list's generic argument
            // and created with its non-public constructor allowed.
            var list = (IList)manager.GetType().BaseType.GetField("_Prefabs", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(manager);
            var data = Activator.CreateInstance(list.GetType().GetGenericArguments()[0], true);
            // One entry: the Spark prefab with Num 2, so the first step should prepare two
            // inactive copies.
            list.Add(data.Set("Prefab", prefab).Set("Num", 2));
            Engine.Step();
            // Every pooled effect under the manager, inactive ones included, filtered by whether
            // it is active right now.
            Transform[] Effects(bool active) => manager.GetComponentsInChildren<EffectParticle>(true).Where(x => x.gameObject.activeSelf == active).Select(x => x.transform).ToArray();
            Assert.Equal((0, 2), (Effects(true).Length, Effects(false).Length));

            var parent = new GameObject("Parent").transform;
            EffectManager.Instance.Activate(0, new Vector3(1, 2, 0), Quaternion.identity, parent);
            // 0.3 s is less than the 0.5 s particle duration, so the effect is still out and
            // playing.
            Engine.Run(0.3f);
            // The active effects and the parent's children must be the same single object.
            var effect = Assert.Single(Effects(true).Concat(parent.Cast<Transform>()).Distinct());
            Assert.Equal((new Vector3(1, 2, 0), parent), (effect.position, effect.parent));
            Assert.True(effect.GetComponentInChildren<ParticleSystem>().isPlaying);
            // At 0.6 s in total the particles have died, so the copy is inactive again and back
            // under the manager.
            Engine.Run(0.3f);
            Assert.Equal((0, 2, manager.transform), (Effects(true).Length, Effects(false).Length, effect.parent));

            // Three requests against two copies make the pool grow to three, all active; after 0.6
            // s all three come back inactive.
            for (var i = 0; i < 3; i++) EffectManager.Instance.Activate((EffectType)0, Vector3.zero, Quaternion.identity);
            Assert.Equal((3, 0), (Effects(true).Length, Effects(false).Length));
            Engine.Run(0.6f);
            Assert.Equal((0, 3), (Effects(true).Length, Effects(false).Length));
            Assert.Empty(Errors);
        }

        [Fact]
        public void GameControllerSendsInitPlayAndGameOverAndTheIdsAndInterstitialCountFollow()
        {
            Launch();
            var controller = new GameObject(nameof(GameController)).AddComponent<GameController>();
            var ids = new GameObject(nameof(IdentificationManager)).AddComponent<IdentificationManager>();
            // The interstitial presenter is given the system data through the Set helper.
            new GameObject(nameof(App.Presenter.AdInterstitial)).AddComponent<App.Presenter.AdInterstitial>()
                .Set("_DataSystem", Game.Asset<DataSystem>());
            var count = SaveManager.Instance.Ad.InterstitialCount;
            Logs.Clear();
            // Three frames take the controller from init to Play; the id counter starts at 1 and
            // goes up by one on each call.
            Engine.Step(3);
            Assert.Equal(new[] { "GameStatus init", "GameStatus Play" }, Logs);
            Assert.Equal((1, 2), (ids.GetID(), ids.GetID()));

            // Game over comes after 5 s of play: nothing new is logged at 4.9 s, GameOver is
            // logged at 5.0 s, and the interstitial count goes up by one.
            Engine.Run(4.9f);
            Assert.Equal(2, Logs.Count);
            Engine.Run(0.1f);
            Assert.Equal("GameStatus GameOver", Logs.Last());
            Assert.Equal(count + 1, SaveManager.Instance.Ad.InterstitialCount);

            // Pushing Init again restarts the id counter at 1.
            controller.StreamStatus.OnNext(GameStatus.Init);
            Assert.Equal(1, ids.GetID());
            Assert.Empty(Errors);
        }
    }
}
