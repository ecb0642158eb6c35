// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: events, pointer
// handlers and the widgets src/ uses, headless (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Listeners added at run time; none are serialized.</summary>
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [NonSerialized] protected List<TAction> m_Listeners = new List<TAction>();
        public void AddListener(TAction call) { m_Listeners.Add(call); }
        public void RemoveListener(TAction call) { m_Listeners.Remove(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        protected TAction[] Listeners() { return m_Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Listeners()) { l(); } }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Listeners()) { l(arg0); } }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in Listeners()) { l(arg0, arg1, arg2); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, PointerEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick(e);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter(e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit(e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag(e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag(e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag(e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop(e);

        /// <summary>Delivers to the first enabled handler on the object or up its parents.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject target, PointerEventData eventData, EventFunction<T> function)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                // Only enabled is checked here; Unity's ExecuteEvents sends to a Behaviour only
                // when isActiveAndEnabled, so a handler on an inactive object is skipped there.
                var handler = t.gameObject.m_Components.OfType<T>().FirstOrDefault(h => !(h is Behaviour b) || b.enabled);
                if (handler != null)
                {
                    Engine.Guard(() => function(handler, eventData));
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>A screen point is a world x,y here.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true; Unity casts through cam and
            // returns false when the point misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity also needs a left-button press and the button itself enabled; neither is
            // checked here.
            if (interactable && gameObject.activeInHierarchy) { onClick.Invoke(); }
        }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        /// <summary>
        /// The group here is a ToggleGroup on the parent; Unity uses the toggle's own group field,
        /// which can name any ToggleGroup.
        /// </summary>
        ToggleGroup group { get { return transform.parent == null ? null : transform.parent.GetComponent<ToggleGroup>(); } }

        /// <summary>Turning one toggle of a group on first turns the others off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            // Turning a toggle off here always succeeds; Unity keeps the last toggle of a group on
            // when allowSwitchOff is false, even when isOn is set from code.
            set
            {
                if (m_IsOn == value) { return; }
                if (value && group != null)
                {
                    foreach (Transform sibling in transform.parent)
                    {
                        var other = sibling.GetComponent<Toggle>();
                        if (other != null && other != this) { other.isOn = false; }
                    }
                }
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!interactable || !gameObject.activeInHierarchy) { return; }
            var g = group;
            if (m_IsOn && g != null && !g.allowSwitchOff) { return; }
            isOn = !m_IsOn;
        }
    }

    public class ScrollRect : Behaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public float horizontalNormalizedPosition;
    }

    public class GridLayoutGroup : Behaviour { }
}
