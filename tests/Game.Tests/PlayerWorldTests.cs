/*
 * Covers the player in the world, in four groups: movement (joystick drag, a blocked tile,
 * waypoint packets to others, dash, jump and tile paths), chat (all, whisper, the system room and
 * emotions), status (bar, board and another player's detail) and the bag (tabs, growth, use and
 * partial drop). The tests depend on a map where the player starts on tile (2, 2) and (4, 4) is
 * blocked. Where movement must reach another player, an OtherPlayer is logged in, and the test
 * waits until its unit exists on the client before acting. Me, InWorld, OpenChat, Slot and OpenBag
 * are small shared steps that read state through Map and EngineHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Components;
using Game.GameBundle.DataModel.Player;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player in the world: moving, chat, status and the bag.</summary>
    public class PlayerWorldTests : GameTest
    {
        /// <summary>
        /// These are path prefixes of the cloned panels. JOY has no trailing '/' because it is the
        /// drag target itself.
        /// </summary>
        const string JOY = "UI/JoyPanel(Clone)";
        const string CHAT = "UI/CommunityChatPanel(Clone)/";
        const string BOARD = "UI/InventoryBoard(Clone)/";
        const string DROP = "UILoading/AlertDropItemPanel(Clone)/";

        /// <summary>
        /// Looked up on every access, so it always reads the map's current Player.
        /// </summary>
        static Player Me { get { return Map.GetPlayer(); } }

        void InWorld(string name)
        {
            EnterWorld(name.ToLowerInvariant() + "@example.com", name);
            Wait(1f);
        }

        //////////////// move ////////////////

        [Fact]
        public void TheJoystickWalksThePlayerAndItsWaypointsReachTheOthers()
        {
            InWorld("JdMover");
            using (OtherPlayer other = new OtherPlayer("jd-watcher@example.com", "JdWatcher"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                Vector3 start = Me.Position;
                // Dragging the stick 40 to the right for half a second walks the player right.
                EngineHost.BeginDrag(JOY, 40, 0);
                Wait(0.5f);
                EngineHost.EndDrag();
                Wait(0.5f);
                Vector3 stop = Me.Position;
                Assert.True(stop.x > start.x, "the player walked right: " + start + " → " + stop);
                Wait(0.5f);
                // Another half second after the release finds the position unchanged, so the walk
                // ended with the drag.
                Assert.Equal(stop, Me.Position);
                // The expected bytes stop at the unit id, so any waypoint contents after it are
                // not compared.
                WaitFor(() => other.Received(new PacketWriter().Command(Game.GameBundle.Network.ServerPacket.UNIT_SYNC_WAYPOINT).Int32((int)Game.GameBundle.DataModel.Unit.UnitType.PLAYER).Int32(Me.Id)), 5f, "the waypoints at the other player");
            }
        }

        [Fact]
        public void TheWalkStopsAtTheBlockedTile()
        {
            InWorld("JdBlocked");
            // The player starts on tile (2, 2).
            Assert.Equal(new[] { 2, 2 }, new[] { Me.Tile.x, Me.Tile.y });
            EngineHost.BeginDrag(JOY, 0, -40);   // down the screen: (3,3), then the blocked (4,4)
            HashSet<string> tiles = new HashSet<string>();
            // Forty steps of sampling record every tile the walk passes through. (3, 3) must
            // appear and the blocked (4, 4) never.
            for (int i = 0; i < 40; i++)
            {
                Wait(Host.STEP);
                tiles.Add(Me.Tile.x + "," + Me.Tile.y);
            }
            EngineHost.EndDrag();
            Assert.Contains("3,3", tiles);
            Assert.DoesNotContain("4,4", tiles);
        }

        [Fact]
        public void TheStopAtTheWallReachesTheOthers()
        {
            InWorld("JdWalled");
            using (OtherPlayer other = new OtherPlayer("jd-wallwatch@example.com", "JdWallWatch"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                EngineHost.BeginDrag(JOY, 0, -40);   // into the blocked (4,4), where the walk stands still
                Wait(2f);
                Vector3 stop = Me.Position;
                EngineHost.EndDrag();
                // The expected packet is one point: the facing, the stop position, two zero floats
                // and IDLE, so the others see the player standing at the wall.
                WaitFor(() => other.Received(new PacketWriter().Command(Game.GameBundle.Network.ServerPacket.UNIT_SYNC_WAYPOINT).Int32((int)Game.GameBundle.DataModel.Unit.UnitType.PLAYER)
                    .Int32(Me.Id).Bool(true).Int16(18).Byte(1).Byte(Me.Direction).Float(stop.x).Float(stop.y).Float(0f).Float(0f).Byte((byte)ActionType.IDLE)), 5f, "the stop at the other player");
            }
        }

        [Fact]
        public void AnotherPlayersWaypointsMoveItsUnit()
        {
            InWorld("JdLooker");
            using (OtherPlayer other = new OtherPlayer("jd-strider@example.com", "JdStrider"))
            {
                Player unit = null;
                WaitFor(() => (unit = Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id)) != null, 10f, "the other player");
                // Tile (x, y) lies at (32 (y - x), -16 (x + y) - 16): from (2, 2) to (2, 4).
                PacketWriter walk = new PacketWriter().Command(Commands.Game("SYNC_WAYPOINT")).Int16(36).Byte(2);
                // Using the formula above, tile (2, 3) is (32·1, −16·5 − 16) = (32, −96) and tile
                // (2, 4) is (64, −112). The last field of each point differs between the two
                // points.
                walk.Byte(2).Float(32f).Float(-96f).Float(0.2f).Float(1f).Byte(1);
                walk.Byte(2).Float(64f).Float(-112f).Float(0.2f).Float(1f).Byte(0);
                other.Send(walk);
                // Polling continues until the unit stands exactly on the last waypoint.
                WaitFor(() => unit.Position == new Vector3(64f, -112f, 0f), 5f, "the other player at (64, -112), now " + unit.Position);
                Assert.Equal(new[] { 2, 4 }, new[] { unit.Tile.x, unit.Tile.y });
            }
        }

        [Fact]
        public void DashCarriesThePlayerAndStartsTheCooldownAndJumpGoesOut()
        {
            InWorld("JdDasher");
            using (OtherPlayer other = new OtherPlayer("jd-jumpwatch@example.com", "JdJumper"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                // A short drag down turns the player before the dash.
                EngineHost.BeginDrag(JOY, 0, -40);
                Wait(Host.STEP);
                EngineHost.EndDrag();
                Vector3 start = Me.Position;
                Click("UI/ShortcutPanel(Clone)/SubActionButton");
                Wait(1f);
                // The dash must carry the player more than 20 units within a second and leave the
                // cooldown running.
                Assert.True(Vector3.Distance(start, Me.Position) > 20f, "the dash carried the player: " + start + " → " + Me.Position);
                Assert.True(Map.DashCooldown.CooldownTime > 0f, "the dash cooldown runs");
                // A second press during the cooldown only shows the cooldown notice.
                Click("UI/ShortcutPanel(Clone)/SubActionButton");
                WaitForScreen("Dash คลูดาวน์");
                Click("UI/ShortcutPanel(Clone)/JumpButton");
                // The jump is sent as one waypoint at the current tile's point.
                Vector3 to = Me.Tile.Point;
                WaitFor(() => other.Received(new PacketWriter().Command(Game.GameBundle.Network.ServerPacket.UNIT_SYNC_WAYPOINT).Int32((int)Game.GameBundle.DataModel.Unit.UnitType.PLAYER)
                    .Int32(Me.Id).Bool(true).Int16(18).Byte(1).Byte(Me.Direction).Float(to.x).Float(to.y)), 5f, "the jump at the other player");
            }
        }

        [Fact]
        public void ATilePathMoveReachesTheTile()
        {
            InWorld("JdPath");
            // The first move goes to (6, 2). The second starts from there and has to route around
            // the blocked tile.
            Me.TileMoving.MoveTo(6, 2, -1, -1, 0);
            WaitFor(() => Me.Tile.x == 6 && Me.Tile.y == 2, 10f, "the player on (6, 2), now " + Me.Tile.x + "," + Me.Tile.y);
            // Past the blocked (4, 4): on the way two neighbours lie equally close to the goal.
            Me.TileMoving.MoveTo(3, 4, -1, -1, 0);
            WaitFor(() => Me.Tile.x == 3 && Me.Tile.y == 4, 10f, "the player on (3, 4), now " + Me.Tile.x + "," + Me.Tile.y);
        }

        //////////////// chat ////////////////

        void OpenChat()
        {
            // The first click widens the mini chat box, and the second opens the full chat panel.
            Click("UI/MiniChatBoxPanel(Clone)/DefaultChatMode/Button");
            Click("UI/MiniChatBoxPanel(Clone)/FullChatMode/ChatButton");
            WaitForScreen("CommunityChatPanel(Clone)");
        }

        [Fact]
        public void ChatInAllShowsInThePanelTheBoxAndOverTheSpeaker()
        {
            InWorld("JdTalker");
            OpenChat();
            Type(CHAT + "ChatZone/InputField", "hello meadow");
            // The name and text are joined with non-breaking spaces around the colon.
            WaitFor(() => EngineHost.Find(CHAT + "ChatZone/ChatArea/ChatText").GetComponent<UnityEngine.UI.Text>().text.Contains("JdTalker\u00A0:\u00A0hello meadow"), 5f, "the line in the chat panel");
            Assert.Contains("hello meadow", EngineHost.Find("UI/MiniChatBoxPanel(Clone)/FullChatMode/ChatText").GetComponent<UnityEngine.UI.Text>().text);
            // The balloon over the speaker carries the same text.
            Assert.Contains("UnitBalloonText(Clone)", Screen);
            Assert.Contains("\"hello meadow\"", Screen);
        }

        [Fact]
        public void AWhisperOpensAWhisperRoomAndANotification()
        {
            InWorld("JdListen");
            using (OtherPlayer other = new OtherPlayer("jd-whisperer@example.com", "JdWhisper"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                byte[] text = System.Text.Encoding.UTF8.GetBytes("psst");
                // The CHAT_MESSAGE length is 7 + text bytes: the Byte type, the Int32 target id
                // and the Int16 text length come to 7, so "psst" gives 11.
                other.Send(new PacketWriter().Command(Commands.Game("CHAT_MESSAGE")).Int16(7 + text.Length).Byte(3).Int32(Me.Id).Int16(text.Length).Bytes(text));
                WaitForScreen("JdWhisper\u00A0ส่งข้อความกระซิบ");
                Assert.Contains("JdWhisper\u00A0:\u00A0psst", Screen);
                OpenChat();
                Assert.Contains("Text \"JdWhisper\"", Screen);
            }
        }

        [Fact]
        public void TheSystemRoomRefusesInput()
        {
            InWorld("JdQuiet");
            using (OtherPlayer other = new OtherPlayer("jd-hearer@example.com", "JdHearer"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                OpenChat();
                // The fourth tab (index 3) selects the system room, which refuses input with a
                // notice.
                EngineHost.Click(EngineHost.Find(CHAT + "ChatZone/TapList/SelectTypeArea").transform.GetChild(3).gameObject);
                Wait(Host.STEP);
                Type(CHAT + "ChatZone/InputField", "anyone there");
                WaitForScreen("ไม่สามารถส่งข้อความถึงระบบได้");
                Wait(1f);
                Assert.DoesNotContain("anyone there", Screen);
                // Checks whether the other side received the line, encoded as a String16.
                Assert.False(other.Received(new PacketWriter().String16("anyone there")), "the line never went to the server");
            }
        }

        [Fact]
        public void AnEmotionPlaysOnThePlayer()
        {
            InWorld("JdSmiler");
            OpenChat();
            Click(CHAT + "ChatZone/EmotionButton");
            EngineHost.Click(EngineHost.Find(CHAT + "Emotion/ScrollRect/Container").transform.GetChild(2).gameObject);
            WaitFor(() => Me.Object.GetComponentInChildren<RunPlayerEmotionComponent>() != null, 5f, "the emotion on the player");
            WaitFor(() => Me.Object.GetComponentInChildren<RunPlayerEmotionComponent>() == null, 5f, "the emotion's end");
            Click(CHAT + "ChatZone/EmotionButton");   // a second emotion, straight from the toggle
            EngineHost.Click(EngineHost.Find(CHAT + "Emotion/ScrollRect/Container").transform.GetChild(3).gameObject);
            WaitFor(() => Me.Object.GetComponentInChildren<RunPlayerEmotionComponent>() != null, 5f, "the second emotion on the player");
        }

        //////////////// status ////////////////

        [Fact]
        public void TheStatusBarAndBoardShowTheServersStatus()
        {
            LogIn("jdstatued@example.com");
            CreateCharacter("JdStatued");
            lock (Backend.Store)
            {
                Character c = Backend.Store.Find("JdStatued");
                // The status is written to the store before the game starts, so the client can
                // only show it if it came from the server.
                c.Level = 7; c.MaxHp = 120; c.Hp = 80; c.MaxMp = 60; c.Mp = 30; c.Exp = 25; c.MaxExp = 100;
            }
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitFor(() => Screen.Contains("NameText \"JdStatued\""), 15f, "the channel screen");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            PassIntro();
            WaitForScreen("PlayerName \"JdStatued\"");
            string bar = Screen;
            foreach (string shown in new[] { "LevelText \"7\"", "JobIcon <traveler>", "HP \"80\"", "MaxHP \"120\"", "MP \"30\"", "MaxMP \"60\"" })
                Assert.Contains(shown, bar);
            // An experience of 25 out of 100 fills the bar to 0.25, compared to three decimals.
            Assert.Equal(0.25f, EngineHost.Find("UI/PlayerStatusBarPanel(Clone)/MainPoint/BGExp/ExpFill").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
            Click("UI/MainMenuPanel(Clone)/ContentMain/EquipmentButton");
            EngineHost.Click(EngineHost.Find("UI/EquipmentPanel(Clone)/MenuList/Container").transform.GetChild(1).gameObject);
            WaitForScreen("StatusBoard(Clone)");
            // Only the screen text from the status board onward is searched, so the bar's values
            // cannot match here.
            string board = Screen.Substring(Screen.IndexOf("StatusBoard(Clone)"));
            // The next level needs 100 − 25 = 75 more.
            foreach (string shown in new[] { "CharacterName \"JdStatued\"", "JobName \"TRAVELER\"", "Exp\n        Value \"25\"", "NextLevel\n        Value \"75\"", "STR\n          Value \"10\"" })
                Assert.Contains(shown, board);
        }

        [Fact]
        public void ThePlayerDetailShowsTheOthersCardFromTheServer()
        {
            InWorld("JdViewer");
            using (OtherPlayer other = new OtherPlayer("jd-viewed@example.com", "JdViewed"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                // Calling DisplayMenu directly stands in for the tap on the other unit.
                Map.GetPanel<Game.GameBundle.UI.Unit.UnitMenuPanel>().DisplayMenu(other.Id, Vector3.zero, true);   // a tap on the other player
                Wait(Host.STEP);
                EngineHost.Click(EngineHost.Find("UI/UnitMenuPanel(Clone)/Container").transform.GetChild(0).gameObject);   // ดูข้อมูล: the detail
                WaitForScreen("PlayerDetailPanel(Clone)");
                string detail = Screen.Substring(Screen.IndexOf("PlayerDetailPanel(Clone)"));
                foreach (string shown in new[] { "PlayerNameText \"JdViewed\"", "JobIcon <traveler>", "LevelText \"LV.1\"", "GoldText \"500\"", "CrystalText \"100\"" })
                    Assert.Contains(shown, detail);
            }
        }

        [Fact]
        public void ATapOnTheOwnTileSharedWithAnotherPlayerSelectsTheOther()
        {
            InWorld("JdCrowd");
            using (OtherPlayer other = new OtherPlayer("jd-crowded@example.com", "JdCrowded"))
            {
                WaitFor(() => Map.cMap.GetMapWorld().GetUnit<Player>(Game.GameBundle.DataModel.Unit.UnitType.PLAYER, other.Id) != null, 10f, "the other player");
                WorldQuestTests.Tap(Map.GetPlayer());   // both stand on the start tile, the own player first
                // Both players stand on the start tile, and the tap must pick the other player
                // rather than the client's own.
                WaitFor(() => Map.GetPanel<Game.GameBundle.UI.Unit.UnitMenuPanel>().SelectPlayer?.Id == other.Id, 5f, "the other player selected");
            }
        }

        //////////////// inventory ////////////////

        GameObject Slot(int i) { return EngineHost.Find(BOARD + "SlotList/Container").transform.GetChild(i).gameObject; }

        void OpenBag()
        {
            Click("UI/MainMenuPanel(Clone)/ContentMain/InventoryButton");
            WaitForScreen("InventoryBoard(Clone)");
        }

        [Fact]
        public void TheBagShowsTheServersItemsByTabWithTheirDetail()
        {
            InWorld("JdPacker");
            OpenBag();
            string usable = Screen;
            // Shows the stored item count over the bag size of 24.
            Assert.Contains("AmountText \" " + Backend.Store.Find("JdPacker").Inventory.Count + "/24\"", usable);   // the items and the size the server gave
            Assert.Contains("Icon <potion_hp>", usable);
            // The usable tab shows potions but not herbs. The material tab does the reverse.
            Assert.DoesNotContain("Icon <herb>", usable);
            EngineHost.Click(Slot(0));
            WaitForScreen("Name \"Red Potion\"");
            Assert.Contains("Description \"Restores 50 HP.\"", Screen);
            Click(BOARD + "TapList/Main/Material");
            WaitForScreen("Icon <herb>");
            Assert.DoesNotContain("Icon <potion_hp>", Screen.Substring(Screen.IndexOf("InventoryBoard(Clone)")));
            EngineHost.Click(Slot(0));   // the new tab's first slot, after the old tab's first
            WaitForScreen("Name \"Herb\"");
            Click("UI/InventoryPanel(Clone)/CloseButton");
            Assert.DoesNotContain("InventoryBoard(Clone)", Screen);
            Assert.DoesNotContain("MenuBackgroundPanel(Clone)", Screen);
        }

        [Fact]
        public void TheBagGrowsWhenTheServerUpdatesItsSize()
        {
            InWorld("JmGrower");
            OpenBag();
            int items = Backend.Store.Find("JmGrower").Inventory.Count;
            Assert.Contains("AmountText \" " + items + "/24\"", Screen);
            // GrowBag returns true, and the label and the manager's MAIN size follow it to 32.
            Assert.True(Backend.GrowBag("JmGrower", 32));
            WaitForScreen("AmountText \" " + items + "/32\"");
            Assert.Equal(32, Map.GetInventoryManager().GetSize(Game.GameBundle.DataModel.InventoryType.MAIN));
        }

        [Fact]
        public void UsingAnItemTakesOneAndStartsItsCooldown()
        {
            InWorld("JdUser");
            OpenBag();
            EngineHost.Click(Slot(0));
            Click(BOARD + "UseButton");
            // Using one potion takes the stack from 5 to 4, both on the slot and in the store.
            WaitFor(() => Slot(0).transform.Find("Amount/Text").GetComponent<UnityEngine.UI.Text>().text == "4", 5f, "the potion at 4");
            Assert.Equal(4, Backend.Store.Find("JdUser").Inventory.First(i => i.ItemId == 1).Amount);
            Assert.Contains("AmountText \" " + Backend.Store.Find("JdUser").Inventory.Count + "/24\"", Screen);   // an amount update adds no item
            Assert.True(Map.GetInventoryManager().GetItemUseable(1).CooldownTimer.CooldownTime > 0f, "the potion's cooldown runs");
            Click(BOARD + "UseButton");   // within the cooldown: refused
            Wait(0.5f);
            Assert.Equal(4, Backend.Store.Find("JdUser").Inventory.First(i => i.ItemId == 1).Amount);
        }

        [Fact]
        public void DeletingPartOfAStackLeavesTheRest()
        {
            InWorld("JdDropper");
            OpenBag();
            Click(BOARD + "TapList/Main/Material");
            WaitForScreen("Icon <herb>");
            EngineHost.Click(Slot(0));
            Click(BOARD + "DropButton");
            WaitForScreen("AlertDropItemPanel(Clone)");
            // One Plus click raises the drop amount from 1 to 2, and the confirm alert repeats it.
            Click(DROP + "Amount/PlusButton");
            Assert.Contains("InputField [2]", Screen);
            Click(DROP + "ButtonGroup/Ok/Button");
            WaitForScreen("จำนวน [2]");
            Click(ALERT_OK);
            WaitFor(() => Slot(0).transform.Find("Amount/Text").GetComponent<UnityEngine.UI.Text>().text == "1", 5f, "one herb left");
            // Of the three herbs, two are dropped, which leaves 1.
            Assert.Equal(1, Backend.Store.Find("JdDropper").Inventory.First(i => i.ItemId == 2).Amount);
        }
    }
}
