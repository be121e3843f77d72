// Stand-in for the Unity engine: UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void RemoveListener(UnityAction call) => _listeners.Remove(call);

        public void Invoke()
        {
            foreach (var listener in _listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    /// <summary>
    /// This stub has no pointer handling, so onClick fires only when invoked directly; Unity's
    /// Button invokes it on a click while interactable.
    /// </summary>
    public class Button : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;

        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class LayoutElement : MonoBehaviour
    {
        [field: SerializeField] public float minHeight { get; set; } = -1;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100, 100);

        [field: SerializeField] public Vector2 spacing { get; set; }
    }
}
