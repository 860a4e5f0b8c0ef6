using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace LansaNo.Host
{
    /// <summary>
    /// Starts the game and reads the player's finger from standard input: "tap NAME", "wait
    /// SECONDS", "quit". The save folder is --save DIR, or LANSANO_SAVE, or ./save.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var index = Array.IndexOf(args, "--save");
            var save = index >= 0 && index + 1 < args.Length ? args[index + 1]
                : Environment.GetEnvironmentVariable("LANSANO_SAVE") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
            Application.logMessageReceived += (text, stack, type) => Console.WriteLine(type == LogType.Log ? text : type == LogType.Exception ? $"[{type}] {text}\n{stack}" : $"[{type}] {text}");
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene] {scene.name} loaded ({mode})");
            SceneManager.sceneUnloaded += scene => Console.WriteLine($"[scene] {scene.name} unloaded");
            Console.WriteLine($"[host] save folder {save}");
            Game.Boot(save);
            Engine.Run(1f);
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
                    case "quit":
                        return;
                    case "":
                        break;
                    default:
                        Console.WriteLine("[host] commands: tap NAME, wait SECONDS, quit");
                        break;
                }
            }
        }
    }
}
