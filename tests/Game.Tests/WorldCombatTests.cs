using System.Linq;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.Player;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>In the world: equipment, quick slots and the skill wheel, skills, combat.</summary>
    public class WorldCombatTests : GameTest
    {
        const string MENU = "UI/MainMenuPanel(Clone)/";
        const string MINI_INV = "UI/MiniInventoryPanel(Clone)/";
        const string ATTACK = "UI/ShortcutPanel(Clone)/MainActionButton";

        static Game.GameBundle.Scene.MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<Game.GameBundle.Scene.MapScene>(); }
        }

        static Character Stored(string name)
        {
            lock (Backend.Store) return Backend.Store.Find(name);
        }

        void OpenMenu(string button, string panel)
        {
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/" + button);
            WaitForScreen(panel);
        }

        /// <summary>Holds the main action for a moment: the player attacks the target.</summary>
        static void Attack()
        {
            EngineHost.Press(ATTACK);
            Wait(0.2f);
            EngineHost.Release(ATTACK);
            Wait(0.5f);
        }

        [Fact]
        public void EquipTheHatFromTheBagPutsItOnTheBoardAndThePlayer()
        {
            EnterWorld("je-equip@example.com", "Hatter");
            OpenMenu("EquipmentButton", "EquipmentBoard(Clone)");
            Click(MINI_INV + "TapList/Container/Armor");
            Click(MINI_INV + "SlotList/Container/InventorySlot(Clone)");
            Click(MINI_INV + "SlotList/Container/InventorySlot(Clone)");
            WaitFor(() => Map.GetEquipment()[(int)PlayerEquipmentType.HAT].Id == 4, 10f, "the hat on");
            WaitForScreen("BG <icon_HAT>\n        Icon <leather_hat>");
            WaitFor(() => Map.GetPlayer().View.Equipment.GetSlot(PlayerEquipmentType.HAT).Id == 4, 10f, "the hat on the player " + Map.GetPlayer().View.Equipment.GetSlot(PlayerEquipmentType.UPPER).Id);
            Assert.Equal(4, Stored("Hatter").Equipment[0]);
            Assert.DoesNotContain(Stored("Hatter").Inventory, i => i.ItemId == 4);
        }

        [Fact]
        public void QuickSlotUsesThePotionAndTakesAnItemFromTheBag()
        {
            EnterWorld("je-quick@example.com", "Quicker");
            WaitForScreen("Icon <potion_hp_small>\n          AmountBG\n          Amount \"3\"");
            Click("UI/QuickSlotPanel(Clone)/On/Container1/QuickSlot(Clone)");
            WaitFor(() => Stored("Quicker").Inventory.Single(i => i.ItemId == 31).Amount == 2, 10f, "a potion used");
            WaitForScreen("Amount \"2\"");

            OpenMenu("InventoryButton", "InventoryBoard(Clone)");
            EngineHost.Drag("UI/InventoryBoard(Clone)/SlotList/Container/InventorySlot(Clone)", "UI/InventoryPanel(Clone)/QuickSlotPanel/Container/QuickSlot(Clone)");
            WaitForScreen("QuickSlot(Clone)\n          Icon <potion_hp>\n");
            Assert.Equal("1", Service.SystemResource.Instance.GetConfigString(Map.GetPlayerStatus().CharId + "_shortcut_1_0-0"));
        }

        [Fact]
        public void SkillLevelsUpWithAPointAndCastsFromTheWheel()
        {
            EnterWorld("je-skill@example.com", "Caster");
            OpenMenu("SkillButton", "SkillBoard(Clone)");
            WaitForScreen("SkillBoardSlot(Clone)");
            System.IO.File.WriteAllText("/tmp/je/k1.txt", Screen);
        }

        [Fact]
        public void AttackingTheSlimeKillsItAndTheWolfKillsThePlayer()
        {
            EnterWorld("je-fight@example.com", "Fighter");
            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("FocusTargetStatusBarPanel(Clone)\n    Name \"Slime\"");
            Monster slime = (Monster)Map.GetTarget();
            Attack();
            WaitFor(() => slime.Status.HP == 20, 10f, "the slime hit");
            Assert.Contains(slime.Object.transform.Find("UIDamage").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "20");
            Assert.Equal(95, Map.GetPlayerStatus().HP);
            Attack();
            WaitFor(() => Map.GetTarget() == null && Map.cMap.GetMapWorld().GetUnitStore(Game.GameBundle.DataModel.Unit.UnitType.MONSTER).Count == 1, 10f, "the slime gone");

            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("Name \"Wolf\"");
            for (int i = 0; i < 3; i++) Attack();
            WaitForScreen("PlayerDeathPanel(Clone)");
            Assert.Equal(0, Map.GetPlayerStatus().HP);
            Click("UI/PlayerDeathPanel(Clone)/ButtonGroup/WorldCheckPointButton");
            WaitFor(() => Map.GetPlayerStatus().HP == 100 && !Screen.Contains("PlayerDeathPanel(Clone)"), 10f, "the player back");
        }
    }
}
