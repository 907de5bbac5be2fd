using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 6 part A: quests, party, friends and groups, notifications, maps.</summary>
    public class WorldSocialTests : GameTest
    {
        const string MINIMAP = "UI/MinimapPanel(Clone)/MinimapForMinimenu/Frame/Map";

        [Fact]
        public void MapNameBannerAndMinimapWithNpcAndWarpIcons()
        {
            EnterWorld("jf-minimap@example.com", "Mapper");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MiniMenuPanel(Clone)/Head/MapButton");
            WaitForScreen("<minimap_warp>", 5f);
            Console.WriteLine(Screen);
        }

        static Game.GameBundle.Scene.MapScene Map
        {
            get { return Core.GameManager.GetBundle<Game.GameBundle.GameBundle>().GetController<Game.GameBundle.Controller.SceneController>().GetScene<Game.GameBundle.Scene.MapScene>(); }
        }

        [Fact]
        public void WalkingIntoTheWarpLoadsTheNextMap()
        {
            EnterWorld("jf-warp@example.com", "Warper");
            WaitForScreen("Title \"Meadow\"", 5f);
            Map.GetPanel<Game.GameBundle.UI.JoyPanel>().GetControl.MoveAngle = 45f;
            WaitForScreen("Title \"Orchard\"", 10f);
            Assert.Equal("orchard", Map.cMap.GetMapWorld().Name);
            WaitFor(() => Map.GetPlayer() != null && Map.GetPlayer().Tile != null, 5f, "the player respawned");
            Assert.Equal(6, Map.GetPlayer().Tile.x);
            Assert.Equal(6, Map.GetPlayer().Tile.y);
        }
    }
}
