/*
 * Forwards the end of a drag on this object to listeners, passing itself and the pointer data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Components
{
    public class ScrollRectComponent : MonoBehaviour, IEndDragHandler
    {
        public event Action<ScrollRectComponent, PointerEventData> OnEndDragLisenter = delegate { };

        public void OnEndDrag(PointerEventData evt) {
            OnEndDragLisenter(this, evt);
        }
    }
}
