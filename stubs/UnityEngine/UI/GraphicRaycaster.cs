// Engine stand-in (UI part): finds the graphics of a canvas under a screen point, from their rectangles.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects = BlockingObjects.None;

        public GraphicRaycaster() { }

        Canvas OwnCanvas { get { return gameObject == null ? null : gameObject.GetComponent<Canvas>(); } }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = OwnCanvas;
                return c == null ? null : CameraOf(c);
            }
        }

        public override int sortOrderPriority
        {
            get
            {
                Canvas c = OwnCanvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        static Camera CameraOf(Canvas canvas)
        {
            return canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = OwnCanvas;
            if (c == null) return;
            RaycastCanvas(c, this, eventData, resultAppendList);
        }

        /// <summary>
        /// Adds a hit for every active, enabled raycast-target graphic whose rectangle holds the
        /// event's position and that no canvas group blocks. With a module, only the graphics whose
        /// nearest canvas is this canvas count (nested canvases need their own raycaster); without
        /// one, every graphic under the canvas counts. Depth is the drawing order (later is on top).
        /// </summary>
        internal static void RaycastCanvas(Canvas canvas, BaseRaycaster module, PointerEventData eventData, List<RaycastResult> results)
        {
            if (canvas == null || eventData == null) return;
            Camera cam = CameraOf(canvas);
            Vector2 point = eventData.position;
            Graphic[] graphics = canvas.GetComponentsInChildren<Graphic>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (g == null || !g.IsActive() || !g.raycastTarget) continue;
                Canvas own = g.canvas;
                if (module != null && own != canvas) continue;
                RectTransform rt = g.transform as RectTransform;
                if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, point, cam)) continue;
                if (!g.Raycast(point, cam)) continue;
                RaycastResult hit = new RaycastResult();
                hit.gameObject = g.gameObject;
                hit.module = module;
                hit.distance = 0f;
                hit.index = results.Count;
                hit.depth = i;
                hit.sortingLayer = 0;
                hit.sortingOrder = own != null ? own.sortingOrder : canvas.sortingOrder;
                hit.screenPosition = point;
                hit.worldPosition = g.transform.position;
                hit.worldNormal = -g.transform.forward;
                results.Add(hit);
            }
        }
    }
}
