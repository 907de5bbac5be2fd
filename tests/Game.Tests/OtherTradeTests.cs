/*
 * Checks a trade between the game client and a packet-scripted OtherPlayer: opening, offering
 * items and gold, confirming, dealing and ending. The client side is driven through the UI, and
 * the other side by raw TRADE packets, with results checked on the screen, in the packets received
 * and in Backend.Store. AcceptRequestOf has the other side ask and the client accept, so both
 * trade screens are open before the rest of a test runs. Held counts an item in the client's own
 * bag, which can then be compared with the stored character.
 */
using System.Linq;
using Game.GameBundle.DataModel;
using Game.GameBundle.Network;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A trade with another player.</summary>
    public class OtherTradeTests : GameTest
    {
        const string TRADE = "UI/TradePanel(Clone)/";

        /// <summary>How many of the item the game client's bag holds.</summary>
        static int Held(int itemId)
        {
            InventoryManager bag = Map.GetInventoryManager();
            // Every MAIN slot up to GetSize is read. Empty slots come back null, and the ?.
            // comparison drops them before the Sum. For example, stacks of 2 and 3 of the same id
            // give 5.
            return Enumerable.Range(0, bag.GetSize(InventoryType.MAIN)).Select(i => bag.GetItem(InventoryType.MAIN, i)).Where(i => i?.Id == itemId).Sum(i => i.Amount);
        }

        [Fact]
        public void TradeFromTheUnitMenuMovesTheOfferedItemsAndGoldBothWays()
        {
            EnterWorld("kt-seller@example.com", "KtSeller");
            using (OtherPlayer other = new OtherPlayer("kt-buyer@example.com", "KtBuyer"))
            {
                // Gives the other player four herbs (item 2) at bag index 0 for it to offer.
                lock (Backend.Store) Backend.Store.CharacterById(other.Id).Inventory.Add(new Item { Index = 0, ItemId = 2, Type = (int)Game.GameBundle.DataModel.Item.ItemType.MATERIAL, Amount = 4 });
                // The trade entry of the other unit's menu sends TRADE_REQUEST, and the other side
                // then accepts by naming the client's character id.
                WorldPartyTests.Tap(other);
                WorldPartyTests.ChooseMenu("แลกเปลี่ยน");
                int me = Map.GetPlayerStatus().CharId;
                WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_REQUEST)), 5f, "the request");
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_ACCEPT")).Int32(me));
                WaitForScreen("TradePanel(Clone)", 5f);
                GameObject potion = Map.GetPanel<Game.GameBundle.UI.Inventory.MiniInventoryPanel>().GetInventorySlot(0).Object;
                for (int i = 0; i < 2; i++) { EngineHost.Click(potion); Wait(Host.STEP); }   // a double tap
                WaitForScreen("TradeAmountPanel(Clone)", 5f);
                // Two Plus clicks raise the amount from 1 to 3 potions.
                Click("UI/TradeAmountPanel(Clone)/PlusButton");
                Click("UI/TradeAmountPanel(Clone)/PlusButton");
                Click("UI/TradeAmountPanel(Clone)/OkButton");
                Type(TRADE + "MyPlayer/Money/InputField", "9999");   // capped to the 500 held
                WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_UPDATE_GOLD).Int32(500)), 5f, "the capped gold on the other side");
                // The other side offers two herbs and 50 gold in a single send.
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_UPDATE_SLOT")).Int16(0).Int16(0).Int16(2)
                    .Command(Commands.Game("TRADE_UPDATE_GOLD")).Int32(50));
                WaitForScreen("InputField [50]", 5f);
                // The first slot of the other side's offer opens its item detail.
                EngineHost.Click(EngineHost.Find(TRADE + "OtherPlayer/SlotList").transform.GetChild(0).gameObject);
                WaitForScreen("Name \"Herb\"", 5f);
                // Both sides must be ready before the Ready button completes the trade: the client
                // toggles, the other side sends TRADE_CONFIRM, and only then does the button
                // appear.
                Click(TRADE + "MyPlayer/ReadyToggle");
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_CONFIRM")).Bool(true));
                WaitForScreen("TradeState\n      Ready", 5f);
                Click(TRADE + "TradeState/Ready");
                // The TRADE_DEAL length 10 is the Int32 gold (4), the Int16 entry count (2), and
                // one entry of two Int16 fields (4).
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_DEAL")).Int16(10).Int32(50).Int16(1).Int16(0).Int16(2));
                WaitFor(() => !Screen.Contains("TradePanel(Clone)"), 5f, "the trade closed");
                // The client had 5 potions, 3 herbs and 500 gold. It gave 3 potions and all 500
                // gold and got 2 herbs and 50 gold, which leaves 2, 5 and 50.
                Assert.Equal(new[] { 2, 5, 50 }, new[] { Held(1), Held(2), Map.GetPlayerStatus().Gold });
                // The other side's 500 gold, less 50 and plus 500, is 950, followed by TRADE_END
                // false.
                Assert.True(other.Received(new PacketWriter().Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)Game.GameBundle.DataModel.MMO.StatusID.GOLD).Int32(950)
                    .Command(ServerPacket.TRADE_END).Bool(false)));
                lock (Backend.Store)
                {
                    Character seller = Backend.Store.Find("KtSeller"), buyer = Backend.Store.Find("KtBuyer");
                    Assert.Equal(new[] { 2, 5, 50 }, new[] { seller.Inventory.Single(i => i.ItemId == 1).Amount, seller.Inventory.Single(i => i.ItemId == 2).Amount, seller.Gold });
                    // The other side now has 3 potions, 4 - 2 = 2 herbs and 950 gold.
                    Assert.Equal(new[] { 3, 2, 950 }, new[] { buyer.Inventory.Single(i => i.ItemId == 1).Amount, buyer.Inventory.Single(i => i.ItemId == 2).Amount, buyer.Gold });
                }
            }
        }

        /// <summary>The other's request, answered Yes on the game client: both trade screens open.</summary>
        void AcceptRequestOf(OtherPlayer other, string me)
        {
            // The request names the client's character id. The alert shows the asker's stored
            // name, and the accept sent back carries the client's name as a length-prefixed
            // String16.
            other.Send(new PacketWriter().Command(Commands.Game("TRADE_REQUEST")).Int32(Map.GetPlayerStatus().CharId));
            WaitForScreen("ผู้เล่น " + Backend.Store.CharacterById(other.Id).Name + " ต้องการแลกเปลี่ยนกับคุณ", 5f);
            Click(ALERT_OK);
            WaitForScreen("TradePanel(Clone)", 5f);
            WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_ACCEPT).BeginLength().String16(me).EndLength()), 5f, "the accept on the other side");
        }

        [Fact]
        public void CancellingOnEitherSideEndsTheTradeOnBoth()
        {
            EnterWorld("kt-closer@example.com", "KtCloser");
            using (OtherPlayer other = new OtherPlayer("kt-asker@example.com", "KtAsker"))
            {
                Wait(1f);
                AcceptRequestOf(other, "KtCloser");
                // The client closing the trade ends it on the other side with TRADE_END true.
                Click("UI/TradeMenuPanel(Clone)/CloseButton");
                Assert.DoesNotContain("TradePanel(Clone)", Screen);
                WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_END).Bool(true)), 5f, "the end on the other side");

                // A second round on the same pair shows that a new trade can open after the first
                // one ended.
                AcceptRequestOf(other, "KtCloser");
                // A TRADE_END sent by the other side closes the client's panel and shows the
                // cancel notice.
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_END")));
                WaitForScreen("ผู้เล่นอีกฝ่ายยกเลิกการแลกเปลี่ยน", 5f);
                Assert.DoesNotContain("TradePanel(Clone)", Screen);
            }
        }

        [Fact]
        public void AfterADeclinedRequestTheOneWhoDeclinedCanAskForATrade()
        {
            EnterWorld("kt-decliner@example.com", "KtDecliner");
            using (OtherPlayer other = new OtherPlayer("kt-pusher@example.com", "KtPusher"))
            {
                Wait(1f);
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_REQUEST")).Int32(Map.GetPlayerStatus().CharId));
                WaitForScreen("ผู้เล่น KtPusher ต้องการแลกเปลี่ยนกับคุณ", 5f);
                // The alert's Cancel declines the request, so no trade panel opens.
                Click("UILoading/AlertPanel(Clone)/ButtonGroup/Cancel/Button");
                Assert.DoesNotContain("TradePanel(Clone)", Screen);
                WorldPartyTests.Tap(other);
                WorldPartyTests.ChooseMenu("แลกเปลี่ยน");
                int me = Map.GetPlayerStatus().CharId;
                // The client's new request carries its name and character id inside a length
                // prefix.
                WaitFor(() => other.Received(new PacketWriter().Command(ServerPacket.TRADE_REQUEST).BeginLength().String16("KtDecliner").Int32(me).EndLength()), 5f, "the new request on the other side");
            }
        }

        [Fact]
        public void ADealSentBeforeConfirmingMovesNothing()
        {
            EnterWorld("kt-waiter@example.com", "KtWaiter");
            using (OtherPlayer other = new OtherPlayer("kt-hasty@example.com", "KtHasty"))
            {
                Wait(1f);
                AcceptRequestOf(other, "KtWaiter");
                // The client offers 100 gold and toggles ready.
                Type(TRADE + "MyPlayer/Money/InputField", "100");
                Click(TRADE + "MyPlayer/ReadyToggle");
                // The deal (length 6: zero gold and zero entries) comes before the other side's
                // confirm.
                other.Send(new PacketWriter().Command(Commands.Game("TRADE_DEAL")).Int16(6).Int32(0).Int16(0)
                    .Command(Commands.Game("TRADE_CONFIRM")).Bool(true));
                WaitForScreen("TradeState\n      Ready", 5f);
                Click(TRADE + "TradeState/Ready");
                Wait(1f);
                // After Ready the state stays at Wait, and neither side's 500 gold moves.
                Assert.Contains("TradeState\n      Wait", Screen);
                Assert.Equal(500, Map.GetPlayerStatus().Gold);
                lock (Backend.Store) Assert.Equal(500, Backend.Store.Find("KtHasty").Gold);
            }
        }
    }
}
