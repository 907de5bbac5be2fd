/*
 * Marks a UI object as a drop target: it holds an arbitrary Object payload and forwards the event
 * system's drop callback to its listeners, passing itself and the pointer data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Components {
    public class DropComponent : MonoBehaviour, IDropHandler
    {
        public event Action<DropComponent, PointerEventData> OnDropLisenter = delegate { };
        private object mObject;

        public object Object
        {
            get { return mObject; }
            set { mObject = value; }
        }

        public void OnDrop(PointerEventData evt)
        {
            OnDropLisenter(this, evt);
        }
    }
}
