/*
 * Drives the game from a cold start through its first screens: the patch step that fetches the
 * data set, the login screen, and a login that reaches the channel screen. Within one test,
 * EngineHost.Clear followed by Start acts as a fresh launch over the same Home folder, so the
 * later launch sees the files the earlier one wrote.
 */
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

            // The second launch must leave item_db.json untouched. An unchanged last-write time
            // shows the data set was not fetched again once patcher.json had recorded it.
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

        [Fact]
        public void UncheckingRememberForgetsTheSavedLogin()
        {
            // Pass one (remember on) expects no saved login yet, and its click turns the toggle
            // on. Pass two expects the login saved by pass one, and its click turns the toggle
            // off, which the final launch must honour.
            foreach (bool remember in new[] { true, false })
            {
                EngineHost.Clear();
                Start();
                WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null, 20f, "the login screen");
                Assert.Equal(!remember, Screen.Contains("[remember@example.com]"));   // saved by the login before, if any
                Type(LOGIN + "PreLogin/UsernameInputField", "remember@example.com");
                Type(LOGIN + "PreLogin/PasswordInputField", "secret");
                Click(LOGIN + "PreLogin/RememberPasswordToggle");
                Assert.Contains("RememberPasswordToggle (" + (remember ? "on" : "off") + ")", Screen);
                Click(LOGIN + "PreLoginButton/LoginButton");
                WaitForScreen("ChannelPanel(Clone)");
            }
            EngineHost.Clear();
            Start();
            WaitFor(() => EngineHost.Find(LOGIN + "PreLoginButton/LoginButton") != null, 20f, "the login screen");
            Assert.DoesNotContain("[remember@example.com]", Screen);
        }
    }
}
