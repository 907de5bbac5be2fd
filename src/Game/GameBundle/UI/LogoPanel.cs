/*
 * Slides the logo 140 world units left for the email form and back right for the first login
 * layout as LoginPanel switches screens; each target comes from the current position, so a call
 * made mid-tween offsets from wherever the logo is at that moment.
 */
using BaseUI;
using UnityEngine;

namespace Game.GameBundle.UI
{
    public class LogoPanel : BaseUIPanel
    {
        [UIPath("")]
        private RectTransform mRectTransform;

        public LogoPanel()
        {

        }

        public override void Init(object[] arguments)
        {
        }

        public void SetLoginEmail()
        {
            Vector2 vec = new Vector2();
            vec.x = mRectTransform.position.x - 140;
            vec.y = mRectTransform.position.y;
            iTween.MoveTo(mRectTransform.gameObject, vec, 2.2F, .5f);
        }

        public void SetLoginFirst()
        {
            Vector2 vec = new Vector2();
            vec.x = mRectTransform.position.x + 140;
            vec.y = mRectTransform.position.y;
            iTween.MoveTo(mRectTransform.gameObject, vec, 1.4F, .3f);
        }

        public override void Destroy()
        {

        }
    }
}
