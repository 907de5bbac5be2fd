/*
 * Checks entering the world from the channel screen, and leaving it by changing character, logging
 * out and a backend disconnect. Both the client UI and the backend's online count are watched.
 * Private parts of the client's network layer are reached by reflection: GamePackets gets
 * ServerController's packet manager, and Registered gets its handler array. One test wraps that
 * array in place to record every command the backend sends on the way in. Another feeds a
 * hand-built SPAWN_PLAYER packet through the same manager. The last test steps MoveSample frame by
 * frame with EngineHost.Frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;

namespace Game.Tests
{
    /// <summary>Entering the world from the channel screen, and the three ways out of it.</summary>
    public class WorldEntryTests : GameTest
    {
        const string SETTING = "UI/SettingBoard(Clone)/";

        static T Controller<T>() where T : BaseGame.IController
        {
            // Looks the controller up on the game bundle held by Core.GameManager.
            return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<T>();
        }


        internal static PacketManager GamePackets
        {
            // Reads the private mPacketManager instance field of the running ServerController.
            get { return (PacketManager)typeof(ServerController).GetField("mPacketManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Controller<ServerController>()); }
        }

        static Packet[] Registered(PacketManager manager)
        {
            // Returns the private mPackets array itself, not a copy, so writes into it change the
            // manager's handlers.
            return (Packet[])typeof(PacketManager).GetField("mPackets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        static void OpenSettings()
        {
            Click("UI/MainMenuPanel(Clone)/ContentMain/SettingButton");
            WaitForScreen("SettingBoard(Clone)");
        }

        [Fact]
        public void PlayEntersTheMapTheServerWarpsToWithThePlayerTheHudAndTheNpcs()
        {
            EnterWorld("enter-jc@example.com", "Entrant");
            // The backend warps the character to the map "meadow" at tile (2, 2), with 100 HP and
            // two NPCs.
            Assert.Equal("meadow", Map.cMap.GetMapWorld().Name);
            Assert.Equal("Entrant", Map.GetPlayer().Status.Name);
            Assert.Equal(new Vector2(2, 2), new Vector2(Map.GetPlayer().Tile.x, Map.GetPlayer().Tile.y));
            Assert.Contains("HP \"100\"", Screen);
            Assert.Contains("MiniMenuPanel(Clone)", Screen);
            Assert.DoesNotContain("ChannelPanel(Clone)", Screen);
            WaitFor(() => Map.cMap.GetMapWorld().GetUnitStore(UnitType.NPC).Count == 2, 5f, "the NPCs");
        }

        [Fact]
        public void ChangeCharacterLeavesTheWorldForTheCharacterListAndPlayEntersItAgain()
        {
            EnterWorld("change-jc@example.com", "Changer");
            // Backend.Online(0) is read before leaving. Going to the character list must lower it
            // by one, and playing again must restore it.
            int online = Backend.Online(0);
            OpenSettings();
            Click(SETTING + "ChangeCharacterButton");
            WaitFor(() => Screen.Contains("CharacterListPanel(Clone)") && Screen.Contains("NameText \"Changer\""), 15f, "the character list");
            Assert.DoesNotContain("PlayerStatusBarPanel(Clone)", Screen);
            Assert.Equal(online - 1, Backend.Online(0));

            // Waits for the UI to go idle before clicking Play, and again after the channel screen
            // appears.
            WaitForIdle("the character list");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitFor(() => Screen.Contains("NameText \"Changer\""), 15f, "the channel screen");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            WaitFor(() => Screen.Contains("PlayerName \"Changer\"") && Map != null && Map.GetPlayer() != null, 30f, "the world again");
            Assert.Equal(online, Backend.Online(0));
        }

        [Fact]
        public void LogOutInTheWorldGoesToTheLoginScreenAndClosesTheConnection()
        {
            EnterWorld("logout-jc@example.com", "Quitter");
            int online = Backend.Online(0);
            OpenSettings();
            Click(SETTING + "LogOutButton");
            WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null && !Screen.Contains("PlayerStatusBarPanel(Clone)"), 15f, "the login screen");
            // The backend may notice the closed connection after the login screen shows, so its
            // count gets a separate wait.
            WaitFor(() => Backend.Online(0) == online - 1, 5f, "the backend to see the connection closed");
        }

        [Fact]
        public void TheBackendClosingTheConnectionInTheWorldGoesToTheLoginScreen()
        {
            EnterWorld("dropped-jc@example.com", "Dropped");
            // Disconnect must find the character online; the client then has to fall back to the
            // login screen.
            Assert.True(Backend.Disconnect("Dropped"));
            WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null && !Screen.Contains("PlayerStatusBarPanel(Clone)"), 15f, "the login screen");
        }

        /// <summary>ServerPacket is the game phase's numbering: each number once, each registered, nothing else registered.</summary>
        [Fact]
        public void EveryServerPacketIsRegisteredUnderItsOwnNumberAndTheWorldEntryUsesNoOther()
        {
            LogIn("numbers-jc@example.com");
            ServerPacket[] names = (ServerPacket[])Enum.GetValues(typeof(ServerPacket));
            // If the number of distinct values equals the number of names, no two names share a
            // number.
            int[] numbers = names.Select(n => (int)n).Distinct().OrderBy(n => n).ToArray();
            Packet[] packets = Registered(GamePackets);
            Assert.Equal(names.Length, numbers.Length);
            // The commands of the non-null slots, sorted, must be exactly the enum's numbers.
            Assert.Equal(numbers, packets.Where(p => p != null).Select(p => p.Command).OrderBy(n => n).ToArray());

            // Every packet the stand-in sends on the way into the world reaches a registered handler.
            List<int> seen = new List<int>(), unknown = new List<int>();
            for (int i = 0; i < packets.Length; i++)
            {
                Packet p = packets[i];
                // A copy per iteration, because a lambda capturing i directly would see its final
                // value.
                int command = i;
                // Empty slots become handlers that record their index and return FAIL. Registered
                // ones record the index, then call the original's Parse with the same length.
                packets[i] = p == null ? new Packet(i, 0, d => { unknown.Add(command); return Packet.FAIL; })
                    : new Packet(i, p.Length, d => { seen.Add(command); return p.Parse(d); });
            }
            CreateCharacter("Counter");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitFor(() => Screen.Contains("NameText \"Counter\""), 15f, "the channel screen");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            PassIntro();
            // SPAWN_UNIT arrives once the map's units do. By then no unregistered command may have
            // been seen, and each listed packet of the way in must have been.
            WaitFor(() => seen.Contains((int)ServerPacket.SPAWN_UNIT), 15f, "the map's units");
            Assert.Empty(unknown);
            foreach (ServerPacket p in new[] { ServerPacket.ACTIVE_PLAYER, ServerPacket.WARP, ServerPacket.PLAYER_STATUS_INT, ServerPacket.SPAWN_PLAYER, ServerPacket.INVENTORY_ADD, ServerPacket.EQUIPMENT })
                Assert.Contains((int)p, seen);
        }

        [Fact]
        public void MapSceneHasItsPanelsAndASpawnPlayerPacketThroughThePacketManagerSpawnsAndDispatches()
        {
            EnterWorld("spawn-jc@example.com", "Spawner");
            foreach (string panel in new[] { "PlayerStatusBarPanel", "MiniMenuPanel", "InventoryPanel", "SettingBoard", "QuestPanel", "FocusTargetStatusBarPanel" })
                Assert.True(Map.GetPanels().ContainsKey(panel), panel);

            List<Player> spawned = new List<Player>();
            Map.AddListener(MapScene.EVENT_PLAYER_SPAWN, (evt, args) => spawned.Add((Player)args[0]));
            // Fields in order: the command, an id 1000 above the player's, tile 5 and 3, a byte 2,
            // the name padded to 90 bytes, several single fields, then 64 + 96 zero bytes.
            PacketWriter packet = new PacketWriter().Command(ServerPacket.SPAWN_PLAYER).Int32(Map.GetPlayer().Id + 1000).Int16(5).Int16(3).Byte(2)
                .Fixed("Spawner", 90).Byte(0).Byte(1).Int32(0).Byte(0).Byte(0).Bytes(new byte[64 + 96]);
            DataBuffer buffer = new DataBuffer(1024);
            buffer.Write(packet.ToArray());
            // Parse reads the packet out of the buffer and dispatches it to the map.
            GamePackets.Parse(buffer);

            Player player = Assert.Single(spawned);
            // The one spawned player must be the map's own player, now at tile (5, 3), and the
            // buffer must be fully consumed.
            Assert.Same(player, Map.GetPlayer());
            Assert.Equal("Spawner", player.Status.Name);
            Assert.Equal(new Vector2(5, 3), new Vector2(player.Tile.x, player.Tile.y));
            Assert.Equal(0, buffer.Length);
        }

        [Fact]
        public void MoveSampleMovesItsObjectOverTheTweensTimeAfterItsDelay()
        {
            GameObject box = new GameObject("Box");
            box.AddComponent<MoveSample>();
            // One 0.05 s frame falls inside the delay, so x stays 0.
            EngineHost.Frame(0.05f);
            Assert.Equal(0f, box.transform.position.x);
            for (int i = 0; i < 12; i++) EngineHost.Frame(0.05f);   // 0.1 s delay, then half of the 1 s tween
            Assert.InRange(box.transform.position.x, 0.8f, 1.2f);
            // Another 12 frames make 25 × 0.05 = 1.25 s, which is past the delay plus the tween,
            // so x must be 2 and the iTween component must be gone.
            for (int i = 0; i < 12; i++) EngineHost.Frame(0.05f);
            Assert.Equal(2f, box.transform.position.x, 3);
            Assert.Null(box.GetComponent<iTween>());
        }
    }
}
