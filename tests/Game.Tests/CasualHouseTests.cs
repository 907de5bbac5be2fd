using Game.CasualBundle.DataModel.Building;
using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The land's house, decorating and planting: pointer touches on the map, the house panels and the land objects the backend keeps.</summary>
    public class CasualHouseTests : GameTest
    {
        static Game.GameBundle.Map.MapWorld World { get { return Map.cMap.GetMapWorld(); } }

        const string MINI = "UI/MiniInventoryPanel(Clone)/";

        /// <summary>The character's land objects as the backend keeps them.</summary>
        System.Collections.Generic.List<GameServer.LandObject> Land(string email)
        {
            lock (Backend.Store)
                foreach (GameServer.Character c in Backend.Store.SignIn(email).Slots)
                    if (c != null) return new System.Collections.Generic.List<GameServer.LandObject>(c.Land);
            return null;
        }

        /// <summary>Into the world with the items in the bag, through the meadow's warp onto the yard, where decorating opens.</summary>
        void DecorateYard(string email, string name, params GameServer.Item[] items)
        {
            EnterWorld(email, name, items);
            WalkIntoTheYard();
            WaitForIdle("the yard");
        }

        /// <summary>A tap on the map: the finger goes down and up on the world point.</summary>
        static void Tap(Vector3 world)
        {
            EngineHost.Touch(world, TouchPhase.Began);
            Wait(Host.STEP);
            EngineHost.Touch(world, TouchPhase.Ended);
            Wait(Host.STEP);
            EngineHost.Touch(world, TouchPhase.Canceled);
            Wait(Host.STEP);
        }

        /// <summary>The mini inventory's slot that shows the item's icon.</summary>
        static GameObject Slot(string icon)
        {
            foreach (Transform t in EngineHost.Find(MINI + "SlotList/Container").transform)
            {
                UnityEngine.UI.Image image = Child(t.gameObject, "Icon")?.GetComponent<UnityEngine.UI.Image>();
                if (image != null && image.enabled && image.sprite != null && image.sprite.name == icon) return t.gameObject;
            }
            return null;
        }

        /// <summary>Picks the item from the mini inventory's tab with a double tap: its preview stands on the grid.</summary>
        static void Pick(string tab, string icon)
        {
            Click(MINI + "TapList/Container/" + tab);
            WaitFor(() => Slot(icon) != null, 5f, icon + " in the mini inventory");
            EngineHost.Click(Slot(icon));
            EngineHost.Click(Slot(icon));
            WaitForScreen("HouseManagePanel(Clone)");
        }

        static int State(GameServer.LandObject o) { return System.Convert.ToInt32(o.Data["buildingState"]); }

        [Fact]
        public void AHousePlanPlacedOnTheGridIsBuiltThroughItsStages()
        {
            DecorateYard("house@example.com", "Builder", new GameServer.Item { Index = 10, ItemId = 6, Type = 6, SubType = 0, Amount = 1 },
                new GameServer.Item { Index = 11, ItemId = 2, Type = 1, SubType = 0, Amount = 4 });
            Pick("Plan", "house_plan");
            Wait(1f);
            Click("UI/HouseManagePanel(Clone)/Container/OkButton");
            WaitFor(() => World.GetUnitStore(UnitType.BUILDING).Count == 1 && Land("house@example.com").Count == 1, 10f, "the house on the land");
            Assert.Equal((int)BuildingState.UnderConstruction, State(Land("house@example.com")[0]));
            Click("UI/DecoratePanel(Clone)/CloseButton");
            BuildingUnit house = null;
            foreach (BaseUnit u in World.GetUnitStore(UnitType.BUILDING).Values) house = (BuildingUnit)u;
            // a tap on the house: its stages, the first one current, and what it needs
            for (int stage = 1; stage <= 4; stage++)
            {
                Tap(house.Object.transform.position);
                WaitForScreen("ItemNameText \"Herb\"");
                Assert.Contains("\"ขั้นตอนที่ 4\"", Screen);
                Assert.Contains("StageHeader\n      Text \"ขั้นตอนที่ " + stage + "\"", Screen);
                int current = stage;
                Click("UI/HouseConstructionPanel(Clone)/BuildButton");
                WaitFor(() => State(Land("house@example.com")[0]) == (current == 4 ? 0 : current + 1), 10f, "stage " + current + " built");
                if (current < 4) Click("UI/HouseStagePanel(Clone)/CloseButton");
            }
            WaitFor(() => house.ConstructionState == BuildingState.Finished, 10f, "the finished house");
            // the finished house opens its own panel; demolishing it gives the plan back
            Tap(house.Object.transform.position);
            WaitForScreen("HousePanel(Clone)");
            Click("UI/HousePanel(Clone)/DeleteButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            WaitFor(() => Land("house@example.com").Count == 0 && World.GetUnitStore(UnitType.BUILDING).Count == 0, 10f, "the house demolished");
        }

        [Fact]
        public void FurniturePlacedMovedAndTurnedIsKeptOnTheLandAndPutBack()
        {
            DecorateYard("decor@example.com", "Decorator", new GameServer.Item { Index = 10, ItemId = 5, Type = 5, SubType = 0, Amount = 1 });
            Pick("Furniture", "chair");
            Wait(1f);
            Click("UI/HouseManagePanel(Clone)/Container/OkButton");
            WaitFor(() => World.GetUnitStore(UnitType.FURNITURE).Count == 1 && Land("decor@example.com").Count == 1, 10f, "the chair on the land");
            GameServer.LandObject saved = Land("decor@example.com")[0];
            BaseUnit chair = null;
            foreach (BaseUnit u in World.GetUnitStore(UnitType.FURNITURE).Values) chair = u;
            // a tap on the chair picks it; turned once and moved two tiles along x by a tap on the grid
            Wait(1f);
            Tap(chair.Object.transform.position);
            WaitForScreen("HouseManagePanel(Clone)");
            int x = saved.X + 2, y = saved.Y, direction = (chair.Direction + 1) % 4;
            Click("UI/HouseManagePanel(Clone)/Container/RotateButton");
            Tap(World.MapTile.GetTileByCoordinate(x, y).Point);
            Assert.Equal(x, chair.Tile.x);
            Tap(World.MapTile.GetTileByCoordinate(saved.X, y).Point);   // the tile the chair has left takes a tap too
            Assert.Equal(saved.X, chair.Tile.x);
            Tap(World.MapTile.GetTileByCoordinate(x, y).Point);
            Click("UI/HouseManagePanel(Clone)/Container/OkButton");
            WaitFor(() => saved.X == x && saved.Direction == direction, 10f, "the chair saved at its new place");
            Click("UI/DecoratePanel(Clone)/CloseButton");
            // back on the yard: the chair stands where it was put
            WaitFor(() => Backend.WarpToLand("Decorator", "yard"), 10f, "the player sent to the yard again");
            WaitFor(() => Map.GetPlayer() != null && World.GetUnitStore(UnitType.FURNITURE).Count == 1, 15f, "the chair after re-entering");
            WaitForIdle("the yard");
            foreach (BaseUnit u in World.GetUnitStore(UnitType.FURNITURE).Values) chair = u;
            Assert.Equal(x, chair.Tile.x);
            Assert.Equal(direction, chair.Direction);
            // decorating again on entry: picked again and kept, it goes back into the bag
            WaitForScreen("DecoratePanel(Clone)");
            Wait(1f);
            Tap(chair.Object.transform.position);
            WaitForScreen("HouseManagePanel(Clone)");
            Click("UI/HouseManagePanel(Clone)/Container/KeepButton");
            WaitFor(() => Land("decor@example.com").Count == 0 && World.GetUnitStore(UnitType.FURNITURE).Count == 0, 10f, "the chair put back");
            Click(MINI + "TapList/Container/Furniture");
            WaitFor(() => Slot("chair") != null, 5f, "the chair in the mini inventory");
        }

        [Fact]
        public void ALandObjectRemovalFitsASendBufferThatIsNearlyFull()
        {
            Start();
            WaitForScreen("LoginPanel(Clone)", 20f);
            Game.GameBundle.GameBundle game = Core.GameManager.GetBundle<Game.GameBundle.GameBundle>();
            Game.GameBundle.Network.DataBuffer send = game.GetController<Game.GameBundle.Controller.ServerController>().GetBufferSender();
            // room for the command and an Int32 only: the request has to make room for the Int64 id it writes
            send.Size = send.Max - 6;
            game.GetController<Game.GameBundle.Controller.PacketController>().LandObjectRemove(951);
            Assert.Equal(951L, System.BitConverter.ToInt64(send.Buffer, send.Size - 8));
            send.Size = 0;
        }

        [Fact]
        public void APlantedSeedGrowsThroughItsStage()
        {
            DecorateYard("plant@example.com", "Planter", new GameServer.Item { Index = 10, ItemId = 7, Type = 6, SubType = 1, Amount = 1 });
            Pick("Plan", "flower_seed");
            Wait(1f);
            Click("UI/HouseManagePanel(Clone)/Container/OkButton");
            WaitFor(() => World.GetUnitStore(UnitType.BUILDING).Count == 1 && Land("plant@example.com").Count == 1, 10f, "the plot on the land");
            Click("UI/DecoratePanel(Clone)/CloseButton");
            BuildingUnit plant = null;
            foreach (BaseUnit u in World.GetUnitStore(UnitType.BUILDING).Values) plant = (BuildingUnit)u;
            Assert.IsType<Game.CasualBundle.DataModel.Building.Plant.Plant>(plant);
            Assert.Equal(BuildingState.UnderConstruction, plant.ConstructionState);
            // its one stage, then grown: the panels close
            Tap(plant.Object.transform.position);
            WaitForScreen("HouseConstructionPanel(Clone)");
            Assert.Contains("\"ขั้นตอนที่ 1\"", Screen);
            Assert.DoesNotContain("\"ขั้นตอนที่ 2\"", Screen);
            Click("UI/HouseConstructionPanel(Clone)/BuildButton");
            WaitFor(() => plant.ConstructionState == BuildingState.Finished && State(Land("plant@example.com")[0]) == 0, 10f, "the grown plant");
            WaitFor(() => !Screen.Contains("HouseStagePanel(Clone)"), 5f, "the stage panel closed");
        }

        [Fact]
        public void ARoofPutOnAFinishedHouseIsSavedAndShownAfterReEntering()
        {
            EnterWorld("roof@example.com", "Roofer", new GameServer.Item { Index = 10, ItemId = 11, Type = 7, SubType = 2, Amount = 1 });
            lock (Backend.Store)
                foreach (GameServer.Character c in Backend.Store.SignIn("roof@example.com").Slots)
                    if (c != null)
                    {
                        c.Land.Add(new GameServer.LandObject { Id = 951, Type = 256, X = 1, Y = 1, Data = (System.Collections.Hashtable)Libraries.JSON.JsonDecode("{\"itemId\":6,\"buildingState\":0,\"buildingType\":0,\"showState\":2}") });
                    }
            WalkIntoTheYard();
            WaitFor(() => World.HasUnit(UnitType.BUILDING, 951), 15f, "the house on the yard");
            WaitForIdle("the yard");
            Click("UI/DecoratePanel(Clone)/CloseButton");
            House house = World.GetUnit<House>(UnitType.BUILDING, 951);
            // a tap on the finished house: its panels; the roof dragged from the bag onto the house's slots, then closed
            Tap(house.Object.transform.position);
            WaitForScreen("HouseEquipmentPanel(Clone)");
            WaitFor(() => Slot("house_roof_red") != null, 5f, "the roof in the mini inventory");
            EngineHost.Drag(MINI + "SlotList/Container/" + Slot("house_roof_red").name, "UI/HouseEquipmentPanel(Clone)/EquipList/Container/HouseEquipmentSlot(Clone)");
            Assert.Equal(11, house.GetPartId(HouseEquipmentType.ROOF));
            Click("UI/HousePanel(Clone)/CloseButton");
            WaitFor(() => System.Convert.ToInt32(Land("roof@example.com")[0].Data["ROOF"]) == 11, 10f, "the roof saved");
            lock (Backend.Store) Assert.DoesNotContain(Backend.Store.SignIn("roof@example.com").Slots, c => c != null && c.Inventory.Exists(i => i.ItemId == 11));
            // back on the yard: the roof texture stands where the plan's roof was, the wall is the plan's
            WaitFor(() => Backend.WarpToLand("Roofer", "yard"), 10f, "the player sent to the yard again");
            WaitFor(() => World.HasUnit(UnitType.BUILDING, 951) && World.GetUnit<House>(UnitType.BUILDING, 951) != house, 15f, "the house after re-entering");
            house = World.GetUnit<House>(UnitType.BUILDING, 951);
            WaitFor(() => house.Object.GetComponent<MeshRenderer>().materials.Length == 4, 10f, "the house drawn");
            Material[] parts = house.Object.GetComponent<MeshRenderer>().materials;
            Assert.Equal("house_roof_red", parts[3].mainTexture.name);
            Assert.Equal("house_outer_wall", parts[2].mainTexture.name);
            // the roof dragged from its slot back into the bag: the slot shows the plain default again
            WaitForIdle("the yard");
            WaitForScreen("DecoratePanel(Clone)");
            Click("UI/DecoratePanel(Clone)/CloseButton");
            Tap(house.Object.transform.position);
            WaitForScreen("ItemNameText \"Red Roof\"");
            EngineHost.Drag("UI/HouseEquipmentPanel(Clone)/EquipList/Container/HouseEquipmentSlot(Clone)#3", MINI + "SlotList/Container/InventorySlot(Clone)");
            Wait(0.5f);
            Assert.Contains("TypeText \"[หลังคา]\"\n          ItemNameText \"พื้นฐาน\"", Screen);
        }

        [Fact]
        public void TheCasualButtonOnALandWithNothingTargetedOpensTheCraftList()
        {
            EnterWorld("button@example.com", "Buttoner");
            WalkIntoTheYard();
            WaitForIdle("the yard");
            Click("UI/DecoratePanel(Clone)/CloseButton");
            Click("UI/ShortcutPanel(Clone)/CasualInteractiveButton");
            WaitForScreen("CraftListSlot(Clone)");
            Assert.DoesNotContain("HousePanel(Clone)", Screen);
        }

        [Fact]
        public void LeavingTheWorldWhileAHouseItemsTextureLoadsReachesTheCharacterList()
        {
            EnterWorld("roof-leave@example.com", "RoofLeaver");
            // the red roof's texture asked for as a roofed house does; the leave's scene change comes before the frames that load the item
            object buildings = typeof(Core).Assembly.GetType("Service.BuildingResource").GetProperty("Instance").GetValue(null);
            buildings.GetType().GetMethod("GetHouseItemTexture").Invoke(buildings, new object[] { 11, 3, null });
            Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().OnCharacterListScene();
            WaitForScreen("CharacterListPanel(Clone)");
        }
    }
}
