/*
 * Enters the world with a fresh character, drives NPC dialogue and the Merchant's quest board by
 * tapping and clicking engine paths, and then checks the screen dump against the backend's quest
 * log. TalkTo makes an NPC the target before pressing interact. ClickChild reaches same-named
 * buttons by index. OpenBoard and Accept build on both and wait on the screen text between clicks,
 * so each step starts only once the previous panel has shown.
 */
using System.Linq;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>In the world: an NPC's dialogue (portrait, typed line, choice, Next, close) and the Merchant's quest board.</summary>
    public class OtherNpcTests : GameTest
    {
        /// <summary>
        /// Paths to the dialogue popup, its choice and line button rows, and the quest board with
        /// its mission rows and detail panel.
        /// </summary>
        const string POPUP = "UI/NPCPopupPanel(Clone)/";
        const string LAYOUT = POPUP + "Info/Buttons/Layout";
        const string TEXTS = POPUP + "Info/Buttons/TextLayout";
        const string BOARD = "UI/QuestBarPanel(Clone)/";
        const string ROWS = "UI/QuestBarMissionPanel(Clone)/Info/List";
        const string DETAIL = "UI/QuestBarDetailPanel(Clone)/Info/";

        /// <summary>Taps the NPC (finger down, up, lifted) and the interact button: its dialogue opens.</summary>
        static void TalkTo(string name)
        {
            // Single throws unless exactly one NPC on the current map carries that name.
            NPC npc = Map.cMap.GetMapWorld().GetUnitStore(UnitType.NPC).Values.Cast<NPC>().Single(n => n.NPCName == name);
            // The began, ended and canceled phases, each a tenth of a second apart, give a full
            // tap that ends with the finger lifted.
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended, TouchPhase.Canceled })
            {
                EngineHost.Touch(npc.Position, phase);
                Wait(0.1f);
            }
            // The interact button is pressed only after the tap has made this NPC the map's
            // target, and the wait fails after five seconds.
            WaitFor(() => Map.GetTarget() == npc, 5f, name + " targeted");
            Click("UI/ShortcutPanel(Clone)/InteractiveButton");
        }

        /// <summary>The button at that place among its layout's children (they share one name).</summary>
        static void ClickChild(string parent, int index, string child = null)
        {
            // Find returns null for a missing path, so the layout must already be on screen, and
            // the index must lie within its child count.
            Transform button = EngineHost.Find(parent).transform.GetChild(index);
            // With a child name, the click lands on that named object inside the row; without one,
            // it lands on the row itself.
            EngineHost.Click((child == null ? button : button.Find(child)).gameObject);
            Wait(0.1f);
        }

        /// <summary>
        /// A missing object counts as not shown, and so does one hidden through an inactive parent.
        /// </summary>
        static bool Shown(string path) { return EngineHost.Find(path)?.activeInHierarchy == true; }

        /// <summary>The number on a tab's badge, null while the badge is hidden.</summary>
        static string Badge(string tab)
        {
            // The badge text is read only while its image is active, so a hidden badge gives null
            // even if it still holds an old number.
            return Shown(BOARD + tab + "/Background/Image") ? EngineHost.Find(BOARD + tab + "/Background/Image/Text").GetComponent<Text>().text : null;
        }

        /// <summary>
        /// Builds the quest log from the character the backend stores under that name.
        /// </summary>
        static GameServer.QuestLog Log(string name) { return GameServer.QuestLog.Of(Backend.Store.Find(name)); }

        /// <summary>Talks to the Merchant and picks its quest board: the Side tab's rows.</summary>
        internal static void OpenBoard()
        {
            TalkTo("Merchant");
            WaitForScreen("NPCButtonChoice(Clone) <npc_button_questbar>");
            // The second choice in the row is the one that opens the board, after its button has
            // been seen on screen.
            ClickChild(LAYOUT, 1);
            WaitForScreen("Title \"Slime culling\"");
        }

        /// <summary>A row's detail, accepted on the confirmation; the quest joins the quest log.</summary>
        internal static void Accept(int row, string id)
        {
            ClickChild(ROWS, row, "Detail");
            WaitFor(() => Shown(DETAIL + "Buttons/AcceptButton"), 10f, "the Accept button");
            Click(DETAIL + "Buttons/AcceptButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // The client's map knowing the quest marks the accept as complete.
            WaitFor(() => Map.GetQuest(id) != null, 10f, id + " taken");
        }

        [Fact]
        public void TheGuideShowsHisPortraitTypesHisLinesAndClosesAfterNext()
        {
            EnterWorld("npc-talk@example.com", "Talker");
            TalkTo("Guide");
            // "Hell" is a prefix of the full line, so this first sees the line part-way through
            // being typed, and the next wait sees it finished.
            WaitForScreen("Detail \"Hell\"");
            WaitForScreen("Detail \"Hello, Talker. Could you help me?\"");
            // The dump indents each child under its parent, so this checks that the name, avatar
            // and eye lines appear one after another.
            Assert.Contains("NameNPC \"Guide\"\n    ActionAvatarRight <a1>\n    EyeAvaterRight <e1>", Screen);
            Assert.DoesNotContain("PlayerStatusBarPanel(Clone)", Screen);
            // The second line button moves the dialogue on to the quest description.
            ClickChild(TEXTS, 1);
            WaitForScreen("Detail \"A slime spoils the meadow's herbs. Defeat it, gather four herbs and report back to the Guide.\"");
            Assert.Contains("NPCButtonChoice(Clone) <npc_button_talk>", Screen);
            ClickChild(LAYOUT, 0);
            WaitForScreen("Detail \"Come back when you are ready, Talker.\"");
            Assert.Contains("NPCButtonChoice(Clone) <npc_button_exit>", Screen);
            ClickChild(LAYOUT, 0);
            WaitForScreen("PlayerStatusBarPanel(Clone)");
            Assert.DoesNotContain("NPCPopupPanel(Clone)", Screen);
            // After the player declines, the server holds no offered quest for the character.
            Assert.Null(Log("Talker").Offered);
        }

        [Fact]
        public void TheMerchantsBoardsQuestsAreTakenHandedInAndGivenUp()
        {
            EnterWorld("npc-board@example.com", "Boarder");
            OpenBoard();
            // Before anything is taken, the badges count two Side rows and one Daily row.
            Assert.Equal("2", Badge("SideQuest"));
            Assert.Equal("1", Badge("DailyQuest"));
            ClickChild(ROWS, 0, "Detail");
            WaitForScreen("QuestName \"Herb delivery\"");
            Assert.Contains("ObjectiveInfo(Clone) \"Bring 3 Herbs\"", Screen);
            Assert.Contains("Image <icon_gold>\n                Text \"60\"", Screen);

            Accept(0, "BQ001");
            Assert.Contains("BQ001", Log("Boarder").Taken.Keys);
            Click(BOARD + "SideQuest");
            WaitForScreen("Title \"Herb delivery\"");
            // Taking BQ001 lowers the Side badge from 2 to 1.
            Assert.Equal("1", Badge("SideQuest"));
            ClickChild(ROWS, 0, "Detail");
            WaitFor(() => Shown(DETAIL + "Buttons/ConfirmButton"), 10f, "the hand-in button");
            Assert.Equal(Color.green, EngineHost.Find(DETAIL + "Detail/Layout/Objective/Continers/ObjectiveInfo(Clone)").GetComponent<Text>().color);
            Click(DETAIL + "Buttons/ConfirmButton");
            // The reward lifts gold from the starting 500 to 560.
            WaitFor(() => Map.GetQuest("BQ001") == null && Map.GetPlayerStatus().Gold == 560, 10f, "the reward");
            Assert.Contains("BQ001", Log("Boarder").Done);
            // Item id 2 must leave both the client's inventory and the server's stored bag.
            WaitFor(() => Map.GetInventoryManager().Find(i => i.Id == 2) == null, 10f, "the 3 Herbs delivered");
            Assert.DoesNotContain(Backend.Store.Find("Boarder").Inventory, i => i.ItemId == 2);
            WaitFor(() => !Screen.Contains("Herb delivery"), 10f, "the quest off the board");
            Assert.Contains("Money\n      value \"560\"", Screen);

            Accept(0, "BQ002");
            Click(BOARD + "ExitButton");
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            // The accepted BQ002 also shows in the main menu's quest panel under the Side tab.
            Click("UI/MainMenuPanel(Clone)/ContentMain/QuestButton");
            Click("UI/QuestPanel(Clone)/TapList/Side");
            WaitForScreen("Title \"Slime culling\"");
            Assert.Contains("ประเภท : ล่ามอน", Screen);   // its goal's type, as the board shows it
            // The switch button is pressed again so the main menu closes before the Merchant is
            // tapped again.
            Click("UI/MainMenuPanel(Clone)/SwitchButton");
            OpenBoard();
            Click(BOARD + "DailyQuest");
            WaitForScreen("Title \"Potion stock\"");
            Click(BOARD + "SideQuest");
            WaitForScreen("Title \"Slime culling\"");
            ClickChild(ROWS, 0, "Detail");
            WaitFor(() => Shown(DETAIL + "Buttons/AbandonedButton"), 10f, "the Abandon button");
            Click(DETAIL + "Buttons/AbandonedButton");
            WaitForScreen("AlertPanel(Clone)");
            Click(ALERT_OK);
            // Abandoning needs the confirmation, and afterwards the quest is gone from the client
            // and the server's taken list is empty.
            WaitFor(() => Map.GetQuest("BQ002") == null, 10f, "BQ002 given up");
            Assert.Empty(Log("Boarder").Taken);

            Click(BOARD + "ExitButton");
            WaitForScreen("PlayerStatusBarPanel(Clone)");
            Assert.DoesNotContain("QuestBarPanel(Clone)", Screen);
        }

        [Fact]
        public void AQuestAboveTheCharactersLevelIsLocked()
        {
            EnterWorld("npc-lock@example.com", "Lowly");
            OpenBoard();
            Click(BOARD + "DailyQuest");
            // The locked row's title is drawn in grey, with a Lock child listed under it in the
            // dump.
            WaitForScreen("Title \"Potion stock\" RGBA(0.500, 0.500, 0.500, 1.000)\n            Image\n            Lock");
            ClickChild(ROWS, 0, "Detail");
            WaitFor(() => Shown(DETAIL + "Buttons/NonAcceptButton"), 10f, "the greyed Accept button");
            // The greyed button takes the place of Accept, and the two are never shown together.
            Assert.False(Shown(DETAIL + "Buttons/AcceptButton"));
        }
    }
}
