using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void PatchDownloadsTheDataSetOnceThenTheLoginScreenOpens()
        {
            Start();
            WaitForScreen("LoginPanel(Clone)", 20f);
            Assert.True(File.Exists(Path.Combine(Home, "res", "db", "item_db.json")));
            string patchState = File.ReadAllText(Path.Combine(Home, "patcher.json"));
            Assert.Contains("\"loaded\":", patchState);

            System.DateTime written = File.GetLastWriteTimeUtc(Path.Combine(Home, "res", "db", "item_db.json"));
            EngineHost.Clear();
            Start();
            WaitForScreen("LoginPanel(Clone)", 20f);
            Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(Home, "res", "db", "item_db.json")));
        }

        [Fact]
        public void LoginWithEmailReachesTheChannelScreen()
        {
            LogIn("player@example.com");
            WaitForScreen("ChannelChoice(Clone)");
            Assert.Contains("PopulationText", Screen);
        }
    }
}
