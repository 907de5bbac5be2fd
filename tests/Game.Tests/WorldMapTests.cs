/*
 * Plays the world-map features end to end against the in-process backend: the map listing
 * checkpoints and areas, walking onto a checkpoint and paying gold to warp, picking up a slime's
 * drop, and switching job by equipping another job's weapon. Each test enters the world with its
 * own account and acts through clicks, drags and presses on UI paths. It then checks both the
 * rendered Screen text and the server-side state in Backend.Store, so a change must agree on both
 * sides.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world map and its checkpoints, the item pick-up notice and the job-switch banner.</summary>
    public class WorldMapTests : GameTest
    {
        const string WORLDMAP = "UI/WorldmapPanel(Clone)/";

        [Fact]
        public void TheWorldMapShowsEveryCheckpointAndAreaAndDescribesTheTappedOne()
        {
            EnterWorld("jk-worldmap@example.com", "Atlas");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MainMenuPanel(Clone)/ContentMain/MapButton");
            Click("UI/MapPanel(Clone)/WolrdMap");
            WaitForScreen("CheckPointSpot(Clone)");
            Assert.Contains("Number \"5\"", Screen);     // checkpoint 1, meadow
            Assert.Contains("Number \"25\"", Screen);    // checkpoint 2, orchard: the last one
            Assert.Contains("MapSpot(Clone)", Screen);
            GameObject map = EngineHost.Find(WORLDMAP + "Frame/Map");
            // Finds the spot by its shown number rather than by index. The Text child named Number
            // that reads 25 belongs to the orchard checkpoint, and its parent is the clickable
            // spot.
            GameObject orchard = map.GetComponentsInChildren<Transform>().Select(t => t.gameObject).First(g => g.name == "Number" && g.GetComponent<UnityEngine.UI.Text>().text == "25").transform.parent.gameObject;
            EngineHost.Click(orchard);
            WaitForScreen("DescriptionMapPanel(Clone)");
            WaitForScreen("<minimap_save>", 5f);
            Assert.Contains("Name \"Orchard\"", Screen);
            Assert.Contains("<minimap_warp>", Screen);
        }

        [Fact]
        public void SteppingOnACheckpointActivatesItAndWarpsToAnotherForGold()
        {
            EnterWorld("jk-checkpoint@example.com", "Pilgrim");
            Character me = Backend.Store.Find("Pilgrim");
            // Checkpoint 2 is granted on the server up front so the warp list has a destination.
            // The store is locked because the test thread edits it while the server is running.
            lock (Backend.Store) me.Checkpoints.Add(2);
            EngineHost.BeginDrag("UI/JoyPanel(Clone)", 40, 0);   // right: (1,3), the checkpoint
            // Stepping onto the checkpoint opens the world map with its info list. The drag is
            // released only after that, so the player stops on the spot.
            WaitFor(() => Screen.Contains("CheckPointInfo(Clone)"), 10f, "the world map on the checkpoint");
            EngineHost.EndDrag();
            Assert.Contains(1, me.Checkpoints);
            Assert.Contains("MapName \"Orchard\"\n          Gold\n            Cost \"30 G.\"", Screen);
            Click(WORLDMAP + "CheckPointInfo/Container/CheckPointInfo(Clone)");
            Click(WORLDMAP + "WarpButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitForScreen("Title \"Orchard\"", 10f);
            Assert.Equal("orchard", Map.cMap.GetMapWorld().Name);
            // The 30 G. price taken from the server's gold leaves 470. The client's status gets
            // the same figure later, which is why that check is a wait and not an assert.
            Assert.Equal(470, me.Gold);
            WaitFor(() => Map.GetPlayerStatus().Gold == 470, 5f, "the gold paid");
        }

        [Fact]
        public void AKilledSlimeDropsAHerbThatThePlayerPicksUp()
        {
            EnterWorld("jk-picker@example.com", "Picker");
            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("Name \"Slime\"");
            // Two press-release cycles of the main action kill the slime. The pauses let each
            // attack land before the next press.
            for (int i = 0; i < 2; i++)
            {
                EngineHost.Press("UI/ShortcutPanel(Clone)/MainActionButton");
                Wait(0.2f);
                EngineHost.Release("UI/ShortcutPanel(Clone)/MainActionButton");
                Wait(0.5f);
            }
            WaitForScreen("PickItemPanel(Clone)", 5f);
            // Herbs (item 2) are summed over all stacks before the pick, so the check afterwards
            // holds whether the herb joins a stack or takes a new slot.
            int herbs = Backend.Store.Find("Picker").Inventory.Where(i => i.ItemId == 2).Sum(i => i.Amount);
            Click("UI/PickItemPanel(Clone)/PickButton");
            WaitForScreen("ItemName \"Herb\"", 5f);
            Assert.Contains("NotificationSlot(Clone)", Screen);
            WaitFor(() => !Screen.Contains("PickItemPanel(Clone)"), 5f, "the herb gone from the ground");
            Assert.Equal(herbs + 1, Backend.Store.Find("Picker").Inventory.Where(i => i.ItemId == 2).Sum(i => i.Amount));
        }

        [Fact]
        public void EquippingAnotherJobsWeaponFromTheBagSwitchesTheJobWithTheBanner()
        {
            EnterWorld("jk-switch@example.com", "Switcher");
            WaitForScreen("Title \"Meadow\"", 5f);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 10f, "the map banner gone");
            Backend.Announce("Quest", "Slimes", -1);   // a quest banner, which turns the main banner's texts transparent
            WaitForScreen("Title \"Quest\"", 5f);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 15f, "the quest banner gone");
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Click("UI/MainMenuPanel(Clone)/ContentMain/EquipmentButton");
            WaitForScreen("EquipmentBoard(Clone)");
            Click("UI/MiniInventoryPanel(Clone)/TapList/Container/Weapon");
            WaitForScreen("Icon <vanguard_sword>");
            // The two clicks on the first bag slot equip the Vanguard sword shown by the tab, and
            // that switches the job.
            Click("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)");
            Click("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)");
            WaitForScreen("Title \"สลับอาชีพเป็น VANGUARD สำเร็จ\"", 5f);
            Assert.Contains("SubTitle \"สลับอาชีพ\"", Screen);
            Assert.Contains("Title \"สลับอาชีพเป็น VANGUARD สำเร็จ\"\n", Screen);   // opaque again: no colour follows the text
            Assert.Equal(Game.GameBundle.DataModel.MMO.JobID.VANGUARD, Map.GetPlayerStatus().Job);
            Assert.Equal(1001, Map.GetEquipment()[(int)Game.GameBundle.DataModel.Player.PlayerEquipmentType.HAND_RIGHT].Id);
            // Back to the wooden sword, then the Vanguard's own weapon again at once: no job switch, so no wait.
            foreach (int itemId in new[] { 3, 1001 })
            {
                Click("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)");
                Click("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)");
                // Polls the right-hand slot until it holds the expected id. After each swap, the
                // weapon just taken off is what the same two clicks on the first slot reach next.
                WaitFor(() => Map.GetEquipment()[(int)Game.GameBundle.DataModel.Player.PlayerEquipmentType.HAND_RIGHT].Id == itemId, 5f, "item " + itemId + " in hand");
            }
            // This text must not appear after the quick back-and-forth swaps.
            Assert.DoesNotContain("ยังไม่สามารถ", Screen);
        }
    }
}
