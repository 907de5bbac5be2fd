/*
 * Manages the channel list: it asks the server for channels when it runs and when Refresh is
 * pressed, and rebuilds the toggles from each reply. A ToggleManager keeps one choice selected and
 * stores it in Channel, which ChannelCharacterInfoPanel reads when Play is pressed. Each reply
 * clears the old entries first, creates channelMax new ones with ids 0 to channelMax-1, and then
 * opens the choice chosen from the full channels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Libraries;
using Service;
using Settings;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI.Channel
{
	public class ChannelPanel : BaseUIPanel
	{
		//EVENT
		public const int EVENT_SELECT = 2;
		/// <summary>
		/// Dispatched by ClearChannel before the old choices are destroyed.
		/// </summary>
		public const int EVENT_CLEAR = 3;

		//NetCode
		public ServerController cServer;
		private PacketBinder mServerBinder;

		//scene Controller
		public SceneController cScene;

		[UIPath("Container/Content")]
		private GameObject mContainer;
		[UIPath("Scrollbar")]
		private Scrollbar mScrollbar;
		[UIPath("RefreshButton")]
		private Button mRefreshButton;
		[UIPath("Text")]
		private Text mText;

		//two button
		[UIPath("UpButton")]
		private Button mUpButton;
		[UIPath("DownButton")]
		private Button mDownButton;

		/// <summary>
		/// Filled in id order after each clear, so a choice's id equals its index here, which the
		/// OnSelect handler relies on.
		/// </summary>
		private List<ChannelChoice> mChoiceList;
		private Action mReady;
		private ToggleManager mChoiceManager;
		private OptionBarPanel mOptionBarPanel;
		/// <summary>
		/// The selected channel; it is null until a toggle is picked and is reset to null by
		/// Refresh.
		/// </summary>
		private ChannelChoice mChannel;

		public ChannelChoice Channel { get { return mChannel; } }

		// Channel number join
		private int mChanelNumberJoin;

		public override void Create()
		{
			mChoiceList = new List<ChannelChoice>();
			mChoiceManager = new ToggleManager(false);
			// Resolves the selected id through mChoiceList, which only works because ids match
			// list positions.
			mChoiceManager.OnSelect += delegate(int id)
			{
				mChannel = mChoiceList[id];
			};

			//up and down channel for mouse
			mUpButton.interactable = false;
			mDownButton.interactable = false;
		}

		public override void Init(object[] arguments)
		{
			mText.text = "เลือก <color=white><b>แซลแนล</b></color> และกดปุ่ม <color=white><b>เล่น</b></color> เพื่อเข้าสู่เกม";
			mScrollbar.OnInitializePotentialDrag(EventSetting.Pointer);
			mOptionBarPanel = GetPanel<OptionBarPanel>();
			mRefreshButton.onClick.AddListener(
					delegate()
					{
						
						// Play Sound

						SoundResource.Instance.OnSoundActive(SoundConfigType.ButtonchooseChannel);

						// Clearing the selection means Play shows an alert instead of joining a
						// channel that may be stale until a new pick is made.
						mChannel = null;
						cServer.ListChannel();
					}
				);

			// set server receive packet
			PacketEvent serverRecvEvent = cServer.GetPacketEvent();
			mServerBinder = cServer.CreateBinder();
			mServerBinder.Add<Action<int[], int, int>>(
				"ListChannel",
				serverRecvEvent.ListChannel,
				OnServerListChannel
				);
		}

		/// <summary>
		/// The first list request goes out when the panel runs; its reply arrives in
		/// OnServerListChannel.
		/// </summary>
		public override void Run()
		{
			cServer.ListChannel();
		}

		/// <summary>
		/// Moves the choice's object under the scroll content, then registers it with both the list
		/// and the toggle manager.
		/// </summary>
		public void AddChannel(ChannelChoice channel)
		{
			channel.Object.transform.SetParent(mContainer.transform);
			mChoiceList.Add(channel);
			mChoiceManager.Add(channel.Id, channel.Button);
		}

		public void ClearChannel()
		{
			// Listeners hear EVENT_CLEAR while the old choices still exist.
			Dispatch(EVENT_CLEAR, new object[0]);
			mChoiceManager.Clear(false);
			foreach(ChannelChoice c in mChoiceList)
			{
				c.Destroy();
			}
			mChoiceList.Clear();
		}

		/// <summary>
		/// channelPlayerOnline needs at least channelMax entries, since each index up to
		/// channelMax-1 is read.
		/// </summary>
		private void OnServerListChannel(int[] channelPlayerOnline, int channelMax, int playerMax)
		{
			ClearChannel();

			for(int i = 0; i < channelMax; i++)
			{
				ChannelChoice c = new ChannelChoice(i);
				c.Title = "แชลแนล " + (i + 1);
				// Shows online over capacity, such as "20/100"; a channel with online >= playerMax
				// is created disabled.
				c.Population = channelPlayerOnline[i] + "/" + playerMax;
				c.Enable = channelPlayerOnline[i] < playerMax;
				AddChannel(c);

				// For each full channel i, the channel to open becomes i+1, wrapping to 0 when i
				// is the last one; the last full channel wins. With three channels at {100, 20, 5}
				// of 100, channel 0 is full, so choice 1 opens. If none are full, the value from
				// the previous reply (0 at first) stays.
				if(channelPlayerOnline[i] >= playerMax)
				{
					int ChanelNumberJoin = i+1;
					//the last 
					if(ChanelNumberJoin < channelMax)
					{
						mChanelNumberJoin = ChanelNumberJoin;
						
					}
					else
					{
						mChanelNumberJoin = 0;
					}
				}
			}

			// Invoke Ready
			if(mReady != null)
				mReady();

			// Opens the computed choice after the ready callback, if one is set, has run.
			mChoiceManager.Open(mChanelNumberJoin);
		}

		/// <summary>
		/// Clears the toggle manager and unhooks the ListChannel handler before destroying the
		/// choices, so a late reply cannot rebuild the list.
		/// </summary>
		public override void Destroy()
		{
			mChoiceManager.Clear(true);

			mServerBinder.Clear ();

			ClearChannel();
			base.Destroy();
		}
	}
}
