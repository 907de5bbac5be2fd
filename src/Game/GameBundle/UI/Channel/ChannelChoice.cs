/*
 * Wraps one entry in the channel list as a toggle with title and population labels, plus a fixed
 * id that ChannelPanel uses both as the toggle id and as the entry's list position.
 */
using BaseGame;
using BaseUI;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Channel
{
	public class ChannelChoice : BaseUI.BaseUI
	{
		private int mId;

		[UIPath("")]
		private Toggle mButton;
		[UIPath("TitleText")]
		private Text mTitle;
		[UIPath("PopulationText")]
		private Text mPopulation;

		/// <summary>
		/// The id cannot change after construction.
		/// </summary>
		public ChannelChoice(int id)
		{
			mId = id;
		}

		public int Id
		{
			get { return mId; }
		}

		public string Title
		{
			get { return mTitle.text; }
            set
            {
                mTitle.text = value;
            }
		}

		public string Population 
		{
			get { return mPopulation.text; }
            set
            {
                mPopulation.text = value;
            }
		}

		public Toggle Button
		{
			get { return mButton; }
		}

		/// <summary>
		/// Wraps the toggle's interactable flag; ChannelPanel turns it off for full channels.
		/// </summary>
		public bool Enable
		{
            get { return mButton.interactable; }
            set
            {
                mButton.interactable = value;
            }
		}
	}
}
