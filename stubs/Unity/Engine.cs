// Stand-in for the Unity engine: Time, Screen, Application, Debug, animation, particles, sprites and canvas groups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;

        public static int height { get; internal set; } = 1920;

        public static Rect safeArea { get; internal set; } = new Rect(0, 0, 1080, 1920);

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static bool fullScreen { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static string absoluteURL { get; } = "";

        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;

        public static bool isMobilePlatform => platform == RuntimePlatform.Android;

        public static void OpenURL(string url) => Console.WriteLine($"OpenURL {url}");
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        WebGLPlayer
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine($"Warning: {message}");

        public static void LogError(object message) => Console.Error.WriteLine($"Error: {message}");

        public static void LogException(Exception exception) => Console.Error.WriteLine($"Exception: {exception}");
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// This stub interpolates linearly between neighbouring keys, while Unity evaluates a curve
        /// with the keys' tangents, so values between keys differ.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
                return 0;
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash;
    }

    public class Animator : Behaviour
    {
        private int _state;

        public static int StringToHash(string name)
        {
            var hash = 2166136261;
            foreach (var c in name ?? "")
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) => _state = stateNameHash;

        /// <summary>
        /// Parameters and Update are ignored in this stub, so the state changes only through Play,
        /// whereas Unity moves between states by its parameters and the passing of time.
        /// </summary>
        public void SetBool(string name, bool value)
        {
        }

        public void SetTrigger(string name)
        {
        }

        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { shortNameHash = _state };
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// Play, Stop and Clear do nothing in this stub, while Unity's particle system starts,
        /// stops and clears its emission.
        /// </summary>
        public void Play()
        {
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
        }

        public void Clear()
        {
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration => _system._duration;
        }
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1;
    }
}
