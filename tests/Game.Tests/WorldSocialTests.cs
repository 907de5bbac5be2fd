/*
 * Covers what the world shows of other players and of the map: the map banner and minimap icons, a
 * server announcement, walking through a warp to the next map, and the friend, guild and whisper
 * actions of the community list. Other players are OtherPlayer connections to the backend. Their
 * Received checks the packets the server sent them, Send speaks for them, and disposing one takes
 * that player offline. BuddySlot and the GameObject Click overload let tests act on a row found by
 * its name rather than by a fixed path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Quests, party, friends and groups, notifications, maps.</summary>
    public class WorldSocialTests : GameTest
    {
        const string MINIMAP = "UI/MinimapPanel(Clone)/MinimapForMinimenu/Frame/Map";

        [Fact]
        public void MapNameBannerAndMinimapWithNpcAndWarpIcons()
        {
            EnterWorld("jf-minimap@example.com", "Mapper");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MiniMenuPanel(Clone)/Head/MapButton");
            // Waiting for the warp icon ensures the minimap has drawn its icons before the others
            // are checked.
            WaitForScreen("<minimap_warp>", 5f);
            // the Guide's icon with the mark of the quest it offers, the Merchant's shop icon
            Assert.Contains("<minimap_quest_bar>", Screen);
            Assert.Contains("<minimap_receive_quest>", Screen);
            Assert.Contains("<minimap_shop_useitem>", Screen);
            // No icon may use the minimap-none sprite.
            Assert.DoesNotContain("<minimap-none>", Screen);
            // a main menu hides the open minimap; closing it brings the minimap back
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Click("UI/MainMenuPanel(Clone)/ContentMain/QuestButton");
            WaitFor(() => !Screen.Contains("<minimap_warp>"), 5f, "the minimap hidden");
            Click("UI/QuestPanel(Clone)/CloseButton");
            WaitForScreen("<minimap_warp>", 5f);
        }

        [Fact]
        public void ScreenAnnouncementOfTheServerShowsAfterTheMapBanner()
        {
            EnterWorld("jf-news@example.com", "Reader");
            WaitForScreen("Title \"Meadow\"", 5f);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 10f, "the map banner gone");
            // Sent only after the map banner is gone, so the announcement's own title can be told
            // apart from the map's.
            Backend.Announce("Festival", "Double gold tonight", 1000);
            WaitForScreen("Title \"Festival\"", 5f);
            Assert.Contains("SubTitle \"Double gold tonight\"", Screen);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 10f, "the announcement gone");
        }

        [Fact]
        public void WalkingIntoTheWarpLoadsTheNextMap()
        {
            EnterWorld("jf-warp@example.com", "Warper");
            using OtherPlayer stayer = new OtherPlayer("jf-stayer@example.com", "Stayer");
            // Stayer remains in the meadow, and the using declaration disconnects it at the end of
            // the test. stayerShown asks whether the current map holds its player unit.
            Func<bool> stayerShown = () => Map.cMap.GetMapWorld().HasUnit(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, stayer.Id);
            WaitFor(stayerShown, 10f, "the meadow's other player");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MiniMenuPanel(Clone)/Head/MapButton");
            // Setting the joystick's MoveAngle walks the player without a drag; 45 leads into the
            // meadow's warp.
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 45f;
            WaitForScreen("Title \"Orchard\"", 10f);
            WaitForScreen("Map <orchard>\n          MapIcon(Clone) <minimap_player>", 5f);
            Assert.Equal("orchard", Map.cMap.GetMapWorld().Name);
            WaitFor(() => Map.GetPlayer() != null && Map.GetPlayer().Tile != null, 5f, "the player respawned");
            Assert.Equal(6, Map.GetPlayer().Tile.x);
            Assert.Equal(6, Map.GetPlayer().Tile.y);
            // the meadow's player saw the warper go and is not on the orchard; back in the meadow it is there again
            Assert.True(stayer.Received(new PacketWriter().Command(Game.GameBundle.Network.ServerPacket.UNSPAWN_UNIT).Int32((int)Game.GameBundle.DataModel.Unit.UnitType.PLAYER).Int32(Map.GetPlayer().Id)));
            // The second gives any late spawn of the stayer time to arrive before the check that
            // it is absent from the orchard.
            Wait(1f);
            Assert.False(stayerShown(), "the meadow's player on the orchard");
            // back over the orchard's warp on (7,7): the bag and a quick slot hold what the server holds
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 90f;
            WaitFor(() => Map.cMap.GetMapWorld().Name == "meadow" && Map.GetPlayer() != null, 10f, "back in the meadow");
            WaitFor(stayerShown, 10f, "the meadow's other player again");
            Wait(1f);
            // The quick slot's potion shows 3, and the bag's count text must match the size of the
            // server inventory out of 24.
            Assert.Contains("Icon <potion_hp_small>\n          AmountBG\n          Amount \"3\"", Screen);
            Click("UI/MainMenuPanel(Clone)/ContentMain/InventoryButton");
            WaitForScreen("AmountText \" " + Backend.Store.Find("Warper").Inventory.Count + "/24\"");
        }

        const string COMMUNITY = "UI/CommunityPlayerListPanel(Clone)/";

        /// <summary>Buddy's row in the shown community list.</summary>
        static GameObject BuddySlot()
        {
            // Skips inactive rows and returns null when no active row reads Buddy.
            foreach (Transform slot in EngineHost.Find(COMMUNITY + "PlayerList/Container").transform)
                if (slot.gameObject.activeSelf && Child(slot.gameObject, "NameText").GetComponent<UnityEngine.UI.Text>().text == "Buddy") return slot.gameObject;
            return null;
        }

        static void Click(GameObject go)
        {
            EngineHost.Click(go);
            // Waits one Host.STEP after the click so the UI can react before the next action.
            Wait(Host.STEP);
        }

        [Fact]
        public void AddAFriendFromTheCommunityListThenSeeItOfflineAndRemoveIt()
        {
            EnterWorld("jf-friend@example.com", "Friendly");
            int me = Map.GetPlayerStatus().CharId;
            // Created without using, because disposing it partway through is what takes Buddy
            // offline.
            OtherPlayer buddy = new OtherPlayer("jf-buddy@example.com", "Buddy");
            // One second lets the server spread Buddy's presence before the list is opened.
            Wait(1f);
            Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
            WaitForScreen("NameText \"Buddy\"", 5f);
            Click(BuddySlot());
            Click(COMMUNITY + "UnitMenuList/FriendAddButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // The server must forward the invite to Buddy with Friendly's id and name. Buddy then
            // accepts with GROUP_ACCEPT for the same id.
            WaitFor(() => buddy.Received(new PacketWriter().Byte(1).Int32(me).String16("Friendly")), 5f, "the invite on Buddy's side");
            buddy.Send(new PacketWriter().Command(Commands.Game("GROUP_ACCEPT")).Byte(1).Int32(me).Bool(true));
            WaitFor(() => Backend.Store.CharacterById(me).Friends.Contains(buddy.Id), 5f, "the friendship");

            Click(COMMUNITY + "MenuList/FriendButton");
            WaitForScreen("NameText \"Buddy\"", 5f);
            UnityEngine.UI.Text buddyName = Child(BuddySlot(), "NameText").GetComponent<UnityEngine.UI.Text>();
            // buddyName keeps the same Text component, so the later wait sees its colour change
            // while the list stays open.
            Assert.NotEqual(Settings.ColorSettings.MENU_INACTIVE_COLOR, buddyName.color);
            buddy.Dispose();
            WaitFor(() => buddyName.color == Settings.ColorSettings.MENU_INACTIVE_COLOR, 5f, "Buddy offline in the open list");

            Click(BuddySlot());
            Click(COMMUNITY + "UnitMenuList/FriendRemoveButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => !Screen.Contains("NameText \"Buddy\""), 5f, "Buddy gone from the friends");
            Assert.Empty(Backend.Store.CharacterById(me).Friends);
        }

        [Fact]
        public void TheGuildTabListsTheGuildsMembersOnlineAndOffline()
        {
            EnterWorld("jk-guild@example.com", "Guilder");
            using (OtherPlayer mate = new OtherPlayer("jk-mate@example.com", "Mate"))
            {
                // Away is a character placed in the first slot of an account signed in on the
                // server only. It never connects, so it is the offline member.
                lock (Backend.Store) Backend.Store.SignIn("jk-away@example.com").Slots[0] = new Character { Id = Backend.Store.NextCharacterId(), Name = "Away" };
                Backend.JoinGuild("Away", "Oaks");
                Backend.JoinGuild("Mate", "Oaks");
                Backend.JoinGuild("Guilder", "Oaks");
                Wait(1f);
                Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
                Click(COMMUNITY + "MenuList/GuildButton");
                WaitFor(() => Screen.Contains("NameText \"Away\"") && Screen.Contains("NameText \"Mate\""), 5f, "both guild members");
                // The list holds the other members, not the viewer.
                Assert.DoesNotContain("NameText \"Guilder\"", Screen);
                // The Text components are collected once, so the wait after Mate disconnects
                // watches those same objects change colour.
                UnityEngine.UI.Text[] names = EngineHost.Find(COMMUNITY + "PlayerList/Container").GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.name == "NameText").ToArray();
                Assert.Equal(Settings.ColorSettings.MENU_INACTIVE_COLOR, names.Single(t => t.text == "Away").color);
                Assert.NotEqual(Settings.ColorSettings.MENU_INACTIVE_COLOR, names.Single(t => t.text == "Mate").color);
                mate.Dispose();
                WaitFor(() => names.Single(t => t.text == "Mate").color == Settings.ColorSettings.MENU_INACTIVE_COLOR, 5f, "Mate offline in the open list");
            }
        }

        [Fact]
        public void WhisperFromTheListOpensTheRoomAndReachesThePlayer()
        {
            EnterWorld("jk-whisper@example.com", "Teller");
            using (OtherPlayer buddy = new OtherPlayer("jk-hearer@example.com", "Buddy"))
            {
                Wait(1f);
                Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
                WaitForScreen("NameText \"Buddy\"", 5f);
                Click(BuddySlot());
                Click(COMMUNITY + "UnitMenuList/WhisperButton");
                WaitForScreen("BGWhisperName\n        Text \"Buddy\"", 5f);
                Type("UI/CommunityChatPanel(Clone)/ChatZone/InputField", "psst");
                // Buddy must receive the whisper with Teller's id, Teller's name twice and the
                // typed text.
                WaitFor(() => buddy.Received(new PacketWriter().Byte(3).Int32(Map.GetPlayerStatus().CharId).String16("Teller").String16("Teller").String16("psst")), 5f, "the whisper at Buddy");
            }
        }
    }
}
