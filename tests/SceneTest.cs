using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A test of the example's scenes against an in-process server on free loopback ports, and its frame loop.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly GameServer.Server _server = new GameServer.Server();
        private readonly float _dt;
        private readonly double _timeout;
        private readonly int _sleep;
        private readonly bool _gameTime;

        /// <param name="dt">frame time of Until</param>
        /// <param name="timeout">Until's default limit in seconds</param>
        /// <param name="sleep">milliseconds slept after each frame for the server's threads to answer</param>
        /// <param name="gameTime">whether the limit counts frame time rather than real time</param>
        protected SceneTest(float dt = 0.02f, double timeout = 10, int sleep = 10, bool gameTime = false)
        {
            (_dt, _timeout, _sleep, _gameTime) = (dt, timeout, sleep, gameTime);
            // Reset comes before Start and RegisterAll, so the scenes register into a cleared
            // host.
            Host.Reset();
            _server.Start();
            // The scenes find the server through these process-wide variables, so every test in
            // the process sees the last values set.
            Environment.SetEnvironmentVariable("ServerHost", _server.Host);
            Environment.SetEnvironmentVariable("ServerPort", _server.Port.ToString());
            Environment.SetEnvironmentVariable("ServerTcpPort", _server.TcpPort.ToString());
            Example.Scenes.Scenes.RegisterAll();
        }

        public virtual void Dispose()
        {
            Host.Reset();
            _server.Dispose();
        }

        /// <summary>Runs frames until done holds or the limit passes; false on timeout.</summary>
        protected bool Until(Func<bool> done, double? seconds = null) =>
            Frames(Host.Frame, done, seconds ?? _timeout, _dt, _sleep, _gameTime);

        /// <summary>Until, failing the test on timeout.</summary>
        protected void WaitFor(Func<bool> done, double? seconds = null) => Assert.True(Until(done, seconds));

        /// <summary>Calls frame(dt) until done holds or seconds pass (of real time, or of summed dt), sleeping after each frame; returns done().</summary>
        public static bool Frames(Action<float> frame, Func<bool> done, double seconds, float dt = 0.02f, int sleep = 10, bool gameTime = false)
        {
            var watch = Stopwatch.StartNew();
            // done is checked before each frame, so a condition already true runs no frame. In
            // game time, dt 0.02 and a 10 s limit allow about 500 frames however long they take.
            for (var time = 0f; !done() && (gameTime ? time : watch.Elapsed.TotalSeconds) < seconds; time += dt)
            {
                frame(dt);
                Thread.Sleep(sleep);
            }
            // This is checked again after the loop, so a condition met on the last allowed frame
            // still counts as success.
            return done();
        }
    }
}
