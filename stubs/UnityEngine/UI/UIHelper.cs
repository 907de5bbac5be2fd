// Engine stand-in (UI part): small helpers shared by the UI components.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    static class UIHelper
    {
        /// <summary>The component's RectTransform; a plain Transform is turned into one, as the engine does for UI components.</summary>
        public static RectTransform Rect(Component c)
        {
            if (c == null || c.gameObject == null) return null;
            RectTransform rt = c.transform as RectTransform;
            if (rt == null) rt = (RectTransform)c.gameObject.AddComponent(typeof(RectTransform));
            return rt;
        }

        /// <summary>
        /// Walks the canvas groups from the object up: false as soon as one says no, and no
        /// further up than a group that ignores its parents.
        /// </summary>
        public static bool GroupsAllow(GameObject go, bool forRaycast)
        {
            if (go == null) return true;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (forRaycast ? !group.blocksRaycasts : !group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }
}
