/*
 * Covers the world's menus and the first-play flow: the intro movie and cut scene on a character's
 * first Play, their skipping on later plays, the calendar fed by the server clock, the effects
 * setting, log-out and the screenshot upload. Enter is the shared route into the world and passes
 * the intro, so every test that uses it starts after the character's first play. One test pins
 * GameServer.Backend.Clock. Dispose, which xUnit calls after each test on that test's own
 * instance, restores the live clock so a fixed clock never carries over.
 */
using System;
using Game.GameBundle.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>In the world: the first play's intro, the calendar, the settings, the unit menu and the screenshot.</summary>
    public class WorldMenuTests : GameTest, IDisposable
    {
        public void Dispose() { GameServer.Backend.Clock = () => DateTime.Now; }

        const string MENU = "UI/MainMenuPanel(Clone)/";
        const string CALENDAR = "UI/CalendarPanel(Clone)/Board/Calendar/";

        /// <summary>From the start: log in, create the character, Play, the intro of a first play; ends in the world.</summary>
        void Enter(string email, string name)
        {
            LogIn(email);
            WaitForScreen("ChannelChoice(Clone)");
            CreateCharacter(name);
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NameText \"" + name);
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            PassIntro();
            WaitForIdle("the world");
        }

        [Fact]
        public void FirstPlayRunsTheMovieAndTheCutSceneThenEntersTheWorld()
        {
            LogIn("intro@example.com");
            WaitForScreen("ChannelChoice(Clone)");
            CreateCharacter("Newcomer");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NameText \"Newcomer");
            WaitForIdle("the channel screen");
            // Cleared just before Play, so the movie check below can only pass on a movie started
            // by this Play.
            Handheld.LastMovie = null;
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("MoviePanel(Clone)", 20f);
            WaitFor(() => Handheld.LastMovie == "Cut02_7.mp4", 10f, "the movie");
            WaitForScreen("ScreenAnnouncePanel(Clone)", 20f);
            Assert.Contains("Text \"ยินดีต้อนรับสู่ทุ่งหญ้า\"", Screen);
            Assert.Contains("ScreenImagePanel(Clone) <meadow>", Screen);
            WaitForScreen("Detail \"ขอให้สนุกกับการเดินทางนะ!\"", 20f);
            Assert.Contains("NameNPCRight \"ไกด์\"", Screen);
            // This click ends the cut scene's dialogue. The status bar and the player's name then
            // mark arrival in the world, with the popup gone.
            Click("UI/NPCPopupPanel(Clone)/NextButtonBarCutScene");
            WaitForScreen("PlayerStatusBarPanel(Clone)", 30f);
            WaitForScreen("PlayerName \"Newcomer\"");
            Assert.DoesNotContain("NPCPopupPanel(Clone)", Screen);
        }

        [Fact]
        public void PlayOfACharacterThatWasInTheWorldSkipsTheIntro()
        {
            // Enter has already made this character's first play, intro included. Leaving through
            // Change Character and pressing Play again makes the second play.
            Enter("again@example.com", "Returner");
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/SettingButton");
            WaitForScreen("SettingBoard(Clone)");
            Click("UI/SettingBoard(Clone)/ChangeCharacterButton");
            WaitForScreen("CharacterListPanel(Clone)", 20f);
            WaitForIdle("the character list");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NameText \"Returner");
            WaitForIdle("the channel screen");
            Handheld.LastMovie = null;
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("PlayerStatusBarPanel(Clone)", 30f);
            Assert.Null(Handheld.LastMovie);
        }

        [Fact]
        public void CalendarShowsTheServersDateTimeAndTodaysClimate()
        {
            DateTime now = new DateTime(2024, 12, 9, 10, 30, 0);   // December: winter
            GameServer.Backend.Clock = () => now;
            Enter("calendar@example.com", "Almanac");
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/CalendarButton");
            Assert.Equal("Winter", EngineHost.Find(CALENDAR + "SeasonButton/Text").GetComponent<UnityEngine.UI.Text>().text);
            string[] climates = { "sunshine", "rain", "snow", "fall", "firefly" };
            int[] dayClimate = { 0, 1, 0, 0, 2, 0, 3, 0, 4, 0, 1, 0, 0, 2, 0 };   // meadow.json "climate"[5]
            // The climate caption is the day followed by the month's MonthName value.
            Assert.Equal(now.Day + " " + (Game.OtherBundle.DataModel.MonthName)now.Month, EngineHost.Find(CALENDAR + "ClimateButton/Text").GetComponent<UnityEngine.UI.Text>().text);
            // The clock text may read the pinned minute or the minute before it; either is
            // accepted.
            Assert.Contains(EngineHost.Find(CALENDAR + "TimeButton/Text").GetComponent<UnityEngine.UI.Text>().text, new[] { now.ToString("HH:mm"), now.AddMinutes(-1).ToString("HH:mm") });
            // The climate is chosen per pair of days, at index (Day - 1) / 2 capped at 14. For day
            // 9 that index is 4, dayClimate[4] is 2, so the icon must be icon_climate_snow; days
            // 29 to 31 all use the last entry.
            Assert.Equal("icon_climate_" + climates[dayClimate[Math.Min((now.Day - 1) / 2, 14)]], EngineHost.Find(CALENDAR + "ClimateButton/Background").GetComponent<UnityEngine.UI.Image>().sprite.name);
            // The highlighted-day check runs only for days up to 30.
            if (now.Day <= 30) Assert.True(EngineHost.Find("UI/CalendarPanel(Clone)/Board/day (" + now.Day + ")").GetComponent<UnityEngine.UI.Image>().enabled);
        }

        [Fact]
        public void EffectsOffIsSavedAndSilencesEffectsThenChangeCharacterGoesToTheList()
        {
            Enter("settings@example.com", "Quiet");
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/SettingButton");
            WaitForScreen("SettingBoard(Clone)");
            // Clicking the On label turns effects off. The Off label replaces it, and config.json
            // is read back to show the setting was written, holding "SoundEffect":true.
            Click("UI/SettingBoard(Clone)/SoundEffect/SoundEffectTapImage/SoundEffectOnText");
            Assert.Contains("\"SoundEffect\":true", System.IO.File.ReadAllText(System.IO.Path.Combine(Home, "config.json")));
            Assert.Contains("SoundEffectOffText", Screen);
            Assert.DoesNotContain("SoundEffectOnText", Screen);
            // Any effect already playing, such as the one from the settings click, is stopped
            // first. That way the check after the next click sees only what that click started.
            foreach (AudioSource source in EngineHost.Find("SoundEffect").GetComponents<AudioSource>()) source.Stop();
            Click("UI/SettingBoard(Clone)/ChangeCharacterButton");   // plays effect 1004
            Assert.DoesNotContain(EngineHost.Find("SoundEffect").GetComponents<AudioSource>(), source => source.isPlaying);
            WaitForScreen("CharacterListPanel(Clone)", 20f);
            WaitForScreen("NameText \"Quiet\"");
        }

        [Fact]
        public void LogOutFromTheSettingsGoesBackToTheLoginScreen()
        {
            Enter("logout@example.com", "Leaver");
            Click(MENU + "SwitchButton");
            Click(MENU + "ContentMain/SettingButton");
            WaitForScreen("SettingBoard(Clone)");
            Click("UI/SettingBoard(Clone)/LogOutButton");
            WaitForScreen("LoginPanel(Clone)", 20f);
            Assert.DoesNotContain("PlayerStatusBarPanel(Clone)", Screen);
        }

        [Fact]
        public void ScreenshotFromTheMiniMenuIsUploadedThroughTheSignIn()
        {
            Enter("shot@example.com", "Snapper");
            // Clears the recorded uploads and sets a user id, which makes the game signed in. The
            // finally block clears the id so no later test starts signed in.
            Facebook.Unity.FacebookStandIn.Reset();
            Facebook.Unity.FacebookStandIn.StandInUserId = "4242";
            try
            {
                Click("UI/MiniMenuPanel(Clone)/Button");
                WaitFor(() => Facebook.Unity.FacebookStandIn.Uploads.Count == 1, 5f, "the upload");
            }
            finally { Facebook.Unity.FacebookStandIn.StandInUserId = null; }
            Facebook.Unity.GraphCall upload = Facebook.Unity.FacebookStandIn.Uploads[0];
            Assert.Equal("me/photos", upload.Query);
            Assert.Equal(Facebook.Unity.HttpMethod.POST, upload.Method);
            Assert.Null(upload.Result.Error);
            // Latin-1 maps each byte to one character, so the multipart body can be searched as
            // text for the file name and the PNG signature bytes.
            string body = System.Text.Encoding.Latin1.GetString(upload.Form.data);
            Assert.Contains("Screenshot.png", body);
            Assert.Contains("\x89PNG", body);
        }
    }
}
