/*
 * Relays NPC dialogue packets to NPCPopupPanel and hides or shows the rest of the map scene around
 * a talk. mTalk records whether the scene is hidden for a talk. Opening the popup hides the scene.
 * Closing the popup, the quest bar, the shop menu, the world map or the quest detail, or an
 * announcement talk event, shows the scene again. Because mTalk is checked before hiding or
 * showing, repeated events of the same kind change nothing.
 */
#pragma warning disable 109
namespace Game.OtherBundle.SystemExtension {
    public class NpcExtension : BaseUI.BaseSystemExtension<Game.GameBundle.Scene.MapScene> {
        public Game.GameBundle.Controller.PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;
        private Game.GameBundle.Controller.MapController cMap;
        private Game.CasualBundle.Components.CombatPointerComponent mPointer;
        private Game.GameBundle.DataModel.Unit.BaseUnit mSelectedStall;
        private bool mTalk;
        public NpcExtension(Game.GameBundle.Scene.MapScene scene) : base(scene) {
        }
        public override void Panel() {
            this.AddPanel<Game.OtherBundle.UI.Npc.NPCPopupPanel>();
        }
        public override void Init() {
            Game.GameBundle.Network.PacketEvent evt = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add < System.Action < string > > ("NPCMessage", evt.NPCMessage, OnNPCMessage);
            mPacketBinder.Add < System.Action < int, int, int > > ("NPCImage", evt.NPCImage, OnNPCImage);
            mPacketBinder.Add < System.Action < string[] > > ("NPCMenu", evt.NPCMenu, OnNPCMenu);
            mPacketBinder.Add < System.Action > ("NPCNextButton", evt.NPCNextButton, OnNPCNextButton);
            mPacketBinder.Add < System.Action > ("NPCCloseButton", evt.NPCCloseButton, OnNPCCloseButton);
            mPacketBinder.Add < System.Action > ("NPCUIExit", evt.NPCUIExit, OnNPCUIExit);
            Game.OtherBundle.UI.Npc.NPCPopupPanel npcPanel = this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ();
            // The open event runs OnCloseUI, which hides the scene, and the close event runs
            // OnShowUI, which brings it back.
            npcPanel.AddListener(Game.OtherBundle.UI.Npc.NPCPopupPanel.EVENT_OPEN_NPC_POPUP, OnCloseUI);
            npcPanel.AddListener(Game.OtherBundle.UI.Npc.NPCPopupPanel.EVENT_CLOSE_NPC_POPUP, OnShowUI);
            Game.OtherBundle.UI.QuestBar.QuestBarPanel questPanel = this.GetPanel < Game.OtherBundle.UI.QuestBar.QuestBarPanel > ();
            // QuestBarPanel and ShopMenuPanel are added in the Panel methods of QuestBarExtension
            // and ShopExtension, and these listeners rely on them being present.
            questPanel.AddListener(Game.OtherBundle.UI.QuestBar.QuestBarPanel.EVENT_QUESTBAR_CLOSE, OnShowUI);
            this.GetPanel < Game.OtherBundle.UI.Shop.ShopMenuPanel > ().AddListener(Game.OtherBundle.UI.Shop.ShopMenuPanel.EVENT_SHOP_CLOSE, OnShowUI);
            this.GetPanel < Game.GameBundle.UI.AnnouncementPanel > ().AddListener(Game.GameBundle.UI.AnnouncementPanel.EVENT_NPC_TALK, OnShowUI);
            this.GetPanel < Game.GameBundle.UI.Map.WorldmapPanel > ().AddListener(Game.GameBundle.UI.Map.WorldmapPanel.EVENT_CLOSE_MAP, OnShowUI);
            // Closing the quest detail also tells the player status bar that the hidden scene has
            // ended.
            this.GetPanel < Game.GameBundle.UI.Quest.QuestDetailPanel > ().AddListener(Game.GameBundle.UI.Quest.QuestDetailPanel.EVENT_CLOSE_QUEST, CheckUIShow);
        }
        /// <summary>
        /// These packet handlers pass their data to the popup unchanged.
        /// </summary>
        public void OnNPCMessage(string data) {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCMessage(data);
        }
        public void OnNPCImage(int viewId, int action, int eye) {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCImage(viewId, action, eye);
        }
        public void OnNPCMenu(string[] data) {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCMenu(data);
        }
        public void OnNPCNextButton() {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCNextButton();
        }
        public void OnNPCCloseButton() {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCCloseButton();
        }
        /// <summary>
        /// Unlike OnShowUI, this restores the scene whether or not mTalk is set, then lets the
        /// popup exit.
        /// </summary>
        private void OnNPCUIExit() {
            ShowScene();
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnNPCUIExit();
        }
        /// <summary>
        /// The guard keeps a second open event from hiding the scene again and re-showing the popup
        /// during a talk.
        /// </summary>
        private void OnCloseUI(int evt, object[] agument) {
            if (!mTalk) {
                HideScene();
                this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().Show();
            }
        }
        private void OnShowUI(int evt, object[] agument) {
            if (mTalk) ShowScene();
        }
        private void CheckUIShow(int evt, object[] agument) {
            if (mTalk) {
                ShowScene();
                this.GetPanel < Game.GameBundle.UI.Statusbar.PlayerStatusBarPanel > ().OnEndHideScene();
            }
        }
        /// <summary>
        /// The focus-target bar's IsTalkNpc flag is kept in step with mTalk here and in ShowScene.
        /// </summary>
        public void HideScene() {
            this.GetPanel < Game.GameBundle.UI.AnnouncementPanel > ().Hide();
            this.GetPanel < Game.GameBundle.UI.Statusbar.FocusTargetStatusBarPanel > ().IsTalkNpc = true;
            mScene.Hide();
            mTalk = true;
        }
        public void ShowScene() {
            mTalk = false;
            this.GetPanel < Game.GameBundle.UI.Statusbar.FocusTargetStatusBarPanel > ().IsTalkNpc = false;
            mScene.Show();
            // Restarts the minimap's updates once the scene is visible again.
            this.GetPanel < Game.GameBundle.UI.Map.MinimapPanel > ().ContinueOnUpdate();
        }
        public override void Destroy() {
            base.Destroy();
        }
    }
}
