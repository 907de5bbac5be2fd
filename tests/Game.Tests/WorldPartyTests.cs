/*
 * These end-to-end tests have the local client enter the world while a scripted second account
 * (OtherPlayer) stands nearby. The tests drive the client through its own UI and world pointer,
 * then check two things: the packets that reach the other account, and the text dump in Screen.
 * The other account answers by sending game commands. The helpers run in a fixed order: Tap
 * selects the player and opens the unit menu, ChooseMenu clicks an entry, and FormParty chains
 * both into an accepted invite. The other tests build on that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The party and the unit menu on another player.</summary>
    public class WorldPartyTests : GameTest
    {
        /// <summary>
        /// Path of the container whose child slots are the unit menu's entries, each with a Text
        /// child holding its label.
        /// </summary>
        const string MENU = "UI/UnitMenuPanel(Clone)/Container";

        /// <summary>
        /// Read fresh from the player status on each use, so the lambdas below capture a copy in a
        /// local first.
        /// </summary>
        int Me { get { return Map.GetPlayerStatus().CharId; } }

        /// <summary>A tap on the other player in the world: the world pointer's player selection.</summary>
        internal static void Tap(OtherPlayer other)
        {
            // Assigned inside the wait's condition, so once the wait ends it holds the found unit;
            // it stays null only if the ten seconds run out.
            BaseUnit unit = null;
            WaitFor(() => (unit = Map.cMap.GetMapWorld().GetUnit<Player>(UnitType.PLAYER, other.Id)) != null, 10f, "the other player in the world");
            // Raises the same select event a world tap would, with a one-element list, on the
            // pointer of the local player.
            Map.cMap.GetMapWorld().GetPointer(Map.GetPlayer()).Dispatch(Game.CasualBundle.Components.CombatPointerComponent.EVENT_SELECT_PLAYER, new List<BaseUnit> { unit });
            Wait(Host.STEP);
        }

        /// <summary>The unit menu's entry with the label, clicked.</summary>
        internal static void ChooseMenu(string label)
        {
            WaitForScreen("Text \"" + label + "\"", 5f);
            // Only active slots count, and the label must match exactly; the first match is
            // clicked and ends the search.
            foreach (Transform slot in EngineHost.Find(MENU).transform)
                if (slot.gameObject.activeSelf && slot.Find("Text").GetComponent<UnityEngine.UI.Text>().text == label)
                {
                    EngineHost.Click(slot.gameObject);
                    Wait(Host.STEP);
                    return;
                }
            // The screen dump is appended so a failure shows which entries were there.
            Assert.Fail("no menu entry " + label + "\n" + Screen);
        }

        /// <summary>In the world as the leader with the mate in its party: invite from the unit menu, the mate accepts.</summary>
        void FormParty(OtherPlayer mate, string mateName)
        {
            Tap(mate);
            ChooseMenu("ชวนเข้าปาร์ตี้");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // The id is copied to a local so the polled lambda compares against a fixed value.
            int me = Me;
            // The mate must receive the invite carrying the leader's id and name before it can
            // answer.
            WaitFor(() => mate.Received(new PacketWriter().Byte(2).Int32(me).String16(Map.GetPlayerStatus().Name)), 5f, "the invite on the mate's side");
            Backend.Store.CharacterById(mate.Id).Appearance = Backend.Store.CharacterById(me).Appearance;   // a look as a created character has
            // The accept echoes the same leading byte and the leader's id, with true meaning yes.
            mate.Send(new PacketWriter().Command(Commands.Game("GROUP_ACCEPT")).Byte(2).Int32(me).Bool(true));
            // The mate's name on a party bar shows that the local client took the acceptance.
            WaitForScreen("PlayerName \"" + mateName + "\"", 5f);
        }

        /// <summary>
        /// Root path of the party panel; slot lookups append to it.
        /// </summary>
        const string PARTY = "UI/PartyPanel(Clone)/";

        /// <summary>
        /// Reaches the party panel through the main menu's community button, then the party entry.
        /// </summary>
        void OpenPartyPanel()
        {
            Click("UI/MainMenuPanel(Clone)/ContentMain/CommunityButton");
            Click("UI/CommunityMenuPanel(Clone)/MenuList/PartyButton");
            WaitForScreen("PartyPanel(Clone)", 5f);
        }

        /// <summary>
        /// Forms a party, then checks the bars, the leader mark, both names in the panel and a live
        /// HP update from combat.
        /// </summary>
        [Fact]
        public void APartyInviteFromTheUnitMenuAcceptedShowsThePartyToBoth()
        {
            EnterWorld("jj-lead@example.com", "JjLead");
            using (OtherPlayer mate = new OtherPlayer("jj-mate@example.com", "JjMate"))
            {
                FormParty(mate, "JjMate");
                // IndexOf returns -1 when the bar panel is missing, and Substring then throws,
                // failing the test early.
                string bars = Screen.Substring(Screen.IndexOf("PartyStatusBarPanel(Clone)"));
                Assert.Contains("HP \"100\"", bars);
                Assert.Contains("MP \"50\"", bars);
                // The 200-character window keeps the check to the player's own bar, so a Leader
                // text elsewhere cannot satisfy it.
                Assert.Contains("Leader", Screen.Substring(Screen.IndexOf("PlayerStatusBarPanel(Clone)"), 200));
                WaitFor(() => mate.Received(new PacketWriter().Int32(0).Byte(2).Int32(Me).String16("JjLead")), 5f, "the leader on the mate's side");
                OpenPartyPanel();
                string panel = Screen.Substring(Screen.IndexOf("PartyPanel(Clone)"));
                Assert.Contains("NameText \"JjLead\"", panel);
                Assert.Contains("NameText \"JjMate\"", panel);
                // the mate hits the Slime, which strikes back: the mate's HP bar follows
                mate.Send(new PacketWriter().Command(Commands.Game("ATTACK_COMBO")).Byte(0).Float(0f).Int32(1));
                // Polled, because the HP change arrives through the Slime's counterattack.
                WaitFor(() => Screen.Substring(Screen.IndexOf("PartyStatusBarPanel(Clone)")).Contains("HP \"95\""), 5f, "the mate's HP on its bar");
            }
        }

        /// <summary>
        /// Collects the log while the party forms and fails on any logged exception.
        /// </summary>
        [Fact]
        public void ThePartySlotsLoadTheirLooksWithoutAnExceptionWhileTheMatesLookIsStillDrawn()
        {
            EnterWorld("jj-looks@example.com", "JjLooks");
            using (OtherPlayer mate = new OtherPlayer("jj-looked@example.com", "JjLooked"))
            {
                Assert.DoesNotContain("Exception:", LogOf(() =>
                {
                    FormParty(mate, "JjLooked");   // the slots' looks start while the mate's own is drawn in the world
                    Wait(2f);
                }));
            }
        }

        /// <summary>
        /// The leader hands over the lead, loses the kick entry, then leaves; the party ends on
        /// both sides.
        /// </summary>
        [Fact]
        public void TheLeaderHandsTheLeadOnThenLeavesAndThePartyIsOver()
        {
            EnterWorld("jj-chief@example.com", "JjChief");
            using (OtherPlayer mate = new OtherPlayer("jj-heir@example.com", "JjHeir"))
            {
                FormParty(mate, "JjHeir");
                Tap(mate);
                ChooseMenu("เปลี่ยนหัวหน้า");
                WaitForScreen("AlertPanel(Clone)");
                Click(ALERT_OK);
                // The mate is told its own id is now the leader.
                WaitFor(() => mate.Received(new PacketWriter().Command(ServerPacket.PARTY_UPDATE_LEADER).Int32(mate.Id)), 5f, "the new leader on the mate's side");
                // The local status bar's Leader flag has to clear before the menu is checked
                // again.
                WaitFor(() => !Map.GetPanel<Game.GameBundle.UI.Statusbar.PlayerStatusBarPanel>().Leader, 5f, "the lead gone");
                Tap(mate);
                Assert.DoesNotContain("Text \"ไล่ออก\"", Screen);   // no kick for a member who is not the leader
                // Closes the unit menu so it does not cover the party panel.
                ChooseMenu("ปิด");
                OpenPartyPanel();
                // Every slot named after the local player gets its Leave button clicked; there is
                // no early exit.
                foreach (Transform slot in EngineHost.Find(PARTY + "PlayerList/Container").transform)
                    if (slot.Find("Player/NameText").GetComponent<UnityEngine.UI.Text>().text == "JjChief") EngineHost.Click(slot.Find("LeaveButton").gameObject);
                WaitForScreen("AlertPanel(Clone)");
                Click(ALERT_OK);
                // The end of the party reaches the mate with -1 in place of a member id.
                WaitFor(() => mate.Received(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(2).Int32(-1)), 5f, "the party over on the mate's side");
                WaitFor(() => !Screen.Contains("PlayerName \"JjHeir\""), 5f, "the mate's bar gone");
                Assert.Contains("Text \"ระบบปาร์ตี้\"", Screen);
            }
        }

        /// <summary>
        /// A stale removal for the mate is fed in after the party has ended; the next party must
        /// still count two of four.
        /// </summary>
        [Fact]
        public void ARemovalOfAMemberAfterThePartyIsOverLeavesTheNextPartysCountRight()
        {
            EnterWorld("jj-again@example.com", "JjAgain");
            using (OtherPlayer mate = new OtherPlayer("jj-back@example.com", "JjBack"))
            {
                FormParty(mate, "JjBack");
                // The mate removes itself by sending its own id.
                mate.Send(new PacketWriter().Command(Commands.Game("GROUP_DELETE")).Byte(2).Int32(mate.Id));
                WaitFor(() => !Screen.Contains("PlayerName \"JjBack\""), 5f, "the party over");
                // the mate's removal comes once more, late
                DataBuffer buffer = new DataBuffer(64);
                buffer.Write(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(2).Int32(mate.Id).ToArray());
                WorldEntryTests.GamePackets.Parse(buffer);
                FormParty(mate, "JjBack");
                OpenPartyPanel();
                // Two members out of four: the late removal must not have been subtracted from the
                // new party.
                Assert.Contains("Text \"ปาร์ตี้ของ JjAgain (2/4)\"", Screen);
            }
        }

        /// <summary>
        /// Kills the Slime as a party, then gives the local Need vote priority over the mate's
        /// Greed vote for the item with id 2.
        /// </summary>
        [Fact]
        public void TheSlimesDropGoesToThePartysVoteAndNeedBeatsGreed()
        {
            EnterWorld("jn-needer@example.com", "JnNeeder");
            using (OtherPlayer mate = new OtherPlayer("jn-greeder@example.com", "JnGreeder"))
            {
                FormParty(mate, "JnGreeder");
                // Targets the nearest enemy before attacking.
                Click("UI/SwitchTarget(Clone)");
                WaitForScreen("Name \"Slime\"", 5f);
                // Two press-hold-release cycles of the main action button, 0.2 s held and 0.5 s
                // apart.
                for (int i = 0; i < 2; i++)
                {
                    EngineHost.Press("UI/ShortcutPanel(Clone)/MainActionButton");
                    Wait(0.2f);
                    EngineHost.Release("UI/ShortcutPanel(Clone)/MainActionButton");
                    Wait(0.5f);
                }
                WaitForScreen("ItemNameText \"Herb\"", 10f);
                // The loot panel shows one item out of one.
                Assert.Contains("IndexText \"1/1\"", Screen);
                // The same vote has to be offered to the mate before its answer means anything.
                WaitFor(() => mate.Received(new PacketWriter().Command(ServerPacket.LOOT_ITEM).Int16(2 + 4 + 5).UInt16(1).Int32(15000).Int32(2).Bool(true)), 5f, "the vote on the mate's side");
                mate.Send(new PacketWriter().Command(Commands.Game("LOOT_ITEM")).Byte((int)Game.GameBundle.DataModel.MMO.Loot.GREED).Int32(2));
                Click("UI/PartyLootPanel(Clone)/NeedButton");
                // Checked at once, without a wait: the panel must close as soon as Need is
                // clicked.
                Assert.DoesNotContain("PartyLootPanel(Clone)", Screen);
                Game.GameBundle.DataModel.InventoryManager bag = Map.GetInventoryManager();
                // Scans every main-bag slot; the null-conditional skips empty ones.
                WaitFor(() => Enumerable.Range(0, bag.GetSize(Game.GameBundle.DataModel.InventoryType.MAIN)).Any(i => bag.GetItem(Game.GameBundle.DataModel.InventoryType.MAIN, i)?.Id == 2), 5f, "the herb in the bag");
                // Both inventories are read under the store's lock, so the two checks see one
                // state.
                lock (Backend.Store)
                {
                    Assert.Contains(Backend.Store.Find("JnNeeder").Inventory, i => i.ItemId == 2);
                    Assert.DoesNotContain(Backend.Store.Find("JnGreeder").Inventory, i => i.ItemId == 2);
                }
            }
        }

        /// <summary>
        /// Checks the unit menu's entry order, the tap's effect on the target, and a trade that the
        /// other side accepts.
        /// </summary>
        [Fact]
        public void TheUnitMenuOfATappedPlayerOffersItsActionsAndAsksForATrade()
        {
            EnterWorld("jj-trader@example.com", "JjTrader");
            using (OtherPlayer other = new OtherPlayer("jj-dealer@example.com", "JjDealer"))
            {
                Tap(other);
                string menu = Screen.Substring(Screen.IndexOf("UnitMenuPanel(Clone)"));
                string[] labels = { "ดูข้อมูล", "เพิ่มเพื่อน", "แลกเปลี่ยน", "ชวนเข้าปาร์ตี้", "กระซิบ", "ปิด" };
                // Each label must appear after the one before it in the dumped menu text.
                for (int i = 1; i < labels.Length; i++)
                    Assert.True(menu.IndexOf("Text \"" + labels[i - 1] + "\"") < menu.IndexOf("Text \"" + labels[i] + "\""), labels[i] + " after " + labels[i - 1] + "\n" + menu);
                // The tap also makes that very world unit the current target.
                Assert.Same(Map.GetTarget(), Map.cMap.GetMapWorld().GetUnit<Player>(UnitType.PLAYER, other.Id));
                ChooseMenu("แลกเปลี่ยน");
                Assert.DoesNotContain("UnitMenuPanel(Clone)", Screen);
                int me = Me;
                // The other side must receive the request carrying the requester's name and id.
                WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_REQUEST).Int16(4 + 2 + 8).String16("JjTrader").Int32(me)), 5f, "the trade request on the other side");
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_ACCEPT")).Int32(me));
                WaitForScreen("TradePanel(Clone)", 5f);
                // The open trade panel names the partner.
                Assert.Contains("\"JjDealer\"", Screen.Substring(Screen.IndexOf("TradePanel(Clone)")));
            }
        }
    }
}
