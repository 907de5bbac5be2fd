using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 6 part 2: the world map, checkpoints, item pick-up and job-switch notices.</summary>
    public class WorldMapTests : GameTest
    {
        const string WORLDMAP = "UI/WorldmapPanel(Clone)/";

        [Fact]
        public void Scratch()
        {
            EnterWorld("jk-scratch@example.com", "Scratch");
            WaitForScreen("Title \"Meadow\"", 5f);
            Click("UI/MainMenuPanel(Clone)/ContentMain/MapButton");
            Wait(1f);
            System.IO.File.WriteAllText("/tmp/jk/screen1.txt", Screen);
            Click("UI/MapPanel(Clone)/WolrdMap");
            Wait(2f);
            System.IO.File.WriteAllText("/tmp/jk/screen2.txt", Screen);
        }
    }
}
