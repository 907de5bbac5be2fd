/*
 * Drives the Merchant's shop through its panels and checks each purchase or sale twice: in the
 * cart, money and crystal text on screen, and in the gold and inventory the backend stores for the
 * character. OpenShop targets the Merchant with WorldQuestTests.Tap before choosing the shop. Pick
 * clicks by child index and waits half a second. Held adds up every stored stack of one item id.
 */
using System.Linq;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Merchant's shop: opened from its menu, buying, selling, closing.</summary>
    public class OtherShopTests : GameTest
    {
        const string CART = "UI/ShopCartPanel(Clone)/";
        const string SLOTS = "UI/ShopInventoryBoard(Clone)/SlotList/Container";

        /// <summary>Taps the Merchant, the interact button and its "[shop]" choice: the shop opens on its buy tab.</summary>
        static void OpenShop()
        {
            NPC merchant = (NPC)Map.cMap.GetMapWorld().GetUnitStore(UnitType.NPC).Values.Cast<NPC>().Single(n => n.NPCName == "Merchant");
            // Uses another test class's tap, then waits for the Merchant to become the target.
            WorldQuestTests.Tap(merchant);
            WaitFor(() => Map.GetTarget() == merchant, 5f, "the merchant targeted");
            Click("UI/ShortcutPanel(Clone)/InteractiveButton");
            WaitForScreen("NPCButtonChoice(Clone) <npc_button_shop>");
            Click("UI/NPCPopupPanel(Clone)/Info/Buttons/Layout/NPCButtonChoice(Clone)");
            WaitForScreen("ShopMenuPanel(Clone)");
        }

        /// <summary>Clicks the container's child at that place (the board's slots, the menu's buy and sell tabs).</summary>
        static void Pick(string container, int index)
        {
            // The half-second wait gives the cart time to follow the picked slot.
            EngineHost.Click(EngineHost.Find(container).transform.GetChild(index).gameObject);
            Wait(0.5f);
        }

        /// <summary>Checks the cart out and confirms.</summary>
        static void Checkout()
        {
            Click(CART + "Checkout/CheckoutButton");
            WaitForScreen("ShopAlertPanel(Clone)");
            Click("UI/ShopAlertPanel(Clone)/Board/OKButton");
        }

        static int Held(string name, int itemId)
        {
            // Sums Amount over every stored entry with that id, so split stacks count together,
            // and it gives 0 when there are none.
            return Backend.Store.Find(name).Inventory.Where(i => i.ItemId == itemId).Sum(i => i.Amount);
        }

        [Fact]
        public void MerchantSellsAndBuysBackForGold()
        {
            EnterWorld("sh-trade@example.com", "Shopper");
            OpenShop();
            Assert.Contains("Icon <inventory_icon_potion_press>\n        NameText \"\"\n      ShopInventoryTapMenu(Clone) (off)\n        Icon <inventory_icon_material>", Screen);
            Pick(SLOTS, 0);
            WaitForScreen("Name \"Red Potion\"");
            Click(CART + "Cart/PlusButton");
            Click(CART + "Cart/PlusButton");
            Click(CART + "Cart/MinusButton");
            // Plus twice and minus once takes the amount from 1 to 2; a sum of 100 puts the potion
            // at 50 each.
            Assert.Contains("Amount\n        Value \"2\"\n      SumValue \"100\"", Screen);
            Checkout();
            WaitForScreen("Money\n      Value \"400\"");
            // 5 starting potions plus the 2 bought make 7, and 500 gold minus 100 leaves 400.
            Assert.Equal(7, Held("Shopper", 1));
            Assert.Equal(400, Backend.Store.Find("Shopper").Gold);

            // The menu's second entry is the sell tab.
            Pick("UI/ShopMenuPanel(Clone)/MenuList/Container", 1);
            Pick(SLOTS, 0);
            WaitForScreen("Price\n        Value \"25\"");
            Checkout();
            WaitForScreen("Money\n      Value \"425\"");
            // Selling one potion at 25 gives 425 gold and leaves 7 − 1 = 6 potions.
            Assert.Equal(6, Held("Shopper", 1));
            Assert.Equal(425, Backend.Store.Find("Shopper").Gold);

            Pick("UI/ShopInventoryBoard(Clone)/TapList", 3);   // armour: the Leather Hat, which the Merchant does not buy
            Pick(SLOTS, 0);
            WaitForScreen("Name \"Leather Hat\"");
            Click(CART + "Checkout/CheckoutButton");
            // Checkout on an item the Merchant won't buy opens no confirmation alert.
            Assert.DoesNotContain("ShopAlertPanel(Clone)", Screen);

            Click("UI/ShopMenuPanel(Clone)/CloseButton");
            WaitFor(() => !Screen.Contains("ShopMenuPanel(Clone)") && Screen.Contains("PlayerStatusBarPanel(Clone)"), 10f, "the HUD back");
            Assert.DoesNotContain("ShopCartPanel(Clone)", Screen);
        }

        /// <summary>Holds the cart's button over a second: the amount jumps to its limit.</summary>
        static void Hold(string button)
        {
            // Holding the button for 1.2 seconds, longer than a second, lets the amount run to its
            // limit.
            EngineHost.Press(CART + "Cart/" + button);
            Wait(1.2f);
            EngineHost.Release(CART + "Cart/" + button);
        }

        [Fact]
        public void TooLittleGoldOrCrystalBuysNothingAndCrystalPaysForCrystalGoods()
        {
            EnterWorld("sh-funds@example.com", "Thrifty");
            OpenShop();
            Pick(SLOTS, 0);
            Hold("PlusButton");
            WaitForScreen("Amount\n        Value \"99\"");
            Click(CART + "Checkout/CheckoutButton");
            // The first slot at amount 99 brings up this alert text, and OK dismisses it.
            WaitForScreen("คุณมีเงินไม่พอ");
            Click(ALERT_OK);
            Pick(SLOTS, 1);
            Hold("PlusButton");
            WaitForScreen("Amount\n        Value \"99\"");
            Click(CART + "Checkout/CheckoutButton");
            // The second slot at amount 99 brings up a different alert text.
            WaitForScreen("คุณมีคริสตัลไม่พอ");
            Click(ALERT_OK);
            Assert.DoesNotContain("ShopAlertPanel(Clone)", Screen);
            Assert.Equal(5, Held("Thrifty", 1));
            // After both refusals, potions and gold are still at their starting 5 and 500.
            Assert.Equal(500, Backend.Store.Find("Thrifty").Gold);

            Hold("MinusButton");
            Checkout();
            WaitForScreen("CrystalBar\n      value \"70\"");
            Assert.Equal(4, Held("Thrifty", 32));
            Assert.Equal(500, Backend.Store.Find("Thrifty").Gold);
        }
    }
}
