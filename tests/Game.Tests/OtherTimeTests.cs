/*
 * Checks how the client follows the server's clock: map lighting by hour, the weather chosen for
 * each day, rain splashes across a map change and a climate switch, and the tutorial shown on a
 * first entry. Each test sets mTime, which the backend reads through the Clock delegate set in the
 * constructor. It then enters the world through GameTest's helpers and moves mTime to drive the
 * changes it waits for. Dispose puts the shared backend back on the real clock for later tests.
 */
using System;
using System.Linq;
using Game.GameBundle.Map;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The map's lighting and weather on the server's clock, the tutorial of a first entry.</summary>
    public class OtherTimeTests : GameTest, IDisposable
    {
        /// <summary>
        /// Path prefix of the tutorial panel's children, used for the page dots, the swipe image
        /// and the close button.
        /// </summary>
        const string TUTORIAL = "UI/TutorialDisplay(Clone)/";

        /// <summary>The server's clock, which a test moves (meadow.json "climate"[5]: the climate of days 1-2, 3-4, …).</summary>
        DateTime mTime;

        /// <summary>
        /// The lambda reads mTime on each call, so later assignments move the server's clock
        /// without registering anything again.
        /// </summary>
        public OtherTimeTests() { Backend.Clock = () => mTime; }

        /// <summary>
        /// The backend is one static instance for the whole run, so the frozen clock must not
        /// outlive this test.
        /// </summary>
        public void Dispose() { Backend.Clock = () => DateTime.Now; }

        /// <summary>The camera filter whose background is the map's colour of the time (TimeExtension).</summary>
        static Camera Filter { get { return Camera.main.transform.Find("SpriteLightKit").GetComponent<Camera>(); } }

        /// <summary>The climate effect under the camera, by its prefab's name, or null.</summary>
        static GameObject Weather(string name) { return Child(Camera.main.gameObject, name + "ParticleSystem(Clone)"); }

        /// <summary>Whether a rain splash shows on the map (ClimateExtension's "climates" container).</summary>
        static bool Splashing()
        {
            // No "climates" container yet means no splash.
            GameObject splashes = Child(Map.cMap.GetMapWorld().Object, "climates");
            return splashes != null && Array.Exists(splashes.GetComponentsInChildren<MeshRenderer>(), r => r.gameObject.activeSelf);
        }

        /// <summary>EnterWorld on a rainy day (the 3rd: meadow.json "climate"[5][1], RAIN); the rain's effect.</summary>
        GameObject EnterInTheRain(string email, string name)
        {
            // A day the map's climate table gives as rain, at noon.
            mTime = new DateTime(2024, 5, 3, 12, 0, 0);
            EnterWorld(email, name);
            WaitFor(() => Weather("Rain") != null, 5f, "the rain");
            return Weather("Rain");
        }

        /// <summary>
        /// Compares each channel to a 0xRRGGBB value within 0.01. Example: 0x6070A0 &gt;&gt; 16 is
        /// 0x60, which is 96, so red must be near 96/255 ≈ 0.376.
        /// </summary>
        static bool Near(Color a, int rgb)
        {
            return Mathf.Abs(a.r - (rgb >> 16) / 255f) < 0.01f && Mathf.Abs(a.g - (rgb >> 8 & 0xFF) / 255f) < 0.01f && Mathf.Abs(a.b - (rgb & 0xFF) / 255f) < 0.01f;
        }

        [Fact]
        public void TheMapsLightsFollowTheHourOfTheServersClock()
        {
            mTime = new DateTime(2024, 5, 1, 12, 0, 0);
            EnterWorld("ot-light@example.com", "Lamplit");
            GameObject lamp = Map.cMap.GetMapWorld().GetMapLayer("lightEnvironment").Lights[0].Light;
            GameObject playerLight = Child(Map.GetPlayer().Info.Object, "light");
            WaitFor(() => Near(Filter.backgroundColor, 0xFFFFFF), 5f, "noon's colour");      // meadow.json "time"
            Assert.False(lamp.activeSelf);          // "timeUse" 56: night, midnight, dawn
            Assert.False(playerLight.activeSelf);   // "playerLight": none at morning and noon

            // Moving the clock to the evening hour is enough; the client must pick up the new hour
            // without a reconnect.
            mTime = new DateTime(2024, 5, 1, 21, 0, 0);
            WaitFor(() => Near(Filter.backgroundColor, 0x6070A0), 30f, "night's colour");
            Assert.True(lamp.activeSelf);
            Assert.True(playerLight.activeSelf);
        }

        [Fact]
        public void TheDaysRainStartsAndStopsOnTheServersCalendar()
        {
            GameObject rain = EnterInTheRain("ot-rain@example.com", "Rainy");
            WaitFor(Splashing, 15f, "a splash");

            // A later day of the month outside the rainy range.
            mTime = new DateTime(2024, 5, 5, 12, 0, 0);
            WaitFor(() => !rain.GetComponent<ParticleSystem>().emission.enabled, 30f, "the rain stopped");
            // The rain's looping sound must stop along with its emission.
            Assert.DoesNotContain(Camera.main.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "rain");
            // Once emission stops, the effect object is destroyed after its last drops, so the
            // Unity null check turns true.
            WaitFor(() => rain == null, 15f, "the last drops gone");
        }

        [Fact]
        public void RainFallingWhenThePlayerChangesMapsSplashesOnTheNewMap()
        {
            EnterInTheRain("ot-puddle@example.com", "Puddler");
            // Retried until the backend reports the warp done, since the player may not yet be
            // placed where the server can move them.
            WaitFor(() => Backend.WarpToLand("Puddler", "yard"), 10f, "the player sent to the yard");
            WaitFor(() => Map.cMap.GetMapWorld().Name == "yard" && Splashing(), 20f, "a splash on the yard");
        }

        [Fact]
        public void RainReplacedByFallingLeavesTakesItsSplashesAway()
        {
            EnterInTheRain("ot-leaves@example.com", "Leafy");
            WaitFor(Splashing, 15f, "a splash");

            // A day the climate table maps to falling leaves.
            mTime = new DateTime(2024, 5, 13, 12, 0, 0);    // meadow.json "climate"[5][6], FALL
            WaitFor(() => Weather("LeafFall") != null, 30f, "the falling leaves");
            // The splashes are cleared from the container, not hidden.
            WaitFor(() => Child(Map.cMap.GetMapWorld().Object, "climates").transform.childCount == 0, 10f, "the splashes gone");
        }

        [Fact]
        public void AClimateTheMapForbidsClearsTheWeatherAndDoesNotStart()
        {
            GameObject rain = EnterInTheRain("ot-snow@example.com", "Snowless");

            // The server does give snow for this day; the map itself refuses it.
            mTime = new DateTime(2024, 5, 9, 12, 0, 0);     // snow, which meadow.json "climateData" forbids
            WaitFor(() => rain == null, 30f, "the rain cleared");
            Assert.Null(Weather("Snow"));
        }

        [Fact]
        public void AFirstEntryShowsTheTutorialWhosePagesSwipeAndWhoseCloseBringsTheHudBack()
        {
            // Without this, mTime keeps its default, DateTime.MinValue, and that is the time the
            // server would report.
            mTime = DateTime.Now;
            LogIn("ot-tutorial@example.com");
            CreateCharacter("Novice");
            Click("UI/CharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NameText \"Novice\"");
            WaitForIdle("the channel screen");
            Click("UI/ChannelCharacterInfoPanel(Clone)/PlayButton");
            WaitForScreen("NextButtonBarCutScene", 40f);
            Click("UI/NPCPopupPanel(Clone)/NextButtonBarCutScene");
            WaitForScreen("TutorialDisplay(Clone)", 30f);
            // The tutorial hides the world's HUD until it is closed.
            Assert.DoesNotContain("PlayerStatusBarPanel(Clone)", Screen);
            // Five page dots, and at most one of them lit.
            Assert.Equal(5, EngineHost.Find(TUTORIAL + "Container").transform.childCount);
            Assert.True(EngineHost.Find(TUTORIAL + "Container").transform.Cast<Transform>().Count(dot => dot.Find("ImageTrue").gameObject.activeSelf) <= 1);

            // A leftward drag turns to the gold page, and a rightward one then to the crystal
            // page.
            EngineHost.BeginDrag(TUTORIAL + "Image", -200, 0);
            EngineHost.EndDrag();
            Assert.Contains("Image <currency_gold>", Screen);
            EngineHost.BeginDrag(TUTORIAL + "Image", 200, 0);
            EngineHost.EndDrag();
            Assert.Contains("Image <currency_crystal>", Screen);

            // Lets the map banner's timer run out while the tutorial covers it.
            Wait(5f);   // the map banner's time runs out behind the tutorial
            Click(TUTORIAL + "CloseBtn");
            Assert.Contains("PlayerName \"Novice\"", Screen);
            Assert.DoesNotContain("TutorialDisplay(Clone)", Screen);
            // The server marks the character as having entered, so a later entry skips the intro.
            Assert.True(Backend.Store.Find("Novice").Entered);
            WaitFor(() => !Screen.Contains("AnnouncementPanel(Clone)"), 5f, "the map banner gone");
        }
    }
}
