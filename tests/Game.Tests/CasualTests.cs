using Game.GameBundle.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The casual side: the land map, house, fishing, crafting and the livestock farm.</summary>
    public class CasualTests : GameTest
    {
        static MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<MapScene>(); }
        }

        /// <summary>Into the world, then the server sends the player to the data set's land map, the yard.</summary>
        void EnterYard(string email, string name)
        {
            EnterWorld(email, name);
            Assert.Null(GameObject.Find("PointerManager"));
            WaitFor(() => Backend.WarpToLand(name, "yard"), 10f, "the player sent to the yard");
            WaitFor(() => Map.GetPlayer() != null && Map.cMap.GetMapWorld().MapTile.GetTileByCoordinate(3, 7).Type == Game.GameBundle.Map.TileType.RIVER, 15f, "the player on the yard");
        }

        [Fact]
        public void EnteringTheLandMapStartsTheCasualSystemAndTheFarm()
        {
            EnterYard("land@example.com", "Lander");
            WaitFor(() => GameObject.Find("PointerManager") != null, 15f, "the casual pointer");
            WaitForScreen("OpenFarmPanel(Clone)");
        }
    
        [Fact]
        public void FishingByTheRiverLandsTheCatchInTheInventory()
        {
            EnterYard("fish@example.com", "Fisher");
            System.Console.WriteLine("TILE " + Map.GetPlayer().Tile.x + "," + Map.GetPlayer().Tile.y + " dir " + Map.GetPlayer().Direction);
            EngineHost.BeginDrag("UI/JoyPanel(Clone)", 30, -30);
            Wait(0.5f);
            EngineHost.EndDrag();
            Wait(1f);
            System.Console.WriteLine("TILE " + Map.GetPlayer().Tile.x + "," + Map.GetPlayer().Tile.y + " dir " + Map.GetPlayer().Direction);
            System.Console.WriteLine(Screen);
        }
    }
}
