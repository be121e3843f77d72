/*
 * Name-keyed event bus holding delegates of varying arity. Invoke reflects on each handler's
 * parameters and converts the passed arguments to their types. Missing arguments are filled with
 * null or the type's default, so a one-argument event can reach a zero- or two-parameter handler.
 * Convert is also used by DynamicModel reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace org.ElvoMex.Core.Model
{
    public class EventManager
    {
        private readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

        public void Bind(string name, Action handler) => Add(name, handler);
        public void Bind<T>(string name, Action<T> handler) => Add(name, handler);
        public void Bind<T1, T2>(string name, Action<T1, T2> handler) => Add(name, handler);
        public void Bind<T1, T2, T3, T4>(string name, Action<T1, T2, T3, T4> handler) => Add(name, handler);
        public void Bind<T1, T2, T3, T4, T5>(string name, Action<T1, T2, T3, T4, T5> handler) => Add(name, handler);

        public void UnBind(string name, Action handler) => Remove(name, handler);
        public void UnBind<T>(string name, Action<T> handler) => Remove(name, handler);
        public void UnBind<T1, T2>(string name, Action<T1, T2> handler) => Remove(name, handler);

        public void Invoke(string name, params object[] args)
        {
            if (!_handlers.TryGetValue(name, out var handlers))
            {
                return;
            }
            // Iterating a copy lets handlers bind or unbind during the call. Arguments beyond a
            // handler's parameters are ignored.
            foreach (var handler in handlers.ToArray())
            {
                var parameters = handler.Method.GetParameters();
                var values = new object[parameters.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = Convert(i < args.Length ? args[i] : null, parameters[i].ParameterType);
                }
                handler.DynamicInvoke(values);
            }
        }

        internal static object Convert(object value, Type type)
        {
            if (value == null)
            {
                // Null becomes the default for value types, for example 0 for int and false for
                // bool.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            // Nullable targets convert to their underlying type. Enums are built from their
            // numeric value, and other values go through Convert.ChangeType, which throws for
            // types it cannot convert.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsEnum ? Enum.ToObject(target, value) : System.Convert.ChangeType(value, target);
        }

        private void Add(string name, Delegate handler)
        {
            if (!_handlers.TryGetValue(name, out var handlers))
            {
                _handlers[name] = handlers = new List<Delegate>();
            }
            // The same handler can be added twice and is then called twice.
            handlers.Add(handler);
        }

        private void Remove(string name, Delegate handler)
        {
            if (_handlers.TryGetValue(name, out var handlers))
            {
                // Removes one registration, matched by delegate equality.
                handlers.Remove(handler);
            }
        }
    }
}
