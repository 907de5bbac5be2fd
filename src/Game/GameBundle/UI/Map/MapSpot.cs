/*
 * A clickable spot on a map that dispatches EVENT_REQUEST_MAP_DETAIL, passing itself, when its
 * button is clicked. It carries the map id and name given to its constructor. SetPosition places
 * the spot image, negating y for the anchored position. An event icon shows a player or quest
 * marker under a priority rule. Play and Stop switch a blink animation and resize the spot.
 */
using BaseUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Map
{
	public class MapSpot : BaseUI.BaseUI
	{
		public const int EVENT_REQUEST_MAP_DETAIL = 0;

		[UIPath("")]
		Button mButton;
        [UIPath("")]
        Image mImagePosition;
		[UIPath("")]
		Animator mAnimator;
		[UIPath("MapNumber")]
		Text mMapNumberText;
		[UIPath("Event")]
		Image mEventIcon;

		Vector2 mPosition;
		int mMapId;
		string mMapName;
		int mEvenIcon;
		public MapSpot(string MapName,int MapId)
		{
			mMapId = MapId;
            mMapName = MapName;
			mButton.onClick.AddListener(() => { Dispatch(EVENT_REQUEST_MAP_DETAIL, this); });
		}

		public Button WarpButton
		{
			get { return mButton; }
		}

		public Vector3 Position
		{
			// mPosition is a Vector2, so the z of the Vector3 passed to SetPosition is dropped and
			// this property always returns z as 0.
			get { return mPosition; }
		}

		public string MapName 
		{
			get { return mMapName; }
		}

		public int MapId
		{
			get { return mMapId; }
		}

        public void SetPosition(Vector3 position)
        {
            // The y value is negated, so a spot at y 40 is drawn at anchored y -40.
            mImagePosition.rectTransform.anchoredPosition = new Vector3(position.x, -position.y);
            mImagePosition.rectTransform.localScale = new Vector3(1f, 1f);
            mPosition = position;
        }

		public void SetIconShowEvent(int icon)
		{
				string sIcon = string.Empty;
				if (icon == 1){
					sIcon = "map_icon_player";
				}
				
				// Icon 1 always replaces the current icon. Icon 2 is ignored while icon 1 is
				// shown, and icon 3 is ignored while icon 1 or 2 is shown, so the lower number
				// wins. For example, showing 2 and then 3 keeps 2.
				switch (icon)
				{	
					case 1:
						sIcon = "map_icon_player";
						break;
					case 2:
                        if (mEvenIcon == 1) return;
						sIcon = "map_icon_quest_blue";
						break;
					case 3:
                        if (mEvenIcon == 1 || mEvenIcon == 2) return;
                        sIcon = "map_icon_quest_orange";
						break;
				}
				mEventIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite(sIcon);
				mEventIcon.gameObject.SetActive(true);
				mEvenIcon = icon;
		}

		public void Play()
		{
            // The spot grows to 65 while an event icon is visible and to 45 otherwise; Stop
            // returns it to 30.
            if(mEventIcon.IsActive()) mImagePosition.rectTransform.sizeDelta = new Vector3(65, 65);
            else mImagePosition.rectTransform.sizeDelta = new Vector3(45, 45);
            mAnimator.SetInteger("Blink", 1);
		}

		public void Stop()
		{
			mAnimator.SetInteger("Blink", 0);
            mImagePosition.rectTransform.sizeDelta = new Vector3(30, 30);
		}

		public void SetIconHideEvent()
		{
			mEventIcon.gameObject.SetActive(false);
			// Zero means no icon is shown, so any icon number passes the priority checks in
			// SetIconShowEvent afterwards.
			mEvenIcon = 0;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
	}
}
