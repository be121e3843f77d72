using System;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Example
{
    // The host's part: loads the named scene and reads commands, one a line, from standard input.
    public static class Program
    {
        private const float FrameTime = 1f / 30f;

        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- <Scene>");
                return;
            }
            Scenes.Scenes.RegisterAll();
            SceneManager.activeSceneChanged += (_, scene) => Console.WriteLine($"[scene] {scene.name}");
            SceneManager.LoadScene(args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                var arg = parts.Length > 1 ? parts[1] : null;
                switch (parts[0])
                {
                    case "wait":
                        Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                        break;
                    case "click":
                        var target = GameObject.Find(arg);
                        Console.WriteLine(target != null && Host.Click(target) ? $"[click] {arg}" : $"[click] {arg}: no active button");
                        break;
                    case "key":
                        var key = Enum.Parse<Key>(arg, true);
                        Host.PressKey(key);
                        Host.Frame(FrameTime);
                        Host.ReleaseKey(key);
                        Host.Frame(FrameTime);
                        break;
                    case "dump":
                        Console.Write(Host.Hierarchy());
                        break;
                    case "quit":
                        Host.Quit();
                        return;
                    default:
                        Console.WriteLine($"unknown command: {parts[0]}");
                        break;
                }
            }
        }

        private static void Wait(float seconds)
        {
            var watch = Stopwatch.StartNew();
            var last = 0.0;
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                System.Threading.Thread.Sleep((int)(FrameTime * 1000));
                var now = watch.Elapsed.TotalSeconds;
                Host.Frame((float)(now - last));
                last = now;
            }
        }
    }
}
