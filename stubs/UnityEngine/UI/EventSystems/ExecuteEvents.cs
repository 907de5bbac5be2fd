// Engine stand-in (UI part): sends an input event to the components of an object that handle it.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>The event data as the type a handler expects; throws when it is of another type.</summary>
        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T typed = data as T;
            if (typed == null && data != null)
                throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            return typed;
        }

        static readonly EventFunction<IPointerEnterHandler> sPointerEnter = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerExitHandler> sPointerExit = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerDownHandler> sPointerDown = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerUpHandler> sPointerUp = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IPointerClickHandler> sPointerClick = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IInitializePotentialDragHandler> sInitializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IBeginDragHandler> sBeginDrag = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IDragHandler> sDrag = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IEndDragHandler> sEndDrag = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IDropHandler> sDrop = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<IScrollHandler> sScroll = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        static readonly EventFunction<ISelectHandler> sSelect = (h, d) => h.OnSelect(d);
        static readonly EventFunction<IDeselectHandler> sDeselect = (h, d) => h.OnDeselect(d);
        static readonly EventFunction<ISubmitHandler> sSubmit = (h, d) => h.OnSubmit(d);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return sPointerEnter; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return sPointerExit; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return sPointerDown; } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return sPointerUp; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return sPointerClick; } }
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return sInitializePotentialDrag; } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return sBeginDrag; } }
        public static EventFunction<IDragHandler> dragHandler { get { return sDrag; } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return sEndDrag; } }
        public static EventFunction<IDropHandler> dropHandler { get { return sDrop; } }
        public static EventFunction<IScrollHandler> scrollHandler { get { return sScroll; } }
        public static EventFunction<ISelectHandler> selectHandler { get { return sSelect; } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return sDeselect; } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return sSubmit; } }

        /// <summary>A component receives events when it is not a behaviour, or is an enabled behaviour on an active object.</summary>
        static bool Receives(Component c)
        {
            if (c == null) return false;
            Behaviour b = c as Behaviour;
            return b == null || b.isActiveAndEnabled;
        }

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (Component c in target.GetComponents<Component>())
                if (c is T && Receives(c)) list.Add((T)(object)c);
            return list;
        }

        /// <summary>
        /// Calls the functor on every receiving component of the target that implements T, in
        /// component order. An exception in one handler is logged and the others still run.
        /// Returns whether any handler was found.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Walks up from root to the first object with a handler of T, runs the event there and returns that object (null when none).</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            if (root == null) return null;
            for (Transform t = root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        /// <summary>Whether the object has a receiving component that implements T.</summary>
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        /// <summary>The first object from root upwards that can handle T, without sending anything.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null) return null;
            for (Transform t = root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }
}
