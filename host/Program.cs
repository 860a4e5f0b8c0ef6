using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace LansaNo.Host
{
    /// <summary>
    /// Starts the game server stand-in and the game, and reads the player's finger from standard
    /// input: "tap NAME", "wait SECONDS", "quit". The save folder is --save DIR, or LANSANO_SAVE,
    /// or ./save; the server's port is --port N, or LANSANO_PORT, or a free one.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var save = Setting(args, "--save", "LANSANO_SAVE") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
            using var server = new GameServer.GameServer(int.Parse(Setting(args, "--port", "LANSANO_PORT") ?? "0"));
            server.Start();
            ObservableWWW.BaseUrl = server.BaseUrl;
            Application.logMessageReceived += (text, stack, type) => Console.WriteLine(type == LogType.Log ? text : type == LogType.Exception ? $"[{type}] {text}\n{stack}" : $"[{type}] {text}");
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene] {scene.name} loaded ({mode})");
            SceneManager.sceneUnloaded += scene => Console.WriteLine($"[scene] {scene.name} unloaded");
            Console.WriteLine($"[host] save folder {save}, game server {server.BaseUrl}");
            Game.Boot(save);
            Engine.Run(1f);
            var screen = "";
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(' ', 2);
                switch (parts[0])
                {
                    case "tap" when parts.Length == 2:
                        Console.WriteLine(Pointer.Tap(parts[1]) ? $"[tap] {parts[1]}" : $"[tap] nothing named {parts[1]}");
                        Engine.Step();
                        break;
                    case "wait" when parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                        Engine.Run(seconds);
                        break;
                    // The phone's network goes and comes back: the game server stand-in stops and starts.
                    case "offline":
                        server.Stop();
                        Console.WriteLine("[host] the network is off");
                        break;
                    case "online":
                        server.Start();
                        Console.WriteLine("[host] the network is on");
                        break;
                    case "quit":
                        return;
                    case "":
                        break;
                    default:
                        Console.WriteLine("[host] commands: tap NAME, wait SECONDS, quit");
                        break;
                }
                var shown = Screen();
                if (shown != screen) Console.WriteLine(screen = shown);
            }
        }

        /// <summary>The texts the player sees in the scene the game is on.</summary>
        static string Screen()
        {
            var name = Core.Singleton<App.Manager.SceneManager>.Instance?.ActiveName;
            var texts = SceneManager.GetSceneByName(name).GetRootGameObjects()
                .SelectMany(x => x.GetComponentsInChildren<Text>())
                .Where(x => !string.IsNullOrEmpty(x.text))
                .Select(x => $"{x.name}={x.text}");
            return $"[screen] {name}: {string.Join(", ", texts)}";
        }

        static string Setting(string[] args, string option, string variable)
        {
            var index = Array.IndexOf(args, option);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : Environment.GetEnvironmentVariable(variable);
        }
    }
}
