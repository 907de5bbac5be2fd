/*
 * One button in the unit menu. The constructor picks an icon sprite and a label for its menu type,
 * and a click dispatches EVENT_SELECT with the slot itself so a listener can read MenuType.
 * ActiveSlot switches the button between its interactive and greyed states, using the slot's
 * active and inactive colors.
 */
using BaseUI;
using Game.GameBundle.UI.Unit;
using Settings;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Unit {
	public class UnitMenuSlot : BaseUI.BaseUI {

		public const int EVENT_SELECT					= 0x0A;

		[UIPath("")]					private Button		mButton;
		[UIPath("Icon")]				private Image		mIcon;
		[UIPath("Text")]				private Text		mText;

		private UnitMenuPanel.UnitMenuType mType;

		/// <summary>
		/// Default tints for ActiveSlot; the constructor replaces activeColor for party actions.
		/// </summary>
		private Color activeColor = ColorSettings.MENU_ACTIVE_COLOR;
		private	Color inactiveColor = ColorSettings.MENU_INACTIVE_COLOR;
		private Color partyColor = new Color (0f, 0.2f, 1f);
		private Color guildColor = new Color (0f, 0.59f, 0f);

		public UnitMenuSlot(UnitMenuPanel.UnitMenuType type) {
			mType = type;

			switch (mType) {
			case UnitMenuPanel.UnitMenuType.VIEW_DETAIL:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_find_press");
				mText.text = "ดูข้อมูล";
				break;
			case UnitMenuPanel.UnitMenuType.TRADE:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_134");
				mText.text = "แลกเปลี่ยน";
				break;
			case UnitMenuPanel.UnitMenuType.ADD_FRIEND:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_40");
				mText.text = "เพิ่มเพื่อน";
				break;
			case UnitMenuPanel.UnitMenuType.REMOVE_FRIEND:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_40");
				mText.text = "ลบเพื่อน";
				break;
			case UnitMenuPanel.UnitMenuType.INVITE_PARTY:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_42");
				mText.text = "ชวนเข้าปาร์ตี้";
				break;

			case UnitMenuPanel.UnitMenuType.INVITE_GUILD:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_54");
				mText.text = "ชวนเข้ากิล";
				break;

			case UnitMenuPanel.UnitMenuType.CHANGE_PARTY_LEADER:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_14");
				mText.text = "เปลี่ยนหัวหน้า";
				// Setting activeColor too keeps the party color when ActiveSlot(true) later
				// retints the label.
				mText.color = activeColor = partyColor;
				break;
				
			case UnitMenuPanel.UnitMenuType.KICK_OUT_PARTY:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_76");
				mText.text = "ไล่ออก";
				mText.color = activeColor = partyColor;
				break;
				
				
			case UnitMenuPanel.UnitMenuType.WHISPER:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_talk_press");
				mText.text = "กระซิบ";
				break;
				
			case UnitMenuPanel.UnitMenuType.CLOSE:
				mIcon.sprite = Service.UIResource.Instance.GetInterfaceSprite ("icon_164");
				mText.text = "ปิด";
				break;
			}
			mButton.onClick.AddListener (OnSelect);
		}

		private void OnSelect() {
			Dispatch (EVENT_SELECT, this);
		}

		/// <summary>
		/// Applies one color to both the label and the icon. For party slots, true gives partyColor
		/// rather than the default active color.
		/// </summary>
		public void ActiveSlot(bool value) {
			mButton.interactable = value;
			var color = value ? activeColor : inactiveColor;
			mText.color = color;
			mIcon.color = color;
		}

		public UnitMenuPanel.UnitMenuType MenuType {
			get {
				return mType;
			}
		}

		/// <summary>
		/// Size of the slot's root RectTransform rect. UnitMenuPanel multiplies the first slot's
		/// height by the slot count to size the menu.
		/// </summary>
		public Vector2 RectSize {
			get {
				Rect rc = ((RectTransform)Object.transform).rect;
				return new Vector2 (rc.width, rc.height);
			}
		}
	}
}
