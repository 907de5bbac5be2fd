/*
 * End-to-end tests that drive the running game the way a player would, through clicks, drags,
 * joystick input and screen text. The backend store is seeded with land objects or bag contents
 * under a lock before the client enters the yard, so the client reads the seeded state when it
 * loads. The bag helpers read the client's main inventory to check a test's outcome. The
 * walk-through helpers chain waits, so each step starts only once the previous panel is on screen.
 */
using Game.GameBundle.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The casual side: the land map, house, fishing, crafting and the livestock farm.</summary>
    public class CasualTests : GameTest
    {
        /// <summary>Whether the main bag holds the item.</summary>
        static bool HasItem(int itemId)
        {
            // GetItem can give null for an empty slot, and the null-conditional then compares null
            // with the id, which is false, so empty slots are skipped.
            Game.GameBundle.DataModel.InventoryManager inventory = Map.GetInventoryManager();
            for (int i = 0; i < inventory.GetSize(Game.GameBundle.DataModel.InventoryType.MAIN); i++)
                if (inventory.GetItem(Game.GameBundle.DataModel.InventoryType.MAIN, i)?.Id == itemId) return true;
            return false;
        }

        /// <summary>How many of the item the main bag holds.</summary>
        static int Amount(int itemId)
        {
            Game.GameBundle.DataModel.InventoryManager inventory = Map.GetInventoryManager();
            int amount = 0;
            // Every slot holding the item is counted, so slots of 3 and 1 give 4.
            for (int i = 0; i < inventory.GetSize(Game.GameBundle.DataModel.InventoryType.MAIN); i++)
                if (inventory.GetItem(Game.GameBundle.DataModel.InventoryType.MAIN, i)?.Id == itemId) amount += inventory.GetItem(Game.GameBundle.DataModel.InventoryType.MAIN, i).Amount;
            return amount;
        }

        /// <summary>Into the world, then through the meadow's warp onto the data set's land map, the yard, out of decorating.</summary>
        void EnterYard(string email, string name)
        {
            EnterWorld(email, name);
            WalkIntoTheYard();
            // Checks that the loaded land map is the data set's, with a river at (3,7), before
            // decorating is closed.
            Assert.Equal(Game.GameBundle.Map.TileType.RIVER, Map.cMap.GetMapWorld().MapTile.GetTileByCoordinate(3, 7).Type);
            Click("UI/DecoratePanel(Clone)/CloseButton");
        }

        [Fact]
        public void EnteringTheLandMapStartsTheCasualSystemAndSpawnsTheLandsUnits()
        {
            EnterWorld("land@example.com", "Lander");
            // Checks that the meadow has no PointerManager. The return trip at the end of the test
            // checks that it is gone again.
            Assert.Null(GameObject.Find("PointerManager"));
            // the character's land: a finished house, a growing plant and a chair
            lock (Backend.Store)
                foreach (GameServer.Character c in Backend.Store.SignIn("land@example.com").Slots)
                    if (c != null)
                    {
                        // Added under the store's lock before the walk into the yard, so the spawn
                        // reads them. The asserts below show that objects 901 and 902 (Type 256)
                        // become buildings and object 903 (Type 128) becomes furniture.
                        c.Land.Add(new GameServer.LandObject { Id = 901, Type = 256, X = 1, Y = 1, Data = (System.Collections.Hashtable)Libraries.JSON.JsonDecode("{\"itemId\":6,\"buildingState\":0,\"buildingType\":0,\"showState\":2}") });
                        c.Land.Add(new GameServer.LandObject { Id = 902, Type = 256, X = 5, Y = 1, Data = (System.Collections.Hashtable)Libraries.JSON.JsonDecode("{\"itemId\":7,\"buildingState\":1,\"buildingType\":1}") });
                        c.Land.Add(new GameServer.LandObject { Id = 903, Type = 128, X = 5, Y = 4, Data = (System.Collections.Hashtable)Libraries.JSON.JsonDecode("{\"itemId\":5}") });
                    }
            WalkIntoTheYard();
            Game.GameBundle.Map.MapWorld world = Map.cMap.GetMapWorld();
            // Waits on the chair only, then checks the building kinds and the chair's tile x of 5.
            WaitFor(() => world.HasUnit(Game.GameBundle.DataModel.Unit.UnitType.FURNITURE, 903), 10f, "the chair");
            Assert.IsType<Game.CasualBundle.DataModel.Building.House.House>(world.GetUnit<Game.GameBundle.DataModel.Unit.BaseUnit>(Game.GameBundle.DataModel.Unit.UnitType.BUILDING, 901));
            Assert.IsType<Game.CasualBundle.DataModel.Building.Plant.Plant>(world.GetUnit<Game.GameBundle.DataModel.Unit.BaseUnit>(Game.GameBundle.DataModel.Unit.UnitType.BUILDING, 902));
            Assert.Equal(5, world.GetUnit<Game.GameBundle.DataModel.Unit.BaseUnit>(Game.GameBundle.DataModel.Unit.UnitType.FURNITURE, 903).Tile.x);
            // decorating closed, the farm's button shows; the yard's warp on (0,6), up the screen to the right, leads back
            Click("UI/DecoratePanel(Clone)/CloseButton");
            WaitForScreen("OpenFarmPanel(Clone)");
            Click("UI/MiniMenuPanel(Clone)/Head/MapButton");
            WaitForScreen("Map <yard>\n          MapIcon(Clone) <minimap_player>", 5f);
            // The joystick is held at this angle. The next wait polls until the world is the
            // meadow with the player spawned.
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 315f;
            WaitFor(() => Map.cMap.GetMapWorld().Name == "meadow" && Map.GetPlayer() != null && GameObject.Find("PointerManager") == null, 20f, "the player back on the meadow");
        }
    
        [Fact]
        public void FishingByTheRiverLandsTheCatchInTheInventory()
        {
            EnterYard("fish@example.com", "Fisher");
            // a step along the river bank: the player faces the water and the cast button shows
            EngineHost.BeginDrag("UI/JoyPanel(Clone)", 30, -30);
            Wait(0.5f);
            EngineHost.EndDrag();
            // Checks both that the button exists and that it is active in the hierarchy, since a
            // found but hidden button cannot be clicked.
            WaitFor(() => EngineHost.Find("UI/FishingStartPanel(Clone)/BaitButton") != null && EngineHost.Find("UI/FishingStartPanel(Clone)/BaitButton").activeInHierarchy, 5f, "the cast button");
            Click("UI/FishingStartPanel(Clone)/BaitButton");
            WaitForScreen("FishingReelPanel(Clone)");
            Animator animator = Map.GetPlayer().Object.GetComponentInChildren<Animator>();
            // Polls the player's animator for the bite trigger for up to 12 seconds.
            WaitFor(() => animator.IsTriggerSet("FishingBait"), 12f, "the bite");
            EngineHost.Press("UI/FishingReelPanel(Clone)/ReelButton");
            // The reeling takes a long time, hence the 150-second limit for the success text.
            WaitForScreen("ตกปลาสำเร็จ", 150f);
            Assert.Contains("Carp", Screen);
            Assert.True(HasItem(8), "the carp in the bag");
        }
    
        [Fact]
        public void CraftingAChairTakesTheHerbsAndAddsTheChair()
        {
            EnterWorld("craft@example.com", "Crafter");
            Click("UI/ShortcutPanel(Clone)/CasualInteractiveButton");
            WaitForScreen("CraftListSlot(Clone)");
            Assert.Contains("NameText \"Chair\"", Screen);
            Click("UI/CraftListPanel(Clone)/ItemList/Container/CraftListSlot(Clone)");
            WaitForScreen("CraftRequiredItemSlot(Clone)");
            Assert.Contains("Herb", Screen);
            // Spaces are removed so "3 / 2" also matches. With 3 of item 2 held and 2 used,
            // Amount(2) below is 1.
            Assert.Contains("3/2", Screen.Replace(" ", ""));
            Click("UI/CraftDetailPanel(Clone)/CraftButton");
            WaitFor(() => HasItem(5), 10f, "the chair in the bag");
            Assert.Equal(1, Amount(2));
        }
    
        /// <summary>Walks into the yard, leaves decorating and opens the mammal farm's stables with the livestock bag.</summary>
        static void OpenTheStablesWithTheLivestockBag()
        {
            WalkIntoTheYard();
            Click("UI/DecoratePanel(Clone)/CloseButton");
            WaitForScreen("OpenFarmPanel(Clone)");
            // The farm panel's toggle opens the mammal farm, whose A button then opens the
            // livestock bag.
            Click("UI/OpenFarmPanel(Clone)/Toggle");
            WaitForScreen("MammalFarmPanel(Clone)");
            Click("UI/MammalFarmPanel(Clone)/Panel/AButton");
            WaitForScreen("LiveStockInventoryPanel(Clone)");
        }

        [Fact]
        public void AnAnimalFromTheLivestockBagGoesIntoAStable()
        {
            // the character owns a calf (ItemType PET, LiveStockType MAMMAL) and hay (PET_ITEM, FEED)
            EnterWorld("farm@example.com", "Farmer", new GameServer.Item { Index = 10, ItemId = 9, Type = 9, SubType = 0, Amount = 1 },
                new GameServer.Item { Index = 11, ItemId = 10, Type = 10, SubType = 4, Amount = 2 });
            OpenTheStablesWithTheLivestockBag();
            // Drags the first livestock slot onto the first stable slot. The stable then shows the
            // calf's icon.
            EngineHost.Drag("UI/LiveStockInventoryPanel(Clone)/SlotList/Container/InventorySlot(Clone)", "UI/LiveStockPanel(Clone)/Stables/Container/ItemtypeSlot(Clone)");
            Wait(0.5f);
            Assert.Contains("ItemIcon <calf>", Screen);
        }

        [Fact]
        public void ALivestockBagOfMoreThanThirtyTwoAnimalsShowsThemAll()
        {
            // a bag grown to 48 slots with 33 calves, one a slot, before the character enters the world
            LogIn("herd@example.com");
            // The character has to exist before Find can return it for the bag edits.
            CreateCharacter("Herder");
            lock (Backend.Store)
            {
                // Set before Play, so the client loads a 48-slot bag. The 33 calves sit one per
                // slot at indexes 10 to 42.
                Backend.Store.Find("Herder").BagSize = 48;
                for (int i = 0; i < 33; i++) Backend.Store.Find("Herder").Inventory.Add(new GameServer.Item { Index = 10 + i, ItemId = 9, Type = 9, SubType = 0, Amount = 1 });
            }
            Play("Herder");
            OpenTheStablesWithTheLivestockBag();
            // Waits for the text "33" in the element named Min.
            WaitForScreen("Min \"33\"", 5f);
        }
    }
}
