/*
 * Plays through world features after EnterWorld: equipping and removing items, the potion quick
 * slot, levelling a skill and casting it from the wheel, fighting, reviving, and the stat and
 * skill detail panels. Each test acts only through UI clicks, drags and the attack button. It then
 * checks up to three views that must agree: the Screen text dump, the client's state through Map,
 * and the character the backend saved, read with Stored. Each test logs in with its own account
 * and character name, so its store lookups read only its own character.
 */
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

        /// <summary>
        /// Reads a saved character by name while holding the store object's lock, so the lookup
        /// never runs alongside other code that locks the same store.
        /// </summary>
        static Character Stored(string name)
        {
            lock (Backend.Store) return Backend.Store.Find(name);
        }

        /// <summary>
        /// SwitchButton opens the main menu, the named button opens its board, and the wait lasts
        /// until the panel's name is in the Screen dump.
        /// </summary>
        void OpenMenu(string button, string panel)
        {
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/" + button);
            WaitForScreen(panel);
        }

        /// <summary>Holds the main action for a moment: the player attacks the target.</summary>
        static void Attack()
        {
            // Press and release are separate calls: the button is held for 0.2 s, then 0.5 s is
            // left for the attack to play out.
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
            // The Armor tab lists the hat. The first click on its slot only selects it, as the
            // compare test shows, and the second equips it.
            Click(MINI_INV + "TapList/Container/Armor");
            Click(MINI_INV + "SlotList/Container/InventorySlot(Clone)");
            Click(MINI_INV + "SlotList/Container/InventorySlot(Clone)");
            // Item 4 is the hat. The test waits for it in the map's HAT slot, then for the board's
            // icon, then for the player's view.
            WaitFor(() => Map.GetEquipment()[(int)PlayerEquipmentType.HAT].Id == 4, 10f, "the hat on");
            WaitForScreen("BG <icon_HAT>\n        Icon <leather_hat>");
            WaitFor(() => Map.GetPlayer().View.Equipment.GetSlot(PlayerEquipmentType.HAT).Id == 4, 10f, "the hat on the player");
            // The backend must have saved the hat as equipment index 0 and taken it out of the
            // bag.
            Assert.Equal(4, Stored("Hatter").Equipment[0]);
            Assert.DoesNotContain(Stored("Hatter").Inventory, i => i.ItemId == 4);
            // The second entry of the equipment menu list opens the status board.
            EngineHost.Click(EngineHost.Find("UI/EquipmentPanel(Clone)/MenuList/Container").transform.GetChild(1).gameObject);
            WaitForScreen("StatusBoard(Clone)");
            // The search starts at StatusBoard, so the matched Def value of 3 is the one on that
            // board.
            Assert.Contains("Def\n          Value \"3\"", Screen.Substring(Screen.IndexOf("StatusBoard(Clone)")));
        }

        [Fact]
        public void QuickSlotUsesThePotionAndTakesAnItemFromTheBag()
        {
            EnterWorld("je-quick@example.com", "Quicker");
            // The quick slot starts with 3 small HP potions.
            WaitForScreen("Icon <potion_hp_small>\n          AmountBG\n          Amount \"3\"");
            Click("UI/QuickSlotPanel(Clone)/On/Container1/QuickSlot(Clone)");
            // Item 31 is the potion; one use must bring the saved amount from 3 to 2.
            WaitFor(() => Stored("Quicker").Inventory.Single(i => i.ItemId == 31).Amount == 2, 10f, "a potion used");
            WaitForScreen("Amount \"2\"");
            Wait(0.1f);   // the cooldown shows from the next frame
            Click("UI/QuickSlotPanel(Clone)/On/Container1/QuickSlot(Clone)");
            // A second use straight away must show this alert instead of using another potion.
            WaitForScreen("ไอเทมคลูดาวน์");

            OpenMenu("InventoryButton", "InventoryBoard(Clone)");
            // Dragging the first bag slot onto the quick slot panel puts that item there and saves
            // it under the character's shortcut key.
            EngineHost.Drag("UI/InventoryBoard(Clone)/SlotList/Container/InventorySlot(Clone)", "UI/InventoryPanel(Clone)/QuickSlotPanel/Container/QuickSlot(Clone)");
            WaitForScreen("QuickSlot(Clone)\n          Icon <potion_hp>\n");
            // The key is the character id plus "_shortcut_1_0-0", and its saved value must be "1".
            Assert.Equal("1", Service.SystemResource.Instance.GetConfigString(Map.GetPlayerStatus().CharId + "_shortcut_1_0-0"));
        }

        [Fact]
        public void SkillLevelsUpWithAPointAndCastsFromTheWheel()
        {
            EnterWorld("je-skill@example.com", "Caster");
            OpenMenu("SkillButton", "SkillBoard(Clone)");
            // The skill starts at LV.1; clicking its toggle opens the detail, which lists the
            // level-2 entry.
            WaitForScreen("NameText \"Skill TRA001\"\n          LevelText \"LV.1\"");
            Click("UI/SkillBoard(Clone)/SkillSlot/Board/SkillBoardSlot(Clone)/Toggle");
            WaitForScreen("SkillName \"Skill TRA001 2\"");
            // Spending a point goes through a confirmation alert before the board shows LV.2.
            Click("UI/SkillBoard(Clone)/SkillPoint/UpSkillButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitForScreen("NameText \"Skill TRA001\"\n          LevelText \"LV.2\"");
            Assert.Contains("ValueText \"2\"", Screen);
            // After the upgrade the backend's saved JobPoint must read 2.
            Assert.Equal(2, Stored("Caster").JobPoint);

            // The shortcut tab: the skill goes onto the wheel's first slot and is saved for the character.
            EngineHost.Click(EngineHost.Find("UI/SkillPanel(Clone)/ClassList/Container").transform.GetChild(1).gameObject);
            WaitForScreen("AssignSkillSlot(Clone)");
            EngineHost.Drag("UI/AssignSkillPanel(Clone)/SkillList/Container/AssignSkillSlot(Clone)", "UI/AssignSkillPanel(Clone)/SkillWheel/Preset1/ShortcutSlot(Clone)");
            Click("UI/SkillPanel(Clone)/CloseButton");
            // Closing the skill panel must also remove the shortcut panel and the menu background.
            foreach (string panel in new[] { "SkillPanel(Clone)", "AssignSkillPanel(Clone)", "MenuBackgroundPanel(Clone)" }) Assert.DoesNotContain(panel, Screen);
            // The wheel's first slot is saved under "_shortcut_2_0_0-0"; spaces are removed before
            // comparing the value with "0,0,0,0".
            Assert.Equal("0,0,0,0", Service.SystemResource.Instance.GetConfigString(Map.GetPlayerStatus().CharId + "_shortcut_2_0_0-0").Replace(" ", ""));

            // The first SwitchTarget selects the slime, and its reference is kept so its HP can be
            // read later.
            Click("UI/SwitchTarget(Clone)");
            Monster slime = (Monster)Map.GetTarget();
            Click("UI/ShortcutPanel(Clone)/SkillWheel/Preset1/ShortcutSlot(Clone)");
            // The wheel slot starts a cast. The map must go through CAST and back to IDLE with the
            // slime at 10 HP, and then slot (0, 0) must show its cooldown.
            WaitFor(() => Map.State == Game.GameBundle.Scene.ActionState.CAST, 5f, "the cast");
            WaitFor(() => slime.Status.HP == 10 && Map.State == Game.GameBundle.Scene.ActionState.IDLE, 10f, "the skill's hit");
            WaitFor(() => Map.GetPanel<Game.GameBundle.UI.Shortcut.ShortcutPanel>().GetSlot(0, 0).IsCooldown, 5f, "the skill's cooldown on the wheel");
        }

        [Fact]
        public void AttackingTheSlimeKillsItAndTheWolfKillsThePlayer()
        {
            EnterWorld("je-fight@example.com", "Fighter");
            Click("UI/SwitchTarget(Clone)");
            // The first target is the slime, whose name appears in the focus target bar.
            WaitForScreen("FocusTargetStatusBarPanel(Clone)\n    Name \"Slime\"");
            Monster slime = (Monster)Map.GetTarget();
            Attack();
            // One attack leaves the slime at 20 HP and shows "20" in its UIDamage text; the player
            // is at 95 HP afterwards.
            WaitFor(() => slime.Status.HP == 20, 10f, "the slime hit");
            Assert.Contains(slime.Object.transform.Find("UIDamage").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "20");
            Assert.Equal(95, Map.GetPlayerStatus().HP);
            Attack();
            // The second attack kills it: no target remains and one monster is left on the map.
            WaitFor(() => Map.GetTarget() == null && Map.cMap.GetMapWorld().GetUnitStore(Game.GameBundle.DataModel.Unit.UnitType.MONSTER).Count == 1, 10f, "the slime gone");

            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("Name \"Wolf\"");
            // Three attacks on the wolf end with the player dead at 0 HP.
            for (int i = 0; i < 3; i++) Attack();
            WaitForScreen("PlayerDeathPanel(Clone)");
            Assert.Equal(0, Map.GetPlayerStatus().HP);
            // The checkpoint button brings the player back at 100 HP and closes the death panel.
            Click("UI/PlayerDeathPanel(Clone)/ButtonGroup/WorldCheckPointButton");
            WaitFor(() => Map.GetPlayerStatus().HP == 100 && !Screen.Contains("PlayerDeathPanel(Clone)"), 10f, "the player back");
        }

        [Fact]
        public void DoubleTapOnTheBoardTakesTheShirtOffIntoTheBag()
        {
            EnterWorld("je-unequip@example.com", "Undress");
            OpenMenu("EquipmentButton", "EquipmentBoard(Clone)");
            // Board slots are children of EquipmentSlotList in PlayerEquipmentType order, so the
            // UPPER value picks the shirt's slot.
            GameObject upper = EngineHost.Find("UI/EquipmentBoard(Clone)/EquipmentSlotList").transform.GetChild((int)PlayerEquipmentType.UPPER).gameObject;
            // Two clicks 0.05 s apart make the double tap.
            EngineHost.Click(upper);
            Wait(0.05f);
            EngineHost.Click(upper);
            WaitFor(() => Map.GetEquipment()[(int)PlayerEquipmentType.UPPER].Id == 0, 10f, "the shirt off");
            WaitForScreen("BG <icon_UPPER>\n        Icon\n");
            // The shirt, item 6002, must be back in the saved bag, marked with the UPPER equip
            // mask.
            Assert.Contains(Stored("Undress").Inventory, i => i.ItemId == 6002 && i.EquipMask == (int)PlayerEquipmentTypeMask.UPPER);
            WaitFor(() => Map.GetPlayer().View.Equipment.GetSlot(PlayerEquipmentType.UPPER).Id == 0, 10f, "the shirt off the player");
        }

        [Fact]
        public void ReviveWithCrystalCostsTheCrystalAndClosesTheDeathPanel()
        {
            EnterWorld("je-revive@example.com", "Phoenix");
            Click("UI/SwitchTarget(Clone)");
            // The second SwitchTarget moves the target from the slime to the wolf.
            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("Name \"Wolf\"");
            for (int i = 0; i < 3; i++) Attack();
            WaitForScreen("PlayerDeathPanel(Clone)");
            // The death panel shows a revive price of 10.
            Assert.Contains("Value \"10\"", Screen);
            Click("UI/PlayerDeathPanel(Clone)/ButtonGroup/ReviveButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // After confirming, HP must be back at 100 and the account's crystals at 90: the 10
            // shown on the panel has been taken off.
            WaitFor(() => Map.GetPlayerStatus().HP == 100 && Map.GetAccount().Crystal == 90, 10f, "revived for 10 crystal");
            Assert.DoesNotContain("PlayerDeathPanel(Clone)", Screen);
            Assert.Contains("CrystalValue \"90\"", Screen);
        }

        [Fact]
        public void TheHatInTheBagShowsTheDefenceBeforeAndAfterWearingIt()
        {
            EnterWorld("jm-compare@example.com", "JmComparer");
            OpenMenu("EquipmentButton", "EquipmentBoard(Clone)");
            Click(MINI_INV + "TapList/Container/Armor");
            // A single click only selects the hat, so the comparison appears without equipping it.
            Click(MINI_INV + "SlotList/Container/InventorySlot(Clone)");
            // The hat's DEF of 3 appears in green as the value the player would have after wearing
            // it.
            WaitForScreen("DEF \"<color=#00FF00FF>3</color>\"");
            string stats = Screen.Substring(Screen.IndexOf("MiniStatBoard"));
            // In MiniStatBoard the current DEF is still 0, and ATK shows 5 in white.
            Assert.Contains("\n        DEF\n          Value \"0\"", stats);
            Assert.Contains(" ATK \"<color=#FFFFFFFF>5</color>\"", stats);
            Assert.Contains("Status1 <Icon_DEF>\n        Title \"ป้องกัน\"\n        Point \"3\"", Screen);
            // The HAT slot is still 0, so nothing was equipped.
            Assert.Equal(0, Map.GetEquipment()[(int)PlayerEquipmentType.HAT].Id);
        }

        [Fact]
        public void TheSkillDetailShowsTheSkillsNameLevelAndInfoOfTheDataSet()
        {
            EnterWorld("jm-skillinfo@example.com", "JmSage");
            OpenMenu("SkillButton", "SkillBoard(Clone)");
            WaitForScreen("NameText \"Skill TRA001\"");
            Click("UI/SkillBoard(Clone)/SkillSlot/Board/SkillBoardSlot(Clone)/Toggle");
            WaitForScreen("DescriptionSkillPanel(Clone)\n    Icon");
            // Only text after the detail panel's name is searched, so names on the board itself
            // cannot satisfy the checks.
            string detail = Screen.Substring(Screen.IndexOf("DescriptionSkillPanel(Clone)"));
            // At level 1 the first star is active and the second inactive. Levels 1 and 2 are
            // listed with their 10 and 20 damage descriptions.
            foreach (string shown in new[] { "Name \"Skill TRA001\"", "ShortDescription \"Skill TRA001 1 hit\"", "Type <Skill_Type_Active>",
                "1 <Icon_Star_Active>\n      2 <Icon_Star_Inactive>", "SkillName \"Skill TRA001 1\"", "Description \"Strikes the target for 10 damage.\"",
                "SkillName \"Skill TRA001 2\"", "Description \"Strikes the target for 20 damage.\"" })
                Assert.Contains(shown, detail);
        }

        [Fact]
        public void AtLevelFourTheSkillDetailShowsNoneOfTheFirstThreeLevelsChoices()
        {
            EnterWorld("jm-skillfour@example.com", "JmFourth");
            OpenMenu("SkillButton", "SkillBoard(Clone)");
            WaitForScreen("NameText \"Skill TRA001\"");
            Click("UI/SkillBoard(Clone)/SkillSlot/Board/SkillBoardSlot(Clone)/Toggle");
            WaitForScreen("SkillName \"Skill TRA001 2\"");
            // Three upgrades, each confirmed through the alert, take the skill from LV.2 to LV.4.
            for (int level = 2; level <= 4; level++)
            {
                Click("UI/SkillBoard(Clone)/SkillPoint/UpSkillButton");
                WaitForScreen("AlertPanel(Clone)");
                Click(ALERT_OK);
                WaitForScreen("NameText \"Skill TRA001\"\n          LevelText \"LV." + level + "\"");
            }
            // The toggle is clicked twice before the test waits for the level-5 entry in the
            // detail.
            Click("UI/SkillBoard(Clone)/SkillSlot/Board/SkillBoardSlot(Clone)/Toggle");
            Click("UI/SkillBoard(Clone)/SkillSlot/Board/SkillBoardSlot(Clone)/Toggle");
            WaitForScreen("SkillName \"Skill TRA001 5\"");
            string detail = Screen.Substring(Screen.IndexOf("DescriptionSkillPanel(Clone)"));
            // At level four both texts are empty where the value goes: two spaces before "hit",
            // and nothing between "for" and "damage". No "10,20,30" list appears either.
            Assert.Contains("ShortDescription \"Skill TRA001  hit\"", detail);
            Assert.Contains("Description \"Strikes the target for  damage.\"", detail);
            Assert.DoesNotContain("10,20,30", detail);
        }
    }
}
