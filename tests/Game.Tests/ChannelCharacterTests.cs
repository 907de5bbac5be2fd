/*
 * End-to-end tests of the channel list and the character slots: each test logs in through the
 * client, drives its panels by clicks, then checks both the screen text and the account the
 * backend keeps. OtherPlayerOn joins a second account over its own TCP socket so that channel
 * counts move, and Channels and Population read the channel rows in the order the panel lists
 * them. OpenCreateScreenList must come after LogIn, since it first waits for the channel screen.
 * Appearance checks read values at fixed byte offsets of the saved character's appearance bytes.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The channel list and the character slots (list, create, refused name, delete, unlock).</summary>
    public class ChannelCharacterTests : GameTest
    {
        /// <summary>
        /// Each child of this container is one channel row; row i is read as channel i.
        /// </summary>
        const string CHANNELS = "UI/ChannelPanel(Clone)/Container/Content";

        /// <summary>Another player with a character, on its own connection, joined to the channel.</summary>
        static Socket OtherPlayerOn(int channel, string email, string name)
        {
            // Slot 0 gets a fresh character with slot state 2, so the account already owns a
            // character when it joins; the unlock tests below check 0 for a locked slot and 1 for
            // an opened one.
            Account account = Backend.Store.SignIn(email);
            lock (Backend.Store)
            {
                account.Slots[0] = new Character { Id = Backend.Store.NextCharacterId(), Slot = 0, Name = name };
                account.SlotState[0] = 2;
            }
            // The count is taken before connecting, so the wait below ends once this join has been
            // counted, whatever the channel held before.
            int before = Backend.Online(channel);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(Server, Backend.GamePort);
            // The sign-in block is 100 bytes: the account id as UTF-8 text at offset 0 and the
            // auth password at offset 50, the rest left zero; a password over 50 bytes would make
            // CopyTo throw.
            byte[] auth = new byte[100];
            Encoding.UTF8.GetBytes(account.Id.ToString()).CopyTo(auth, 0);
            Encoding.UTF8.GetBytes(account.AuthPassword).CopyTo(auth, 50);
            socket.Send(auth);
            // The join command is followed by the channel index byte and a zero byte.
            socket.Send(new PacketWriter().Command(Commands.Channel("CHANNEL_JOIN")).Byte(channel).Byte(0).ToArray());
            WaitFor(() => Backend.Online(channel) == before + 1, 15f, "the other player on the channel");
            // The socket is returned open and the caller owns it: closing it takes the player off
            // the channel.
            return socket;
        }

        static GameObject[] Channels()
        {
            GameObject list = EngineHost.Find(CHANNELS);
            // The rows are copied into an array so that tests can index them by channel.
            GameObject[] rows = new GameObject[list.transform.childCount];
            for (int i = 0; i < rows.Length; i++) rows[i] = list.transform.GetChild(i).gameObject;
            return rows;
        }

        static string Population(int channel)
        {
            // The label reads "online/capacity", for example "3/100".
            return Child(Channels()[channel], "PopulationText").GetComponent<UnityEngine.UI.Text>().text;
        }

        [Fact]
        public void ChannelListShowsOnlineCountsAndRefreshUpdatesThem()
        {
            Socket other = OtherPlayerOn(1, "jb-other@example.com", "Neighbour");
            LogIn("jb-channels@example.com");
            WaitForScreen("ChannelChoice(Clone)");
            Assert.Contains("TitleText \"แชลแนล 2\"", Screen);
            // Both rows must match the backend's live count, so the list is filled from the server
            // and not from a fixed value.
            Assert.Equal(Backend.Online(0) + "/100", Population(0));
            Assert.Equal(Backend.Online(1) + "/100", Population(1));
            int online = Backend.Online(1);

            // Closing the socket drops the other player, but the panel keeps its old count until
            // Refresh is clicked.
            other.Close();
            WaitFor(() => Backend.Online(1) == online - 1, 15f, "the other player gone");
            Click("UI/ChannelPanel(Clone)/RefreshButton");
            // With online at 2 before the close, the refreshed label must read "1/100".
            WaitFor(() => Population(1) == (online - 1) + "/100", 15f, "the refreshed count");
            // A refresh replaces the counts without adding rows.
            Assert.Equal(2, Channels().Length);
        }

        [Fact]
        public void PlayJoinsTheChosenChannelWithTheCreatedCharacter()
        {
            LogIn("jb-join@example.com");
            CreateCharacter("Joiner");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NameText \"Joiner\"");
            WaitForIdle("the channel screen");
            int online = Backend.Online(1);
            // A click on row 1 selects it; the screen then marks that choice as on.
            EngineHost.Click(Channels()[1]);
            Wait(0.1f);
            Assert.Contains("ChannelChoice(Clone) (on)\n          TitleText \"แชลแนล 2\"", Screen);
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            // Play must raise the backend count of the chosen channel by exactly one.
            WaitFor(() => Backend.Online(1) == online + 1, 15f, "the player on channel 2");
            WaitFor(() => !Screen.Contains("ChannelPanel(Clone)"), 15f, "the channel screen left");
        }

        [Fact]
        public void CreatedCharacterHasTheChosenGenderLookAndColour()
        {
            // The account is fetched before logging in so that its slots can be checked after the
            // save.
            Account account = Backend.Store.SignIn("jb-create@example.com");
            LogIn("jb-create@example.com");
            OpenCreateScreen();
            Click("UI/AppearanceCustomizePanel(Clone)/SexToggle/Female");
            WaitForIdle("the female preview");
            Click("UI/AppearanceCustomizePanel(Clone)/TapAppearance/Hair");
            EngineHost.Click(EngineHost.Find("UI/AppearanceCustomizePanel(Clone)/Board/SlotList/Container").transform.GetChild(1).gameObject);
            WaitForIdle("the new front hair");
            // The second hair swatch is compared by ToString, so its background colour must equal
            // the converted 0xE8C872FF, the colour stored below.
            GameObject swatch = EngineHost.Find("UI/AppearanceColorPanel(Clone)/HairColorList/Container").transform.GetChild(1).gameObject;
            Assert.Equal(Libraries.ColorConvert.FromUint(0xE8C872FF).ToString(), Child(swatch, "BG").GetComponent<UnityEngine.UI.Image>().color.ToString());
            EngineHost.Click(swatch);
            WaitForIdle("the new hair colour");
            Assert.Contains("Text \"Front Hair F2\"", Screen);
            Click("UI/AppearanceCustomizePanel(Clone)/TapAppearance/Mustache");   // a female has no beard: the tab lists back hair
            EngineHost.Click(EngineHost.Find("UI/AppearanceCustomizePanel(Clone)/Board/SlotList/Container").transform.GetChild(1).gameObject);
            WaitForIdle("the new back hair");
            SaveCharacter("Aria");
            WaitForScreen("NameText \"Aria\"");
            Assert.Contains("JobText \"Traveler Lv. 1\"", Screen);

            Character c = account.Slots[0];
            Assert.Equal(1, c.Gender);
            Assert.Equal(112, BitConverter.ToInt32(c.Appearance, 8));               // front hair
            Assert.Equal(0xE8C872FFu, BitConverter.ToUInt32(c.Appearance, 12));     // its colour: the hair list's second
            Assert.Equal(212, BitConverter.ToInt32(c.Appearance, 16));              // back hair
        }

        [Fact]
        public void AnEyeColourPickedBeforeTheEyesHaveLoadedLeavesTheCreateScreenWorking()
        {
            Account account = Backend.Store.SignIn("jb-early-eyes@example.com");
            LogIn("jb-early-eyes@example.com");
            OpenCreateScreenList();
            EngineHost.Click(Child(Child(CharacterSlots()[0], "CreateDisplay"), "CreateDisplayBotton"));
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => Screen.Contains("AppearanceColorSlot(Clone)"), 15f, "the colour lists");
            // LogOf gathers the log written while the clicks run; no "Exception:" entry means an
            // eye colour picked while the preview still loads throws nothing.
            Assert.DoesNotContain("Exception:", LogOf(() =>
            {
                EngineHost.Click("UI/AppearanceCustomizePanel(Clone)/TapAppearance/Eye");   // the preview is still loading
                EngineHost.Click("UI/AppearanceColorPanel(Clone)/EyeColorList/Container/AppearanceColorSlot(Clone)#2");
            }));
            WaitForIdle("the create screen");
            // The third swatch, picked once the screen is idle, is the colour the saved character
            // must keep.
            Click("UI/AppearanceColorPanel(Clone)/EyeColorList/Container/AppearanceColorSlot(Clone)#3");
            WaitForIdle("the new eye colour");
            SaveCharacter("Early");
            WaitForScreen("NameText \"Early\"");

            Character c = account.Slots[0];
            Assert.Equal(501, BitConverter.ToInt32(c.Appearance, 40));              // eyes
            Assert.Equal(0x27AE60FFu, BitConverter.ToUInt32(c.Appearance, 44));     // their colour: the eye list's third
        }

        [Fact]
        public void ATakenNameShowsTheClientsMessageAndStaysOnTheCreateScreen()
        {
            // The other account's socket is closed at once; only the stored name "Taken" is
            // needed.
            OtherPlayerOn(0, "jb-owner@example.com", "Taken").Close();
            LogIn("jb-taken@example.com");
            OpenCreateScreen();
            // The lower-case "taken" is expected to be refused, so the name check treats names
            // differing only in case as the same.
            SaveCharacter("taken");
            WaitForScreen("Message \"ชื่อนี้มีผู้อื่นใช้แล้ว\"");
            Assert.Contains("CreateCharacterPanel(Clone)", Screen);
        }

        [Fact]
        public void DeletedCharacterLeavesItsSlotEmpty()
        {
            Account account = Backend.Store.SignIn("jb-delete@example.com");
            LogIn("jb-delete@example.com");
            CreateCharacter("Goner");
            // The delete button sits in slot 0's info display, which only shows for an existing
            // character.
            EngineHost.Click(Child(Child(CharacterSlots()[0], "InfoDisplay"), "DeleteButton"));
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => !Screen.Contains("Goner"), 15f, "the character gone");
            // After a delete, the slot swaps its info display for the create display.
            Assert.False(Child(CharacterSlots()[0], "InfoDisplay").activeSelf);
            Assert.True(Child(CharacterSlots()[0], "CreateDisplay").activeSelf);
            Assert.Null(account.Slots[0]);
            // The deleted name must be free again in the backend.
            Assert.False(Backend.Store.NameTaken("Goner"));
        }

        [Fact]
        public void UnlockingALockedSlotCostsCrystalAndOpensItForCreation()
        {
            Account account = Backend.Store.SignIn("jb-unlock@example.com");
            LogIn("jb-unlock@example.com");
            OpenCreateScreenList();
            GameObject slot = CharacterSlots()[1];
            // The account starts with 100 crystals and the second slot's unlock price reads 50.
            Assert.Contains("Crystal\n      Text \"100\"", Screen);
            Assert.Equal("50", Child(Child(Child(slot, "UnlockDisplay"), "UnlockDisplayBotton"), "MoneyText").GetComponent<UnityEngine.UI.Text>().text);
            EngineHost.Click(Child(Child(slot, "UnlockDisplay"), "UnlockDisplayBotton"));
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => !Child(slot, "UnlockDisplay").activeSelf, 15f, "the slot unlocked");
            Assert.True(Child(slot, "CreateDisplay").activeSelf);
            Assert.Equal(1, account.SlotState[1]);
            // 100 crystals less the 50 price leaves 50, and the header shows the same.
            Assert.Equal(50, account.Crystal);
            Assert.Contains("Crystal\n      Text \"50\"", Screen);
        }

        [Fact]
        public void UnlockWithTooFewCrystalsIsRefusedBeforeAsking()
        {
            Account account = Backend.Store.SignIn("jb-poor@example.com");
            // 10 crystals is below the 50 price of the second slot.
            account.Crystal = 10;
            LogIn("jb-poor@example.com");
            OpenCreateScreenList();
            EngineHost.Click(Child(Child(CharacterSlots()[1], "UnlockDisplay"), "UnlockDisplayBotton"));
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitForScreen("Message \"คุณมีคริสตัลไม่พอ\"");
            // The refusal must leave the slot locked and the crystals untouched.
            Assert.Equal(0, account.SlotState[1]);
            Assert.Equal(10, account.Crystal);
        }

        /// <summary>
        /// Waits for the channel screen's "Number" text, opens the character list and waits until
        /// its three slots exist and the list is idle.
        /// </summary>
        void OpenCreateScreenList()
        {
            WaitFor(() => Screen.Contains("Number \""), 15f, "the channel screen");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/CreateCharaterButton");
            WaitFor(() => CharacterSlots().Length == 3, 15f, "the character list");
            WaitForIdle("the character list");
        }
    }
}
