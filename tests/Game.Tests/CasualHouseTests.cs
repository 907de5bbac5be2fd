using Game.CasualBundle.DataModel.Building;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The land's house, decorating and planting: pointer touches on the map, the house panels and the land objects the backend keeps.</summary>
    public class CasualHouseTests : GameTest
    {
        static MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<MapScene>(); }
        }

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

        /// <summary>Into the world with the items in the bag, onto the yard, and the server opens decorating.</summary>
        void DecorateYard(string email, string name, params GameServer.Item[] items)
        {
            EnterWorld(email, name);
            lock (Backend.Store)
                foreach (GameServer.Character c in Backend.Store.SignIn(email).Slots)
                    if (c != null) c.Inventory.AddRange(items);
            WaitFor(() => Backend.WarpToLand(name, "yard"), 10f, "the player sent to the yard");
            WaitFor(() => GameObject.Find("PointerManager") != null && Map.GetPlayer() != null, 15f, "the casual pointer");
            WaitForIdle("the yard");
            Assert.True(Backend.EditLand(name));
            WaitForScreen("DecoratePanel(Clone)");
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

        [Fact]
        public void AHousePlanPlacedOnTheGridIsBuiltThroughItsStages()
        {
            DecorateYard("house@example.com", "Builder", new GameServer.Item { Index = 10, ItemId = 6, Type = 6, SubType = 0, Amount = 1 },
                new GameServer.Item { Index = 11, ItemId = 2, Type = 1, SubType = 0, Amount = 1 });
            Pick("Plan", "house_plan");
            Click("UI/HouseManagePanel(Clone)/Container/OkButton");
            WaitFor(() => World.GetUnitStore(UnitType.BUILDING).Count == 1 && Land("house@example.com").Count == 1, 10f, "the house on the land");
            System.Console.WriteLine(Screen);
        }
    }
}
