// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour and their messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object here starts with a RectTransform, unlike Unity, where a new GameObject
            // gets a plain Transform unless a RectTransform is added.
            transform = (Transform)Attach(typeof(RectTransform));
            Host.Register(this);
            foreach (var type in components)
                AddComponent(type);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal IEnumerable<Component> Components => _components;

        /// <summary>
        /// This stub matches the name only; Unity's Find also accepts a '/'-separated path through
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            var parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            _activeSelf = value;
            if (parentActive)
                ApplyActive(value);
        }

        internal void ApplyActive(bool active)
        {
            if (Host.Loading)
                return;
            foreach (var behaviour in _components.OfType<Behaviour>().ToList())
            {
                if (active)
                    behaviour.Activate();
                else
                    behaviour.Deactivate();
            }
            foreach (Transform child in transform)
            {
                if (child.gameObject._activeSelf)
                    child.gameObject.ApplyActive(active);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform;
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!GetComponent(required.m_Type0))
                    AddComponent(required.m_Type0);
            }
            var component = Attach(type);
            if (component is Behaviour behaviour && activeInHierarchy && !Host.Loading)
                behaviour.Activate();
            return component;
        }

        internal Component Attach(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
                Host.Register(behaviour);
            return component;
        }

        internal void Remove(Component component) => _components.Remove(component);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            result.AddRange(_components.OfType<T>());
            foreach (Transform child in transform)
                child.gameObject.GetComponentsInChildren(includeInactive, result);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => _gameObject.GetComponentsInChildren(includeInactive, result);
    }

    public class Behaviour : Component
    {
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;

        public bool isActiveAndEnabled => _onEnableCalled && _gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (!_awoken)
            {
                _awoken = true;
                SendMessage("Awake");
            }
            if (!_onEnableCalled && !_destroyed)
            {
                _onEnableCalled = true;
                SendMessage("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!_onEnableCalled)
                return;
            _onEnableCalled = false;
            SendMessage("OnDisable");
        }

        internal virtual void SendMessage(string message)
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal override void SendMessage(string message)
        {
            var method = FindMethod(GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found))
                return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            return _methods[(type, name)] = found;
        }

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);
    }
}
