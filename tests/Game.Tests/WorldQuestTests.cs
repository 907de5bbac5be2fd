/*
 * Runs the guide's main quest MQ001 and the board's side quest BQ001 through the client against
 * the in-process backend. The helpers chain together: Tap touches a unit where it stands,
 * TalkToGuide targets the NPC named Guide and opens its dialogue, and AcceptQuest takes the offer
 * and waits until the client holds MQ001. Each step is then checked in three views: the Screen
 * text, the client's quest through Map.GetQuest, and the server's record through Log.
 */
using System.Linq;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>In the world: the NPC's quest (talk, accept, progress, follow, delete, complete and its reward).</summary>
    public class WorldQuestTests : GameTest
    {
        /// <summary>A tap on the unit where the screen shows it (finger down, up, lifted).</summary>
        internal static void Tap(BaseUnit unit)
        {
            EngineHost.Touch(unit.Position, TouchPhase.Began);
            Wait(0.1f);
            EngineHost.Touch(unit.Position, TouchPhase.Ended);
            Wait(0.1f);
            EngineHost.Touch(unit.Position, TouchPhase.Canceled);
            Wait(0.1f);
        }

        /// <summary>Taps the guide and the interact button: the guide's dialogue opens.</summary>
        static void TalkToGuide()
        {
            // Single throws unless exactly one NPC on the current map is named Guide.
            NPC guide = (NPC)Map.cMap.GetMapWorld().GetUnitStore(UnitType.NPC).Values.Cast<NPC>().Single(n => n.NPCName == "Guide");
            Tap(guide);
            // The interact click is held back until the tap has made the guide the target.
            WaitFor(() => Map.GetTarget() == guide, 5f, "the guide targeted");
            Click("UI/ShortcutPanel(Clone)/InteractiveButton");
        }

        const string CHOICE = "UI/NPCPopupPanel(Clone)/Info/Buttons/TextLayout/NPCButtonChoice(Clone)";
        const string DETAIL = "UI/QuestDetailPanel(Clone)/Info/Buttons/";

        static GameServer.QuestLog Log(string name)
        {
            // Reads the server-side quest log of the character found by name in Backend.Store.
            return GameServer.QuestLog.Of(Backend.Store.Find(name));
        }

        /// <summary>Talks to the guide and accepts the quest it offers.</summary>
        static void AcceptQuest()
        {
            TalkToGuide();
            WaitForScreen("Slime trouble");
            Click(CHOICE);
            // The ?. makes a button that does not exist yet read as null, which is not true, so
            // the wait goes on instead of throwing.
            WaitFor(() => EngineHost.Find(DETAIL + "ConfirmButton")?.activeInHierarchy == true, 10f, "the offer's Accept button");
            Click(DETAIL + "ConfirmButton");
            // Finishes only once the client itself holds MQ001, not just after the click.
            WaitFor(() => Map.GetQuest("MQ001") != null, 10f, "the quest taken");
        }

        [Fact]
        public void TheGuidesQuestIsTakenDoneAndRewarded()
        {
            EnterWorld("ji-quest@example.com", "Questor");
            AcceptQuest();
            // The quest button's alert badge counts 1 for the new quest.
            WaitForScreen("QuestButton (off)\n        AlertCount\n          Value \"1\"");
            Assert.Contains("MQ001", Log("Questor").Taken.Keys);
            Click("UI/SwitchTarget(Clone)");
            WaitForScreen("Name \"Slime\"");
            // Two attack cycles kill the slime. That meets the quest's first goal and drops the
            // herb needed for the second.
            for (int i = 0; i < 2; i++)
            {
                EngineHost.Press("UI/ShortcutPanel(Clone)/MainActionButton");
                Wait(0.2f);
                EngineHost.Release("UI/ShortcutPanel(Clone)/MainActionButton");
                Wait(0.5f);
            }
            WaitFor(() => Map.GetQuest("MQ001").Behaviors[0].Success, 10f, "the slime goal");
            WaitFor(() => EngineHost.Find("UI/PickItemPanel(Clone)/PickButton")?.activeInHierarchy == true, 10f, "the herb to pick");
            Click("UI/PickItemPanel(Clone)/PickButton");
            WaitFor(() => Map.GetQuest("MQ001").Behaviors[1].Success, 10f, "the herb goal");
            // The server's stored progress for MQ001 must equal exactly these three values.
            Assert.Equal(new[] { 1, 4, 0 }, Log("Questor").Taken["MQ001"]);
            TalkToGuide();
            WaitForScreen("Title \"Slime trouble\"");
            Assert.Contains("Image <icon_gold>\n          Text \"100\"", Screen);
            // Talking to the guide meets goal 2, so all three goals are met before the complete
            // panel is confirmed.
            Assert.True(Map.GetQuest("MQ001").Behaviors[2].Success);
            WaitForScreen("QuestName \"Slime trouble\"");
            Click("UI/QuestCompletePanel(Clone)/ConfirmButton");
            // One wait covers both conditions: the quest gone from the client and the gold at 600
            // after the 100 reward.
            WaitFor(() => Map.GetQuest("MQ001") == null && Map.GetPlayerStatus().Gold == 600, 10f, "the reward");
            Assert.Equal(105, Map.GetAccount().Crystal);
            Assert.Contains("MQ001", Log("Questor").Done);
            Assert.DoesNotContain("QuestCompletePanel(Clone)", Screen);
        }

        [Fact]
        public void AScenarioQuestCannotBeAbandonedASideQuestLeavesTheList()
        {
            EnterWorld("ji-abandon@example.com", "Abandoner");
            AcceptQuest();
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Click("UI/MainMenuPanel(Clone)/ContentMain/QuestButton");
            WaitForScreen("Title \"Slime trouble\"");
            Click("UI/QuestMissionPanel(Clone)/Info/List/QuestInfoPanel(Clone)/Detail");
            // A scenario quest shows the cannot-abandon badge in place of the Abandon button.
            WaitFor(() => EngineHost.Find(DETAIL + "NonAbandonedButton")?.activeInHierarchy == true, 10f, "the scenario quest's cannot-abandon badge");
            Assert.False(EngineHost.Find(DETAIL + "AbandonedButton").activeInHierarchy);
            Click("UI/MainMenuPanel(Clone)/SwitchButton");

            // BQ001 is taken from the quest board through OtherNpcTests' helpers, and then it
            // shows under the Side tab.
            OtherNpcTests.OpenBoard();
            OtherNpcTests.Accept(0, "BQ001");
            Click("UI/QuestBarPanel(Clone)/ExitButton");
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Click("UI/MainMenuPanel(Clone)/ContentMain/QuestButton");
            Click("UI/QuestPanel(Clone)/TapList/Side");
            WaitForScreen("Title \"Herb delivery\"");
            Click("UI/QuestMissionPanel(Clone)/Info/List/QuestInfoPanel(Clone)/Detail");
            WaitFor(() => EngineHost.Find(DETAIL + "AbandonedButton")?.activeInHierarchy == true, 10f, "the Abandon button");
            Click(DETAIL + "AbandonedButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // Abandoning removes the quest from the client, then from the server's taken list,
            // then removes its row from the list.
            WaitFor(() => Map.GetQuest("BQ001") == null, 10f, "the quest gone");
            Assert.DoesNotContain("BQ001", Log("Abandoner").Taken.Keys);
            WaitFor(() => !Screen.Contains("QuestInfoPanel(Clone)"), 10f, "the row gone");
        }

        [Fact]
        public void FollowOpensTheMapOnTheQuestsMap()
        {
            EnterWorld("ji-follow@example.com", "Follower");
            AcceptQuest();
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Click("UI/MainMenuPanel(Clone)/ContentMain/QuestButton");
            WaitForScreen("Title \"Slime trouble\"");
            Click("UI/QuestMissionPanel(Clone)/Info/List/QuestInfoPanel(Clone)/Detail");
            WaitFor(() => EngineHost.Find(DETAIL + "FollowButton")?.activeInHierarchy == true, 10f, "the Follow button");
            Click(DETAIL + "FollowButton");
            WaitForScreen("MapPanel(Clone)");
            // Follow must open the map on the quest's own map, the meadow.
            WaitForScreen("Map <meadow>");
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            Assert.DoesNotContain("MapPanel(Clone)", Screen);
        }

        [Fact]
        public void TalkingBeforeTheGoalsAreMetNeitherCompletesNorOffersTheQuestAgain()
        {
            EnterWorld("ji-early@example.com", "Eager");
            AcceptQuest();
            TalkToGuide();
            // With MQ001 taken but its goals unmet, talking gives only the greeting and a Goodbye
            // choice.
            WaitForScreen("Detail \"Hello, Eager.\"");
            Assert.Contains("NPCButtonChoice(Clone)\n            Text \"Goodbye\"", Screen);
            Assert.DoesNotContain("Slime trouble", Screen);
            Assert.DoesNotContain("QuestCompletePanel(Clone)", Screen);
            // Completing stays null on the server, so this talk did not start the quest's
            // completion.
            Assert.Null(Log("Eager").Completing);
            Click(CHOICE);
            // Clicking the choice, Goodbye, closes the dialogue. The wait looks for the popup with
            // its HeaderName child gone from the dump.
            WaitFor(() => !Screen.Contains("NPCPopupPanel(Clone)\n    HeaderName"), 10f, "the dialogue closed");
        }
    }
}
