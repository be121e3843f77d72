/*
 * Turns presses and releases of one keyboard key into per-player device button events. The
 * constructor registers UpdateThis with the base binder's update hooks, and each update raises an
 * event named from Index that carries the configured device code and a pressed flag.
 */
using System;
using SolreTec.Common.Device;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;
using UnityEngine.InputSystem;

namespace SolreTec.Piggy.Tools.Indexing
{
    public class IndexedKeyboardDeviceKeyBinder : AIndexedBinder
    {
        [SerializeField] private Key _keyboardInput;
        [SerializeField] private ECustomInputCode _deviceInput;

        public IndexedKeyboardDeviceKeyBinder()
        {
            AddUpdate(UpdateThis);
        }

        private void UpdateThis()
        {
            // An index of zero or below raises no events.
            if (Index <= 0)
                return;

            var keyboard = Keyboard.current;

            if (keyboard == null)
                return;
            
            // For index 2 the event is OnP2DeviceBtn. The flag is true here on press and false
            // below on release.
            if (keyboard[_keyboardInput].wasPressedThisFrame)
                this.Model.EventManager.Invoke($"OnP{Index}DeviceBtn", _deviceInput, true);

            if (keyboard[_keyboardInput].wasReleasedThisFrame)
                this.Model.EventManager.Invoke($"OnP{Index}DeviceBtn", _deviceInput, false);
        }
    }
}
