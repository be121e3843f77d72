// Stand-in for the Unity engine: the player loop, scene loading and input, driven by the host and the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<(MonoBehaviour Target, string Method, float Time)> _invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<Object> _destroys = new List<Object>();
        private static readonly ConcurrentQueue<Action> _mainThread = new ConcurrentQueue<Action>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static bool _inFrame;
        private static string _pendingScene;

        internal static bool Loading { get; private set; }

        internal static IEnumerable<GameObject> Objects => _objects.Where(o => o);

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        public static void Frame(float deltaTime)
        {
            _inFrame = true;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            _behaviours.RemoveAll(b => b._destroyed);
            var behaviours = _behaviours.ToArray();
            foreach (var b in behaviours.Where(b => !b._started && b.isActiveAndEnabled))
            {
                b._started = true;
                b.SendMessage("Start");
            }
            foreach (var b in behaviours.Where(b => b._started && b.isActiveAndEnabled))
                b.SendMessage("Update");
            foreach (var b in behaviours.Where(b => b._started && b.isActiveAndEnabled))
                b.SendMessage("LateUpdate");
            foreach (var invoke in _invokes.Where(i => i.Time <= Time.time).ToList())
            {
                _invokes.Remove(invoke);
                if (invoke.Target)
                    invoke.Target.SendMessage(invoke.Method);
            }
            while (_mainThread.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (var obj in _destroys.ToList())
                DestroyNow(obj);
            _destroys.Clear();
            Keyboard.current.EndFrame();
            _inFrame = false;
            if (_pendingScene != null)
                LoadScene(_pendingScene);
        }

        public static void Post(Action action) => _mainThread.Enqueue(action);

        public static void PressKey(Key key)
        {
            var control = Keyboard.current[key];
            control.isPressed = control.wasPressedThisFrame = true;
        }

        public static void ReleaseKey(Key key)
        {
            var control = Keyboard.current[key];
            control.isPressed = false;
            control.wasReleasedThisFrame = true;
        }

        /// <summary>
        /// This stub invokes the Button's onClick and each IPointerClickHandler on the target
        /// itself, with no raycast, so an object on top of the target does not block the click and
        /// handlers on parent objects are not reached, unlike Unity's event system.
        /// </summary>
        public static bool Click(GameObject target)
        {
            if (!target || !target.activeInHierarchy)
                return false;
            var button = target.GetComponent<Button>();
            var handlers = target.GetComponents<IPointerClickHandler>();
            var clickable = button && button.interactable;
            if (clickable && button.isActiveAndEnabled)
                button.onClick.Invoke();
            foreach (var handler in handlers)
                handler.OnPointerClick(new PointerEventData());
            return clickable || handlers.Length > 0;
        }

        public static void SetScreen(int width, int height, Rect safeArea)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.safeArea = safeArea;
        }

        public static void SetPlatform(RuntimePlatform platform)
        {
            Application.platform = platform;
        }

        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static string Hierarchy()
        {
            var text = new StringBuilder();
            foreach (var root in Objects.Where(o => o.transform.parent == null))
                Print(root, 0, text);
            return text.ToString();
        }

        public static void Quit()
        {
            foreach (var b in _behaviours.Where(b => b && b._awoken).ToList())
                b.SendMessage("OnApplicationQuit");
        }

        public static void Reset()
        {
            foreach (var root in Objects.Where(o => o.transform.parent == null).ToList())
                DestroyNow(root);
            _objects.Clear();
            _behaviours.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _mainThread.Clear();
            _pendingScene = null;
            Time.time = 0;
        }

        internal static void Register(GameObject obj) => _objects.Add(obj);

        internal static void Register(MonoBehaviour behaviour) => _behaviours.Add(behaviour);

        internal static void Invoke(MonoBehaviour target, string method, float time) => _invokes.Add((target, method, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            _invokes.RemoveAll(i => i.Target == target && i.Method == method);

        internal static void DestroyLater(Object obj)
        {
            if (obj && obj is not Transform && !_destroys.Contains(obj))
                _destroys.Add(obj);
        }

        internal static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered");
                return;
            }
            _pendingScene = name;
            if (_inFrame)
                return;
            _pendingScene = null;
            foreach (var root in Objects.Where(o => o.transform.parent == null && !o._dontDestroyOnLoad).ToList())
                DestroyNow(root);
            Loading = true;
            try
            {
                build();
            }
            finally
            {
                Loading = false;
            }
            foreach (var root in Objects.Where(o => o.transform.parent == null && o.activeSelf).ToList())
                root.ApplyActive(true);
            SceneManager.SetActive(new Scene { name = name });
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var b in all.OfType<Behaviour>())
                    b.Deactivate();
                foreach (var b in all.OfType<MonoBehaviour>().Where(b => b._awoken))
                    b.SendMessage("OnDestroy");
                go.transform.Attach(null);
                foreach (var c in all)
                {
                    c._destroyed = true;
                    c.gameObject._destroyed = true;
                }
                _objects.RemoveAll(o => o._destroyed);
                return;
            }
            var component = (Component)obj;
            if (component is Behaviour behaviour)
                behaviour.Deactivate();
            if (component is MonoBehaviour mono && mono._awoken)
                mono.SendMessage("OnDestroy");
            component.gameObject.Remove(component);
            component._destroyed = true;
        }

        private static void Print(GameObject obj, int depth, StringBuilder text)
        {
            if (!obj.activeSelf)
                return;
            text.Append(' ', depth * 2).Append(obj.name);
            foreach (var tmp in obj.GetComponents<TMP_Text>())
                text.Append($" \"{tmp.text}\"");
            foreach (var image in obj.GetComponents<Image>().Where(i => i.sprite))
                text.Append($" [{image.sprite.name}]");
            foreach (var button in obj.GetComponents<Button>())
                text.Append(button.interactable ? " (button)" : " (button, not interactable)");
            text.AppendLine();
            foreach (Transform child in obj.transform)
                Print(child.gameObject, depth + 1, text);
        }
    }
}
