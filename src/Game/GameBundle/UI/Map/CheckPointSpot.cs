/*
 * Draws one checkpoint marker on the world map: a button at a given position that shows a map
 * number, can carry an event icon and blinks through its Animator. A click dispatches
 * EVENT_REQUEST_CHECKPOINT_DETAIL with the spot itself, so listeners read WarpId, FileName and
 * Position from it. SetIconShowEvent and SetIconHideEvent manage the event icon. Play and Stop
 * resize and blink the marker, and Play picks a larger size while an icon is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using Service;
using BaseUI;

using Game.GameBundle.Network;


namespace Game.GameBundle.UI.Map
{
    public class CheckPointSpot : BaseUI.BaseUI
    {
        public const int EVENT_REQUEST_CHECKPOINT_DETAIL = 0;

        [UIPath("")]
        private Button mButton;
        [UIPath("")]
        private Image mImagePosition;
        [UIPath("")]
        private Animator mAnimator;
        [UIPath("Number")]
        private Text mNumber;
        [UIPath("Event")]
        private Image mEventIcon;

        private string mMapNameFile;
        int mEvenIcon;
        /// <summary>
        /// Stored as a Vector2, so the z of the position given to SetPosition is dropped, and
        /// Position returns it with z 0.
        /// </summary>
        Vector2 mPosition;
        int mWarpId;

        public CheckPointSpot(int warpId, int MapId)
		{
            mWarpId = warpId;
            mNumber.text = MapId.ToString();

            mButton.onClick.AddListener(()=> 
            {
                
                Dispatch(EVENT_REQUEST_CHECKPOINT_DETAIL, this);
            });
		}


		public Button WarpButton
		{
			get
			{
				return mButton;
			}
		}

		public Vector3 Position
		{
			get
			{
				return mPosition;
			}
		}

        public int WarpId
        {
            get
            {
                return mWarpId;
            }
        }

        public string FileName
        {
            get
            {
                return mMapNameFile;
            }
            set
            {
                mMapNameFile = value;
            }
        }

        public void SetPosition(Vector3 position)
		{
            // The y is negated for the anchored position, while mPosition keeps the value given.
            // For example, (120, 80) is placed at (120, -80), but Position still returns (120, 80,
            // 0).
            mImagePosition.rectTransform.anchoredPosition = new Vector3(position.x,-position.y);
            mImagePosition.rectTransform.localScale = new Vector3(1,1);
            mPosition = position;
		}
        /// <summary>
        /// Icon priority runs PLAYER over QUEST_SUCCEED over QUEST_UNFINISHED. A request below the
        /// icon already shown returns without any change; for example, QUEST_UNFINISHED is ignored
        /// while PLAYER is shown. SetIconHideEvent resets mEvenIcon to 0, after which any icon can
        /// be shown again.
        /// </summary>
        public void SetIconShowEvent(int icon)
        {
            string uiName = string.Empty;
            if (icon == (int)WorldmapPanel.EventIcon.PLAYER)
                uiName = "map_icon_player";

            switch (icon)
            {
                case (int)WorldmapPanel.EventIcon.PLAYER:
                    uiName = "map_icon_player";
                    break;
                case (int)WorldmapPanel.EventIcon.QUEST_SUCCEED:
                    if (mEvenIcon == (int)WorldmapPanel.EventIcon.PLAYER)
                        return;
                    uiName = "map_icon_quest_blue";
                    break;
                case (int)WorldmapPanel.EventIcon.QUEST_UNFINISHED:
                    if (mEvenIcon == (int)WorldmapPanel.EventIcon.PLAYER || mEvenIcon == (int)WorldmapPanel.EventIcon.QUEST_SUCCEED)
                        return;
                    uiName = "map_icon_quest_orange";
                    break;
            }
            mEventIcon.sprite = UIResource.Instance.GetInterfaceSprite(uiName);
            mEventIcon.gameObject.SetActive(true);
            mEvenIcon = icon;
        }

        public void SetIconHideEvent()
        {
            mEventIcon.gameObject.SetActive(false);
            mEvenIcon = 0;
        }
        /// <summary>
        /// The marker is 70 while blinking with an event icon visible and 45 while blinking without
        /// one; Stop sets it to 30.
        /// </summary>
        public void Play()
        {
            if(mEventIcon.IsActive())
            {
                mImagePosition.rectTransform.sizeDelta = new Vector3(70, 70);
            }
            else
            {
                mImagePosition.rectTransform.sizeDelta = new Vector3(45, 45);
            }
            mAnimator.SetInteger("Blink", 1);
        }

        public void Stop()
		{
            mAnimator.SetInteger("Blink", 0);
            mImagePosition.rectTransform.sizeDelta = new Vector3(30, 30);

        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
