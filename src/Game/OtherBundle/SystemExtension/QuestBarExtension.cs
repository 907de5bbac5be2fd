/*
 * Opens the quest bar panel in player mode or NPC mode from server packets, and fills it with
 * quests as they arrive. A per-type badge number compares the server's quest counts with local
 * config entries keyed by character id. Those entries are "<id>_questbar_<type>_count" for the
 * quest count, "<id>_questbar_<type>_<i>" for each quest id, and
 * "<id>_questbar_complete_<type>_count" for completions. For example, if the server reports 7, the
 * stored count is 5 and 2 are complete, the local figure is 3 and the badge shows 4.
 */
#pragma warning disable 109
namespace Game.OtherBundle.SystemExtension {
    public class QuestBarExtension : BaseUI.BaseSystemExtension<Game.GameBundle.Scene.MapScene> {
        public Game.GameBundle.Controller.PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;
        private Game.CasualBundle.Components.CombatPointerComponent mPointer;
        private Game.GameBundle.Controller.MapController cMap;
        private Game.GameBundle.Map.MapWorld mMap;
        private Game.GameBundle.Scene.MapScene mapScene;
        private const int QUEST_TYPE_SIZE = 5;
        /// <summary>
        /// One slot per quest type, indexed by the type's int value; its length matches
        /// QUEST_TYPE_SIZE.
        /// </summary>
        private short[] mQuestTypeNumber = new short[5];

        public QuestBarExtension(Game.GameBundle.Scene.MapScene scene) : base(scene) {
        }
        public override void Panel() {
            this.AddPanel<Game.OtherBundle.UI.QuestBar.QuestBarPanel>();
            this.AddPanel<Game.OtherBundle.UI.QuestBar.QuestBarMissionPanel>();
            this.AddPanel<Game.OtherBundle.UI.QuestBar.QuestBarDetailPanel>();
        }
        public override void Run() {
        }
        public override void Init() {
            Game.GameBundle.Network.PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add < System.Action < short[] > > ("QuestBarOpen", packetEvent.QuestBarOpen, OnOpenQuestBar);
            mPacketBinder.Add < System.Action < Game.GameBundle.DataModel.Quest.Quest > > ("QuestBarInfoPreLoad", packetEvent.QuestBarInfoPreLoad, OnQuestBarInfoPreLoad);
            mPacketBinder.Add < System.Action > ("QuestBarInfoEndLoad", packetEvent.QuestBarInfoEndLoad, OnQuestBarInfoEndLoad);
            mPacketBinder.Add < System.Action > ("QuestBarNPCOpen", packetEvent.QuestBarNPCOpen, OnOpenQuestBarNPC);
            mPacketBinder.Add < System.Action < string, Game.GameBundle.DataModel.Quest.QuestType > > ("QuestBarComplete", packetEvent.QuestBarComplete, SaveQuestSelectComplete);
            Game.OtherBundle.UI.QuestBar.QuestBarPanel questBarPanel = this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ();
            questBarPanel.AddListener(Game.OtherBundle.UI.QuestBar.QuestBarPanel.EVENT_QUESTBAR_CLOSE, OnQuestBarClose);
        }

        /// <summary>
        /// The loop reads indices 0 to 4, so the packet array needs at least five entries. The
        /// local counts are reloaded first so that each badge uses current config.
        /// </summary>
        private void OnOpenQuestBar(short[] numberquest) {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnHidePanel();
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().QuestBarMode(true);
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().SelectQuestBarCurrentTap();
            LoadQuestBarNumber();
            for (int i = 0; i < 5; i++) {
                // A negative difference, meaning more stored than the server reports, is shown as
                // 0.
                var ACTIVION_QUEST = numberquest[i] - mQuestTypeNumber[i];
                if (ACTIVION_QUEST > 0) this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().AddNumberOnQuest(i, ACTIVION_QUEST);
                else this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().AddNumberOnQuest(i, 0);
            }
        }

        private void OnQuestBarInfoPreLoad(Game.GameBundle.DataModel.Quest.Quest q) {
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().OnAddQuestBarInfo(q);
        }

        private void OnQuestBarInfoEndLoad() {
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().OnQuestBarInfoEndLoad();
        }

        /// <summary>
        /// In NPC mode the main menu is shown and the quest bar switches to its NPC tab.
        /// </summary>
        private void OnOpenQuestBarNPC() {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnHidePanel();
            this.GetPanel < Game.GameBundle.UI.MainMenuPanel > ().Show();
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().QuestBarMode(false);
            this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ().SelectQuestBarNpcCurrentTap();
        }

        /// <summary>
        /// Each slot is reset to 0 first, so a type with no stored count shows 0. Completions are
        /// subtracted only when a count exists, and the result is kept at 0 or above.
        /// </summary>
        private void LoadQuestBarNumber() {
            Game.GameBundle.DataModel.MMO.Status status = mScene.GetPlayerStatus();
            for (int i = 0; i < QUEST_TYPE_SIZE; i++) {
                mQuestTypeNumber[i] = 0;
                string temp = status.CharId + "_questbar_" + i + "_count";
                if (Service.SystemResource.Instance.HasConfig(temp)) {
                    int cnt = Service.SystemResource.Instance.GetConfigInt(temp);
                    temp = status.CharId + "_questbar_complete_" + i + "_count";
                    if (Service.SystemResource.Instance.HasConfig(temp)) {
                        int complete = Service.SystemResource.Instance.GetConfigInt(temp);
                        cnt -= complete;
                    }
                    if (cnt > 0) mQuestTypeNumber[i] = (short) cnt;
                    else mQuestTypeNumber[i] = 0;
                }
            }
        }

        /// <summary>
        /// Searches the stored quest ids for this type, indices 0 to count-1, and increments the
        /// completion counter on the first match, then saves the config so it persists. If nothing
        /// matches, nothing is written. For example, a match at "&lt;id&gt;_questbar_2_1" with no
        /// completion key yet sets "&lt;id&gt;_questbar_complete_2_count" to 1.
        /// </summary>
        private void SaveQuestSelectComplete(string Id, Game.GameBundle.DataModel.Quest.QuestType type) {
            Game.GameBundle.DataModel.MMO.Status status = mScene.GetPlayerStatus();
            int COMPLETE = 0;
            string temp = status.CharId + "_questbar_" + (int) type + "_count";
            int cnt = Service.SystemResource.Instance.GetConfigInt(temp);

            for (int i = 0; i < cnt; i++) {
                temp = status.CharId + "_questbar_" + (int) type + "_" + i;
                if (Service.SystemResource.Instance.HasConfig(temp)) {
                    string QUESTID = Service.SystemResource.Instance.GetConfigString(temp);
                    if (Id == QUESTID) {
                        temp = status.CharId + "_questbar_complete_" + (int) type + "_count";
                        if (Service.SystemResource.Instance.HasConfig(temp)) {
                            COMPLETE = Service.SystemResource.Instance.GetConfigInt(temp);
                        }
                        // COMPLETE starts at 0, so a missing counter becomes 1.
                        Service.SystemResource.Instance.SetConfig(status.CharId + "_questbar_complete_" + (int) type + "_count", (COMPLETE + 1));
                        Service.SystemResource.Instance.SaveConfig();
                        break;
                    }
                }
            }
        }

        private void OnQuestBarClose(int evt, object[] arg) {
        }

        public enum QuestBarMode {
            NONE,
            QUEST_BAR,
            QUEST_BAR_NPC
        }

        private void OnUpdate() {
        }

        public override void Destroy() {
            RemoveOnUpdate(OnUpdate);
            base.Destroy();
        }
    }
}
