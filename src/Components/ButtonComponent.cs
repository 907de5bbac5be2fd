/*
 * Gives press feedback to a UI element. On pointer down it shifts anchoredPosition and enlarges
 * localScale. On pointer up or exit it restores the position and scale captured in Start.
 * Subscribers are notified of down and up before the visual change.
 */
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using BaseGame;
using System;


namespace Components
{
    public class ButtonComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        /// <summary>
        /// Both events start with an empty handler, so they can be invoked without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<PointerEventData> OnDownLisenter = new Action<PointerEventData>((a)=>{});
        public event Action<PointerEventData> OnUpLisenter = new Action<PointerEventData>((a)=>{});
        /// <summary>
        /// These are added offsets, not factors: a scale of 1 with ScaleX 0.3 becomes 1.3 while
        /// pressed.
        /// </summary>
        public float MoveX = 0.3f;
        public float MoveY = 0.3f;
        public float ScaleX = 0.3f;
        public float ScaleY = 0.3f;
        private Vector2 mOrigin;
        private Vector2 mScale;
        private RectTransform mRect;
        private bool mClick = false;

        public void Start ()
        {
            mRect = transform.GetComponent<RectTransform>();
            mOrigin = mRect.anchoredPosition;
            mScale = mRect.localScale;
        }

        /// <summary>
        /// Restores the values captured in Start, so any position or scale change made elsewhere
        /// after Start is overwritten on release.
        /// </summary>
        public void Reset()
        {
            mRect.anchoredPosition = mOrigin;
            mRect.localScale = new Vector3(mScale.x, mScale.y, mRect.localScale.z);
            mClick = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnDownLisenter(eventData);
            // mClick stops repeated down events from stacking the offsets before a release.
            if(mClick) return;

            Vector2 origin = mRect.anchoredPosition;
            origin.x = origin.x + MoveX;
            origin.y = origin.y + MoveY;
            mRect.anchoredPosition = origin;

            Vector3 scale = mRect.localScale;
            scale.x = scale.x + ScaleX;
            scale.y = scale.y + ScaleY;
            mRect.localScale = scale;
            mClick = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnUpLisenter(eventData);
            if(!mClick) return;
            Reset();
        }
            
        /// <summary>
        /// Exit restores the button without raising OnUpLisenter.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if(!mClick) return;
            Reset();
        }
    }
}
