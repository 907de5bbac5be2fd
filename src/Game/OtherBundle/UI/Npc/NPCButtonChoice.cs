/*
 * Represents one NPC dialogue button. On click it dispatches EVENT_SELECT with itself and its id,
 * and the panel sets a label, a quest icon or a background by interface sprite name.
 */
using BaseGame;
using BaseUI;
using UnityEngine.UI;
using Service;

namespace Game.OtherBundle.UI.Npc
{
    public class NPCButtonChoice : BaseUI.BaseUI
    {

        /// <summary>
        /// Its value, 10, equals NPCPopupPanel.EVENT_OPEN_NPC_POPUP, which is the event the panel
        /// listens for on these buttons.
        /// </summary>
        public const int EVENT_SELECT = 10;

        private int mId;


		[UIPath("")]
        private Image mImage;


		[UIPath("")]
        private Button mButton;


		[UIPath("Text")]
        private Text mNameButton;


		[UIPath("Icon")]
        private Image mIcon;

        private string mIconName;

        public NPCButtonChoice(int Id)
        {
            
            mId = Id;

            mButton.onClick.AddListener(() =>
            {
                // Listeners get the button as the first argument and the id as the second.
                Dispatch(EVENT_SELECT, this, mId);
            });
        }

        public int Id
        {
            get { return mId; }
        }

        public string NameButton
        {
            get { return mNameButton.text; }
            set
            {
                mNameButton.gameObject.SetActive(true);
                mNameButton.text = value;
            }
        }

        public string IconQuest
        {
            get { return mIconName; }
            set
            {
                mIcon.gameObject.SetActive(true);
                mIcon.sprite = UIResource.Instance.GetInterfaceSprite(value);
            }

		}

        public string BG
        {
            get { return mIconName; }
            set{
                mImage.sprite = UIResource.Instance.GetInterfaceSprite(value);
            }
        }

        public void Clear()
        {
            // Only the label text is emptied; the icon and background sprites stay as they were.
            mNameButton.text = string.Empty;
        }

    }
}
