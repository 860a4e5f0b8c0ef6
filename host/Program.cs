using System;
using System.Collections.Generic;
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
    /// input: "tap NAME [N]", "press NAME [N]" and "release NAME [N]" (a finger held on a button),
    /// "page MESSAGE" (the shown web page sends it), "wait SECONDS", "offline" / "online" (the
    /// server goes away and comes back), "quit". The save folder is --save DIR, or LANSANO_SAVE,
    /// or ./save; the server's port is --port N, or LANSANO_PORT, or a free one. The device's
    /// language is the machine's UI language, Japanese where it names none.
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
            Application.systemLanguage = Language(CultureInfo.CurrentUICulture);
            Console.WriteLine($"[host] save folder {save}, game server {server.BaseUrl}, language {Application.systemLanguage}");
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
                        var (name, n) = Nth(parts[1]);
                        Console.WriteLine(Pointer.Tap(name, n) ? $"[tap] {parts[1]}" : $"[tap] nothing named {parts[1]}");
                        Engine.Step();
                        break;
                    case "press" when parts.Length == 2:
                    case "release" when parts.Length == 2:
                        var (held, index) = Nth(parts[1]);
                        var target = Pointer.Find(held, index);
                        var done = parts[0] == "press" ? Pointer.Press(target) : Pointer.Release(target);
                        Console.WriteLine(done ? $"[{parts[0]}] {parts[1]}" : $"[{parts[0]}] nothing named {parts[1]}");
                        Engine.Step();
                        break;
                    case "page" when parts.Length == 2:
                        var page = UnityEngine.Object.FindObjectsOfType<WebViewObject>().FirstOrDefault(x => x.Visible);
                        page?.Receive(parts[1]);
                        Console.WriteLine(page != null ? $"[page] {parts[1]}" : "[page] no page is shown");
                        Engine.Step();
                        break;
                    case "wait" when parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                        Engine.Run(seconds);
                        break;
                    case "offline":
                        server.Stop();
                        break;
                    case "online":
                        server.Start();
                        break;
                    case "quit":
                        return;
                    case "":
                        break;
                    default:
                        Console.WriteLine("[host] commands: tap NAME [N], press NAME [N], release NAME [N], page MESSAGE, wait SECONDS, offline, online, quit");
                        break;
                }
                var shown = Screen();
                if (shown != screen) Console.WriteLine(screen = shown);
            }
        }

        /// <summary>"NAME N" is the N-th object of that name; "NAME" the first.</summary>
        static (string, int) Nth(string target)
        {
            var last = target.LastIndexOf(' ');
            return last > 0 && int.TryParse(target.Substring(last + 1), out var n) ? (target.Substring(0, last), n) : (target, 1);
        }

        /// <summary>
        /// The texts the player sees in the scene the game is on, then those of each popup that is
        /// shown.
        /// </summary>
        static string Screen()
        {
            var name = Core.Singleton<App.Manager.SceneManager>.Instance?.ActiveName;
            var popups = UnityEngine.Object.FindObjectsOfType<Core.UI.UIBase>().Where(x => x.IsShow).ToList();
            var scene = SceneManager.GetSceneByName(name).GetRootGameObjects()
                .SelectMany(x => x.GetComponentsInChildren<Text>())
                .Where(x => !popups.Contains(x.GetComponentInParent<Core.UI.UIBase>()));
            var shown = popups.Select(x => $" | {x.GetType().Name}: {Texts(x.GetComponentsInChildren<Text>())}");
            return $"[screen] {name}: {Texts(scene)}{string.Concat(shown)}";
        }

        static string Texts(IEnumerable<Text> texts)
            => string.Join(", ", texts.Where(x => !string.IsNullOrEmpty(x.text)).Select(x => $"{x.name}={x.text}"));

        /// <summary>The language of the culture or of the nearest parent that names one; Japanese for none.</summary>
        static SystemLanguage Language(CultureInfo culture)
        {
            if (culture.Name == "") return SystemLanguage.Japanese;
            for (; culture.Name != ""; culture = culture.Parent)
            {
                if (Enum.TryParse<SystemLanguage>(culture.EnglishName, out var language)) return language;
            }
            return SystemLanguage.Unknown;
        }

        static string Setting(string[] args, string option, string variable)
        {
            var index = Array.IndexOf(args, option);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : Environment.GetEnvironmentVariable(variable);
        }
    }
}
