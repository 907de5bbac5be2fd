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
    /// <summary>Issue 6 part A: quests, party, friends and groups, notifications, maps.</summary>
    public class WorldSocialTests : GameTest
    {
        const string MINIMAP = "UI/MinimapPanel(Clone)/MinimapForMinimenu/Frame/Map";

        [Fact]
        public void MapNameBannerAndMinimapWithNpcAndWarpIcons()
        {
            EnterWorld("jf-minimap@example.com", "Mapper");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MiniMenuPanel(Clone)/Head/MapButton");
            WaitForScreen("<minimap_warp>", 5f);
            Console.WriteLine(Screen);
        }

        [Fact]
        public void ScreenAnnouncementOfTheServerShowsAfterTheMapBanner()
        {
            EnterWorld("jf-news@example.com", "Reader");
            WaitForScreen("Title \"Meadow\"", 5f);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 10f, "the map banner gone");
            Backend.Announce("Festival", "Double gold tonight", 1000);
            WaitForScreen("Title \"Festival\"", 5f);
            Assert.Contains("SubTitle \"Double gold tonight\"", Screen);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 10f, "the announcement gone");
        }

        static Game.GameBundle.Scene.MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<Game.GameBundle.Scene.MapScene>(); }
        }

        [Fact]
        public void WalkingIntoTheWarpLoadsTheNextMap()
        {
            EnterWorld("jf-warp@example.com", "Warper");
            WaitForScreen("Title \"Meadow\"", 5f);
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 45f;
            WaitForScreen("Title \"Orchard\"", 10f);
            Assert.Equal("orchard", Map.cMap.GetMapWorld().Name);
            WaitFor(() => Map.GetPlayer() != null && Map.GetPlayer().Tile != null, 5f, "the player respawned");
            Assert.Equal(6, Map.GetPlayer().Tile.x);
            Assert.Equal(6, Map.GetPlayer().Tile.y);
        }

        /// <summary>
        /// A second player in the world on a raw connection as the client speaks it (auth block, channel join, the
        /// way into the world); it keeps what the server sends it.
        /// </summary>
        sealed class OtherPlayer : IDisposable
        {
            readonly TcpClient mClient = new TcpClient();
            readonly List<byte> mReceived = new List<byte>();
            public readonly int Id;

            public OtherPlayer(string email, string name)
            {
                Account account = Backend.Store.SignIn(email);
                Character c = new Character { Id = Backend.Store.NextCharacterId(), Name = name, Entered = true };
                lock (Backend.Store)
                {
                    account.Slots[0] = c;
                    account.SlotState[0] = 2;
                }
                Id = c.Id;
                mClient.Connect(Server, Backend.GamePort);
                Send(new PacketWriter().Fixed(account.Id.ToString(), 50).Fixed(account.AuthPassword, 50)
                    .Command(Commands.Channel("CHANNEL_JOIN")).Byte(0).Byte(0)
                    .Command(Commands.Game("ACTIVE_PLAYER")).Byte(0).Command(Commands.Game("WARP")).Command(Commands.Game("SPAWN_PLAYER_END")));
                new Thread(() =>
                {
                    byte[] buffer = new byte[4096];
                    int read;
                    try { while ((read = mClient.GetStream().Read(buffer, 0, buffer.Length)) > 0) lock (mReceived) mReceived.AddRange(buffer.Take(read)); }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Send(PacketWriter packet) { mClient.GetStream().Write(packet.ToArray()); }

            /// <summary>Whether the server sent it these bytes in a row.</summary>
            public bool Received(PacketWriter bytes)
            {
                byte[] b = bytes.ToArray();
                lock (mReceived)
                    for (int i = 0; i + b.Length <= mReceived.Count; i++)
                        if (mReceived.Skip(i).Take(b.Length).SequenceEqual(b)) return true;
                return false;
            }

            public void Dispose() { mClient.Close(); }
        }

        const string COMMUNITY = "UI/CommunityPlayerListPanel(Clone)/";

        /// <summary>Buddy's row in the shown community list.</summary>
        static GameObject BuddySlot()
        {
            foreach (Transform slot in EngineHost.Find(COMMUNITY + "PlayerList/Container").transform)
                if (slot.gameObject.activeSelf && Child(slot.gameObject, "NameText").GetComponent<UnityEngine.UI.Text>().text == "Buddy") return slot.gameObject;
            return null;
        }

        static void Click(GameObject go)
        {
            EngineHost.Click(go);
            Wait(Host.STEP);
        }

        [Fact]
        public void AddAFriendFromTheCommunityListThenSeeItOfflineAndRemoveIt()
        {
            EnterWorld("jf-friend@example.com", "Friendly");
            int me = Map.GetPlayerStatus().CharId;
            OtherPlayer buddy = new OtherPlayer("jf-buddy@example.com", "Buddy");
            Wait(1f);
            Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
            WaitForScreen("NameText \"Buddy\"", 5f);
            Click(BuddySlot());
            Click(COMMUNITY + "UnitMenuList/FriendAddButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => buddy.Received(new PacketWriter().Byte(1).Int32(me).String16("Friendly")), 5f, "the invite on Buddy's side");
            buddy.Send(new PacketWriter().Command(Commands.Game("GROUP_ACCEPT")).Byte(1).Int32(me).Bool(true));
            WaitFor(() => Backend.Store.CharacterById(me).Friends.Contains(buddy.Id), 5f, "the friendship");
            buddy.Dispose();
            Wait(1f);

            Click(COMMUNITY + "MenuList/FriendButton");
            WaitForScreen("NameText \"Buddy\"", 5f);
            Assert.Equal(Settings.ColorSettings.MENU_INACTIVE_COLOR, Child(BuddySlot(), "NameText").GetComponent<UnityEngine.UI.Text>().color);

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
                lock (Backend.Store) Backend.Store.SignIn("jk-away@example.com").Slots[0] = new Character { Id = Backend.Store.NextCharacterId(), Name = "Away" };
                Backend.JoinGuild("Away", "Oaks");
                Backend.JoinGuild("Mate", "Oaks");
                Backend.JoinGuild("Guilder", "Oaks");
                Wait(1f);
                Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
                Click(COMMUNITY + "MenuList/GuildButton");
                WaitForScreen("NameText \"Away\"", 5f);
                Assert.Contains("NameText \"Mate\"", Screen);
                Assert.DoesNotContain("NameText \"Guilder\"", Screen);
                UnityEngine.UI.Text[] names = EngineHost.Find(COMMUNITY + "PlayerList/Container").GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => t.name == "NameText").ToArray();
                Assert.Equal(Settings.ColorSettings.MENU_INACTIVE_COLOR, names.Single(t => t.text == "Away").color);
                Assert.NotEqual(Settings.ColorSettings.MENU_INACTIVE_COLOR, names.Single(t => t.text == "Mate").color);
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
                WaitFor(() => buddy.Received(new PacketWriter().Byte(3).Int32(Map.GetPlayerStatus().CharId).String16("Teller").String16("Teller").String16("psst")), 5f, "the whisper at Buddy");
            }
        }
    }
}
