using System;
using System.Collections.Generic;
using System.IO;
using LansaNo.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LansaNo.Tests
{
    /// <summary>
    /// Starts the game the way the host does, in a save folder of its own, and keeps the errors
    /// and exceptions the game logs.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "lansano-" + Guid.NewGuid().ToString("N"));
        protected readonly List<string> Errors = new List<string>();
        protected readonly List<string> Logs = new List<string>();

        /// <summary>The game server stand-in, on a free port of this machine.</summary>
        protected readonly GameServer.GameServer Server = new GameServer.GameServer();

        protected GameTest()
        {
            Application.logMessageReceived += OnLog;
            Server.Start();
            UniRx.ObservableWWW.BaseUrl = Server.BaseUrl;
        }

        void OnLog(string text, string stack, LogType type)
        {
            Logs.Add(text);
            if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
        }

        /// <summary>Boots the game (Init first) and runs it for the given seconds.</summary>
        protected void Launch(float seconds = 1f)
        {
            Game.Boot(Folder);
            Engine.Run(seconds);
        }

        /// <summary>Taps the active object of that name, or the given one, as a finger would, and runs the game on.</summary>
        protected static void Tap(string name, float seconds = 0.5f)
        {
            Assert.True(UnityEngine.EventSystems.Pointer.Tap(name), name);
            Engine.Run(seconds);
        }

        protected static void Tap(GameObject target, float seconds = 0.5f)
        {
            Assert.True(UnityEngine.EventSystems.Pointer.Tap(target), target.name);
            Engine.Run(seconds);
        }

        /// <summary>The text shown by the active object at that path, from its scene's root.</summary>
        protected static string TextOf(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        /// <summary>The scene the game last changed to.</summary>
        protected static string ActiveScene => Core.Singleton<App.Manager.SceneManager>.Instance.ActiveName;

        protected static bool IsLoaded(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Server.Dispose();
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }
}
