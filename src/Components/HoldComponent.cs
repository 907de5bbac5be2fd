/*
 * Turns pointer down and up into per-frame callbacks. OnPointerDown stores the event data and sets
 * the hold flag. While the flag is set, Update fires the hold event every frame. After the pointer
 * is released, Update fires the release event once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Components
{
    public class HoldComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private object mObject;
        public event Action<HoldComponent, PointerEventData> OnHoldLisenter = delegate { };
        public event Action<HoldComponent, PointerEventData> OnReleaseLisenter = delegate { };
        private bool hold;
        /// <summary>
        /// Guards the release event so it fires only once until the next hold.
        /// </summary>
        private bool release;
        private PointerEventData evt;

        public object Object
        {
            get { return mObject; }
            set { mObject = value; }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            hold = true;
            evt = eventData;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            hold = false;
            // The stored data is cleared here, so release listeners receive null event data.
            evt = null;
        }

        public void Update()
        {
            if (hold == true) {
                release = false;
                OnHoldLisenter(this, evt);
            } else if(release == false){
                release = true;
                OnReleaseLisenter(this, evt);
            }
        }
    }
}
