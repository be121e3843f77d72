// Stand-in for the Unity engine's Input System: the keyboard, whose keys the host presses.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None,
        Space, Enter, Tab, Escape, Backspace,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9, NumpadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public class KeyControl
    {
        public bool isPressed { get; internal set; }

        public bool wasPressedThisFrame { get; internal set; }

        public bool wasReleasedThisFrame { get; internal set; }
    }

    public class Keyboard
    {
        private readonly Dictionary<Key, KeyControl> _keys = new Dictionary<Key, KeyControl>();

        /// <summary>
        /// Never null in this stub, unlike the Input System, where Keyboard.current is null when no
        /// keyboard is connected.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl this[Key key] => _keys.TryGetValue(key, out var control) ? control : _keys[key] = new KeyControl();

        internal void EndFrame()
        {
            foreach (var control in _keys.Values)
                control.wasPressedThisFrame = control.wasReleasedThisFrame = false;
        }
    }
}
