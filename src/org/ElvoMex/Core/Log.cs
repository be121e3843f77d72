/*
 * Thin wrappers around the Unity console. Debug and Info both use Debug.Log, while Warn and Error
 * use their own levels.
 */
namespace org.ElvoMex.Core
{
    public static class Log
    {
        public static void Debug(string message) => UnityEngine.Debug.Log(message);

        public static void Info(string message) => UnityEngine.Debug.Log(message);

        public static void Warn(string message) => UnityEngine.Debug.LogWarning(message);

        public static void Error(object message) => UnityEngine.Debug.LogError(message);
    }
}
