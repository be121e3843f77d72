/*
 * Runs the game headless from a console: the first argument that is neither a flag nor host:port
 * names the scene. An in-process GameServer.Server is started unless "--server host:port" points
 * at a running one, and either way the address goes into the ServerHost, ServerPort and
 * ServerTcpPort environment variables before anything loads. After the scenes are registered and
 * the named one is loaded, standard input is read one command per line. The game advances when a
 * command calls Host.Frame: click, key, fsm and event step fixed frames, and wait steps real
 * elapsed time.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Example
{
    // The host's part: starts the server stand-in (unless --server host:port names a running one), loads the named scene
    // and reads commands, one a line, from standard input.
    public static class Program
    {
        /// <summary>
        /// Length of one stepped frame, about 0.0333 s. It is used after click, key, fsm and event,
        /// and as Wait's sleep, where (int)(FrameTime * 1000) truncates 33.33 to 33 ms.
        /// </summary>
        private const float FrameTime = 1f / 30f;

        public static void Main(string[] args)
        {
            var scene = args.FirstOrDefault(a => !a.StartsWith("--") && !a.Contains(':'));
            if (scene == null)
            {
                Console.WriteLine("usage: dotnet run --project example -- <Scene> [--server host:port]");
                return;
            }
            var serverIndex = Array.IndexOf(args, "--server");
            // The own server is built when "--server" is absent or is the last argument. "using
            // var" disposes it when Main returns, whether through quit or the end of input.
            using var server = serverIndex >= 0 && serverIndex + 1 < args.Length ? null : new GameServer.Server();
            if (server != null)
            {
                server.Start();
                PointClientAt(server.Host, server.Port, server.TcpPort);
            }
            else
            {
                // The TCP port is taken as the given port plus one, so "localhost:8080" gives
                // ServerPort 8080 and ServerTcpPort 8081. A value without a colon or with a
                // non-numeric port throws here.
                var address = args[serverIndex + 1].Split(':');
                var port = int.Parse(address[1]);
                PointClientAt(address[0], port, port + 1);
            }

            // Registration must come before LoadScene, because the scene argument is matched
            // against these names. For example, the class Mobile_RocketScene registers as
            // "Mobile_Rocket".
            Scenes.Scenes.RegisterAll();
            // Prints every activation, including the first load and any later switch made by game
            // code.
            SceneManager.activeSceneChanged += (_, loaded) => Console.WriteLine($"[scene] {loaded.name}");
            SceneManager.LoadScene(scene);
            string line;
            // The loop ends when ReadLine returns null at end of input, and Main then returns.
            while ((line = Console.ReadLine()) != null)
            {
                // Splits at the first space only, so the argument keeps any inner spaces. For
                // example, "event OnWin a b" gives command "event" and argument "OnWin a b". Blank
                // lines give no parts and are skipped.
                var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                var arg = parts.Length > 1 ? parts[1] : null;
                switch (parts[0])
                {
                    case "wait":
                        // Invariant culture makes "0.5" parse the same under any locale. A missing
                        // argument fails TryParse and prints the usage line.
                        if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                        {
                            Console.WriteLine("usage: wait <seconds>");
                            break;
                        }
                        Wait(seconds);
                        break;
                    case "click":
                        var target = GameObject.Find(arg);
                        // Reports whether Host.Click accepted the object. The frame that follows
                        // lets click handlers run before the next command.
                        Console.WriteLine(target != null && Host.Click(target) ? $"[click] {arg}" : $"[click] {arg}: no active button");
                        Host.Frame(FrameTime);
                        break;
                    case "key":
                        // Names match Input System Key members ignoring case, so "space" becomes
                        // Key.Space. The key is held for one frame and released in the next, so
                        // the press is visible for a whole frame.
                        if (!Enum.TryParse<Key>(arg, true, out var key))
                        {
                            Console.WriteLine($"unknown key: {arg}");
                            break;
                        }
                        Host.PressKey(key);
                        Host.Frame(FrameTime);
                        Host.ReleaseKey(key);
                        Host.Frame(FrameTime);
                        break;
                    case "fsm":
                        // With no current FSM the call is skipped, but Invoke still steps a frame.
                        Invoke(arg, (name, value) => Settings.Fsm?.Invoke(name, value));
                        break;
                    case "event":
                        Invoke(arg, (name, value) => Settings.Model.EventManager.Invoke(name, value));
                        break;
                    case "scan":
                        QrCamera.Type(arg);
                        break;
                    case "dump":
                        // Prints the scene hierarchy, then every field of the current model and
                        // the global model.
                        Console.Write(Host.Hierarchy());
                        Dump("model", Settings.Model);
                        Dump("global", Settings.GlobalModel);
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

        private static void PointClientAt(string host, int port, int tcpPort)
        {
            Environment.SetEnvironmentVariable("ServerHost", host);
            Environment.SetEnvironmentVariable("ServerPort", port.ToString(CultureInfo.InvariantCulture));
            Environment.SetEnvironmentVariable("ServerTcpPort", tcpPort.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Splits the argument into a name and at most one string argument, passed as a single
        /// element. For example, "fsm Start 5 6" calls invoke("Start", ["5 6"]), and "fsm Start"
        /// passes an empty array. A null or blank argument prints usage without stepping a frame.
        /// </summary>
        private static void Invoke(string arg, Action<string, object[]> invoke)
        {
            var parts = (arg ?? "").Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                Console.WriteLine("usage: fsm|event <name> [arg]");
                return;
            }
            invoke(parts[0], parts.Length > 1 ? new object[] { parts[1] } : Array.Empty<object>());
            Host.Frame(FrameTime);
        }

        private static void Dump(string title, DynamicModel model)
        {
            // Ordinal key order makes the output stable between runs.
            foreach (var field in model.Fields.OrderBy(f => f.Key, StringComparer.Ordinal))
            {
                // Strings are excluded because they would otherwise be listed character by
                // character. Other lists print as "[a, b]", with a null element shown as empty,
                // and a null value prints nothing after "=".
                var value = field.Value is IList list && !(field.Value is string)
                    ? "[" + string.Join(", ", list.Cast<object>().Select(v => v?.ToString())) + "]"
                    : field.Value?.ToString();
                Console.WriteLine($"[{title}] {field.Key} = {value}");
            }
        }

        /// <summary>
        /// Each pass sleeps about 33 ms, then steps the game by the real time since the previous
        /// step, so game time matches wall time. For example, "wait 0.1" gives about three frames,
        /// and the last may end slightly past 0.1 s. Zero or negative seconds step no frame.
        /// </summary>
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
