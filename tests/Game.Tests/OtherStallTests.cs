/*
 * Drives the game client and a second, packet-scripted player through the street stall against the
 * test backend. Each test checks what shows on screen, the Stall unit's state, the packets the
 * other side receives, and the characters in Backend.Store. The helpers build on each other:
 * StallUnit waits for a spot's unit, Tap touches that unit where it stands, and ClaimSpot taps the
 * spot and uses the first listed ticket, leaving the stocking panels open. ClaimSpot only works
 * after EnterWorld, with a ticket (item 12) in the bag. Most reads and writes of stored characters
 * are made inside lock (Backend.Store).
 */
using System.Linq;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using Game.OtherBundle.DataModel.Stall;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The street stall (a ticket on a stall spot, stocking, the sign, visitors buying, liking and chatting, revenue, closing).</summary>
    public class OtherStallTests : GameTest
    {
        /// <summary>
        /// Path prefixes of the cloned stall panels end in '/' so that child names can be appended.
        /// ASSIGN.TrimEnd('/') gives the panel itself as a drop target.
        /// </summary>
        const string MENU = "UI/StallCreateMenuPanel(Clone)/";
        const string ASSIGN = "UI/StallAssignItemPanel(Clone)/";
        const string SHOP = "UI/StallMenuPanel(Clone)/";
        const string OWNER = "UI/StallOwnerPanel(Clone)/";

        /// <summary>
        /// Polls the map world for up to 10 seconds until a STALL unit with this id exists. The
        /// assignment inside the lambda keeps the lookup that succeeded, so that lookup is the one
        /// returned.
        /// </summary>
        static Stall StallUnit(int id)
        {
            Stall stall = null;
            WaitFor(() => (stall = Map.cMap.GetMapWorld().GetUnit<Stall>(UnitType.STALL, id)) != null, 10f, "the stall spot " + id);
            return stall;
        }

        /// <summary>A tap on the stall spot where the screen shows it (finger down, up, lifted).</summary>
        static void Tap(int id)
        {
            // Began, Ended and then Canceled are sent at the same world point with 0.1 s between
            // them, so the finger never moves between down and lift.
            Vector3 at = StallUnit(id).Position;
            EngineHost.Touch(at, TouchPhase.Began);
            Wait(0.1f);
            EngineHost.Touch(at, TouchPhase.Ended);
            Wait(0.1f);
            EngineHost.Touch(at, TouchPhase.Canceled);
            Wait(0.1f);
        }

        /// <summary>The n-th shown child of the object at the path.</summary>
        static GameObject Nth(string path, int n)
        {
            // Only children with activeSelf count, so hidden entries are skipped. n is zero-based,
            // and ElementAt throws if fewer than n + 1 children are shown.
            return EngineHost.Find(path).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ElementAt(n);
        }

        static string SignText(Stall stall)
        {
            // Walks the sign board's "Board" and then its "Text" child and reads the UI Text
            // component, which holds the title the owner gave.
            return Child(Child(stall.GetSignBoard.Object, "Board"), "Text").GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>From the world: a tap on the spot, the ticket picked and used; ends on the stocking step.</summary>
        static void ClaimSpot(int id)
        {
            // Tap opens the spot panel, then the first shown ticket is picked and used. Waiting
            // for the item list panel makes sure the stocking step is really open before the
            // caller drags items.
            Tap(id);
            WaitForScreen("Text \"พื้นที่ให้เช่า\"", 5f);
            EngineHost.Click(Nth("UI/StallTicketListPanel(Clone)/TicketList/Container", 0));
            Wait(Host.STEP);
            Click("UI/StallTicketPanel(Clone)/UseButton");
            WaitForScreen("StallAssignItemListPanel(Clone)", 5f);
        }

        [Fact]
        public void AStallIsOpenedSoldFromCollectedAndClosed()
        {
            // The owner plays on the game client, while the buyer is an OtherPlayer whose
            // connection the using block closes at the end.
            EnterWorld("st-owner@example.com", "StOwner");
            using (OtherPlayer buyer = new OtherPlayer("st-buyer@example.com", "StBuyer"))
            {
                // The buyer must be a unit in the same world before the stall opens, otherwise it
                // would miss the skin and title broadcasts checked below.
                WaitFor(() => Map.cMap.GetMapWorld().HasUnit(UnitType.PLAYER, buyer.Id), 10f, "the buyer in the world");
                ClaimSpot(1);
                // two of the five red potions for 120 in the first slot, then the name
                Click("UI/StallAssignItemListPanel(Clone)/Container/StallAssignItemSlot(Clone)/AssignButton");
                // The first bag slot (red potions) is dropped onto the assign panel. A single Plus
                // click raises the amount from 1 to 2.
                EngineHost.Drag("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)", ASSIGN.TrimEnd('/'));
                Wait(Host.STEP);
                Click(ASSIGN + "Amount/PlusButton");
                Type(ASSIGN + "Price/PriceInputField", "120");
                Click(ASSIGN + "OkButton");
                // The second shown entry of the create menu leads to the naming panel.
                EngineHost.Click(Nth(MENU + "MenuList/Container", 1));
                Wait(Host.STEP);
                Type("UI/StallAssignNamePanel(Clone)/StallNameInputField", "Potions");
                Type("UI/StallAssignNamePanel(Clone)/StallDetailInputField", "Fresh today");
                Click("UI/StallAssignNamePanel(Clone)/OkButton");
                WaitForScreen("ตั้งร้านสำเร็จแล้ว !!", 5f);
                Click(ALERT_OK);
                Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
                Stall stall = StallUnit(1);
                // The sign only counts as up once the unit reaches OPENED, and only then is its
                // text read.
                WaitFor(() => stall.State == StallState.OPENED, 5f, "the sign up");
                Assert.Equal("Potions", SignText(stall));
                // The expected bytes are STALL_SKIN for spot 1 with skin 1, then STALL_TITLE with
                // length 4 + 2 + 7: the Int32 spot id, plus the String16 "Potions" (2 length bytes
                // and 7 characters).
                WaitFor(() => buyer.Received(new PacketWriter().Command(ServerPacket.STALL_SKIN).Int32(1).Int32(1)
                    .Command(ServerPacket.STALL_TITLE).Int16(4 + 2 + 7).Int32(1).String16("Potions")), 5f, "the sign on the buyer's side");
                Character owner = Backend.Store.Find("StOwner");
                lock (Backend.Store)
                {
                    Assert.Equal(3, owner.Inventory.Single(i => i.ItemId == 1).Amount);   // two red potions and the ticket went to the stall
                    // The ticket (item 12) is gone from the owner's bag once the stall is open.
                    Assert.DoesNotContain(owner.Inventory, i => i.ItemId == 12);
                }
                // the owner at its stall: the buyer views, buys, likes and chats
                EngineHost.Click(Child(stall.GetSignBoard.Object, "Board"));
                WaitForScreen("StallMenuPanel(Clone)", 5f);
                Assert.Contains("BuyButton\n            Text \"120\"", Screen);
                // The packets are chained in one send: view spot 1, buy lot 0, like it, and chat.
                // The chat length 4 + 2 + 5 is the Int32 spot id plus String16 "hello".
                buyer.Send(new PacketWriter().Command(Commands.Game("STALL_INFO")).Int32(1)
                    .Command(Commands.Game("STALL_TRADE")).Int32(1).Int16(0)
                    .Command(Commands.Game("STALL_LIKE")).Int32(1).Bool(true)
                    .Command(Commands.Game("STALL_CHAT")).Int16(4 + 2 + 5).Int32(1).String16("hello"));
                // The sold slot names its buyer, the rating rises to 1, and the 120 revenue waits
                // in the collect button.
                WaitForScreen("SoldOut\n            Text \"ผู้ซื้อ StBuyer\"", 5f);
                WaitForScreen("Rating\n        Text \"1\"", 5f);
                Assert.Contains("GetMoneyButton <button_orange_L>\n        AmountText \"120\"", Screen);
                WaitForScreen("Name \"StBuyer\"", 5f);   // the buyer in the viewer list, one visit on the owner's count
                Assert.Contains("TotalText \"(1) ผู้เข้าชมตอนนี้ \"", Screen);
                Assert.Contains("Viewer\n        Text \"1\"", Screen);
                lock (Backend.Store)
                {
                    Character c = Backend.Store.CharacterById(buyer.Id);
                    // Starting from 500, the buyer paid 120 for the lot, which leaves 380.
                    Assert.Equal(380, c.Gold);
                    Assert.Equal(2, c.Inventory.Single(i => i.ItemId == 1).Amount);
                }
                // The second shown entry of the shop menu opens the stall chat, where the buyer's
                // line appears.
                EngineHost.Click(Nth(SHOP + "MenuList/Container", 1));
                WaitForScreen("ChatText \"StBuyer : hello\"", 5f);
                // STALL_LEAVE takes the buyer off the owner's viewer list, so the count drops to
                // 0.
                buyer.Send(new PacketWriter().Command(Commands.Game("STALL_LEAVE")).Int32(1));
                WaitForScreen("TotalText \"(0) ผู้เข้าชมตอนนี้ \"", 5f);
                Assert.DoesNotContain("Name \"StBuyer\"", Screen);
                // the revenue collected, the stall closed: the bare spot for everyone, the map back
                Click(OWNER + "OwnerDetail/GetMoneyButton");
                // Collecting adds the 120 revenue to the owner's 500, making 620, both on the
                // status bar and in the store.
                WaitFor(() => Map.GetPlayerStatus().Gold == 620, 5f, "the revenue in the purse");
                Assert.Contains("Value \"620\"", Screen);
                // Closing asks first, and the alert's OK confirms it.
                Click(SHOP + "CloseStallButton");
                WaitForScreen("AlertPanel(Clone)");
                Click(ALERT_OK);
                // SIGN is the bare-spot state, and the buyer receives skin 0 for spot 1.
                WaitFor(() => stall.State == StallState.SIGN, 5f, "the sign taken down");
                WaitFor(() => buyer.Received(new PacketWriter().Command(ServerPacket.STALL_SKIN).Int32(1).Int32(0)), 5f, "the bare spot on the buyer's side");
                Assert.DoesNotContain("StallMenuPanel(Clone)", Screen);
                Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
                lock (Backend.Store) Assert.Equal(620, owner.Gold);
            }
        }

        [Fact]
        public void ASmallerStackDroppedAfterwardsLowersTheChosenAmount()
        {
            EnterWorld("st-amount@example.com", "StAmount");
            ClaimSpot(1);
            // The first slot (five red potions) is dropped, then four Plus clicks raise the amount
            // from 1 to 5.
            Click("UI/StallAssignItemListPanel(Clone)/Container/StallAssignItemSlot(Clone)/AssignButton");
            EngineHost.Drag("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)", ASSIGN.TrimEnd('/'));
            Wait(Host.STEP);
            for (int i = 0; i < 4; i++) Click(ASSIGN + "Amount/PlusButton");
            Assert.Equal("5", EngineHost.Find(ASSIGN + "Amount/Amount/Text").GetComponent<UnityEngine.UI.Text>().text);   // all five red potions
            // A second bag slot, holding three herbs, replaces the potions. The chosen 5 is then
            // lowered to that stack's size of 3.
            EngineHost.Drag("UI/MiniInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)#2", ASSIGN.TrimEnd('/'));
            Wait(Host.STEP);
            Assert.Equal("3", EngineHost.Find(ASSIGN + "Amount/Amount/Text").GetComponent<UnityEngine.UI.Text>().text);   // the three herbs
            Click(MENU + "CloseButton");
            Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
        }

        [Fact]
        public void CancellingTheStallBringsTheMapBackAndFreesTheSpot()
        {
            EnterWorld("st-cancel@example.com", "StCancel");
            ClaimSpot(1);
            // Leaving at the stocking step, before anything is sold, returns to the plain world
            // screen.
            Click(MENU + "CloseButton");
            Assert.DoesNotContain("StallCreateMenuPanel(Clone)", Screen);
            Assert.DoesNotContain("MiniInventoryPanel(Clone)", Screen);
            Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
            // the spot is free again and the ticket still in the bag: the same ticket claims it once more
            ClaimSpot(1);
            Click(MENU + "CloseButton");
            Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
            // This is polled under the lock because the server may still be writing the bag when
            // the screen returns. Item 12 is the ticket.
            WaitFor(() => { lock (Backend.Store) return Backend.Store.Find("StCancel").Inventory.Any(i => i.ItemId == 12); }, 5f, "the ticket kept");
        }

        [Fact]
        public void AVisitorBuysWhatItCanPayLikesAndChats()
        {
            EnterWorld("st-visit@example.com", "StVisit");
            using (OtherPlayer seller = new OtherPlayer("st-seller@example.com", "StSeller"))
            {
                // The seller's stored character gets a ticket at index 0 and five red potions at
                // index 1, so it can both claim a spot and stock one.
                Character c = Backend.Store.CharacterById(seller.Id);
                lock (Backend.Store)
                {
                    c.Inventory.Add(new Item { Index = 0, ItemId = 12, Type = 1, SubType = 1, Amount = 1 });
                    c.Inventory.Add(new Item { Index = 1, ItemId = 1, Type = 0, Amount = 5 });
                }
                WaitFor(() => Map.cMap.GetMapWorld().HasUnit(UnitType.PLAYER, seller.Id), 10f, "the seller in the world");
                // the seller's stall on spot 2: one red potion for 100, two for 600; the seller says a to k there
                PacketWriter open = new PacketWriter().Command(Commands.Game("STALL_REQUEST")).Int32(2).Int16(0)
                    .Command(Commands.Game("STALL_OPEN")).Int16(4 + 7 + 10 + 2 + 16).Int32(2).String16("Cheap").String16("Two lots").Int16(2)
                    .Int16(1).Int16(1).Int32(100).Int16(1).Int16(2).Int32(600)
                    .Command(Commands.Game("STALL_INFO")).Int32(2);
                // This adds eleven chat lines, 'a' to 'k', each with length 4 + 2 + 1, to the same
                // send before the client visits.
                for (char line = 'a'; line <= 'k'; line++) open.Command(Commands.Game("STALL_CHAT")).Int16(4 + 2 + 1).Int32(2).String16(line.ToString());
                seller.Send(open);
                Stall stall = StallUnit(2);
                // Waiting for the title as well as OPENED makes sure the sign text came from the
                // seller's packet.
                WaitFor(() => stall.State == StallState.OPENED && SignText(stall) == "Cheap", 5f, "the seller's sign");
                EngineHost.Click(Child(stall.GetSignBoard.Object, "Board"));
                // The detail text shows that the visitor's panel opened. A visitor gets no close
                // button.
                WaitForScreen("ShopDetail\n      Text \"Two lots\"", 5f);
                Assert.DoesNotContain("CloseStallButton", Screen);
                EngineHost.Click(Nth("UI/StallItemPanel(Clone)/ItemList/Container", 0));
                WaitForScreen("Name \"Red Potion\"", 5f);
                // The 600 lot is tried first and fails for lack of gold. The 100 lot then
                // succeeds, which leaves 400.
                EngineHost.Click(Child(Nth("UI/StallItemPanel(Clone)/ItemList/Container", 1), "BuyButton"));
                EngineHost.Click(Child(Nth("UI/StallItemPanel(Clone)/ItemList/Container", 0), "BuyButton"));
                WaitForScreen("SoldOut\n            Text \"ผู้ซื้อ StVisit\"", 5f);
                Assert.Equal(400, Map.GetPlayerStatus().Gold);   // the lot of 600 was more than the purse
                Assert.Contains("BuyButton\n            Text \"600\"", Screen);
                // Only the paid price of 100 reaches the seller as revenue.
                WaitFor(() => seller.Received(new PacketWriter().Command(ServerPacket.STALL_REVENUE).Int32(100)), 5f, "the revenue on the seller's side");
                Click(OWNER + "AvatarImage/RateToggle");
                WaitFor(() => seller.Received(new PacketWriter().Command(ServerPacket.STALL_LIKE_COUNT).Int32(1)), 5f, "the like on the seller's side");
                // the chat shows the last ten lines said before the visit, the bar dragged to the top the older one
                EngineHost.Click(Nth(SHOP + "MenuList/Container", 1));
                // Only the last ten of the eleven lines are shown, so the text starts at 'b'.
                Assert.Contains("ChatText \"StSeller : b\nStSeller : c", Screen);
                EngineHost.BeginDrag("UI/StallChatPanel(Clone)/ChatArea/Scrollbar", 100, 0);
                EngineHost.EndDrag();
                WaitForScreen("ChatText \"StSeller : a\nStSeller : b", 5f);
                Type("UI/StallChatPanel(Clone)/InputField", "hi");
                // The visitor's line follows 'k'. STALL_CHAT length 2 + 12 + 1 is String16
                // "StVisit : hi" plus the Bool.
                WaitForScreen("StSeller : k\nStVisit : hi\"", 5f);
                WaitFor(() => seller.Received(new PacketWriter().Command(ServerPacket.STALL_CHAT).Int16(2 + 12 + 1).String16("StVisit : hi").Bool(false)), 5f, "the line on the seller's side");
                Click(SHOP + "CloseButton");
                Assert.Contains("PlayerStatusBarPanel(Clone)", Screen);
                // the seller closes: the unsold lot and the revenue back to it, the bare spot on the map
                seller.Send(new PacketWriter().Command(Commands.Game("STALL_CLOSE")).Int32(2));
                WaitFor(() => stall.State == StallState.SIGN, 5f, "the sign taken down");
                lock (Backend.Store)
                {
                    // Of the five potions, one was sold, so the unsold lot of two comes back and
                    // leaves 4. The seller's 500 plus the 100 revenue makes 600.
                    Assert.Equal(4, c.Inventory.Single(i => i.ItemId == 1).Amount);
                    Assert.Equal(600, c.Gold);
                    Assert.Equal(400, Backend.Store.Find("StVisit").Gold);
                }
            }
        }
    }
}
