// Engine stand-in (UI part): the base of the components that find UI objects under a screen point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        static readonly List<BaseRaycaster> sActive = new List<BaseRaycaster>();

        /// <summary>The enabled raycasters, in the order they were enabled.</summary>
        internal static List<BaseRaycaster> Active()
        {
            sActive.RemoveAll(r => r == null || !r.IsActive());
            return new List<BaseRaycaster>(sActive);
        }

        /// <summary>Adds the objects under the event's position to the list (unsorted).</summary>
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!sActive.Contains(this)) sActive.Add(this);
        }

        protected override void OnDisable()
        {
            sActive.Remove(this);
            base.OnDisable();
        }
    }
}
