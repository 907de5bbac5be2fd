/*
 * Test panel that shows the configured server address and follows the same patcher event flow as
 * PatcherPanel, without any progress display. Init registers the six patcher handlers, the two
 * button clicks and a per-frame callback. Run starts patching through the load controller. The
 * panel appears on preload, a failure queues another Patcher call after a timer, and completion
 * opens the login scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Service;

namespace Game.GameBundle.UI.Patcher {
    public class SelectIPForTest : BaseUIPanel {

      [UIPath("IP/IPText")]
      Text mIPText;

      [UIPath("Background/Text")]
      private Text mText;

      [UIPath("IPButton")]
      private Button mIPButton;

      [UIPath("NewIPInputField")]
      private InputField mNewIp;

      [UIPath("NewIPButton")]
      private Button mNewIPButton;


        LoadController cLoad;
        GameBundle bGame;
        SceneController cScene;

        string filename;
        WWW loader;

        public SelectIPForTest() {
        }

        /// <summary>
        /// Fills the IP label with the server address setting.
        /// </summary>
        public override void Create() {
            mIPText.text = Service.SystemResource.Instance.GetConfigString("server");
        }

        public override void Init(object[] arguments) {

          bGame.AddListener((int)GameBundle.Event.PATCHER_START, OnPatcherStart);
          bGame.AddListener((int)GameBundle.Event.PATCHER_PRELOAD, OnPatcherPreload);
          bGame.AddListener((int)GameBundle.Event.PATCHER_LOAD, OnPatcherLoad);
          bGame.AddListener((int)GameBundle.Event.PATCHER_UPDATE, OnPatcherUpdate);
          bGame.AddListener((int)GameBundle.Event.PATCHER_FAILURE, OnPatcherFailure);
          bGame.AddListener((int)GameBundle.Event.PATCHER_COMPLETE, OnPatcherComplete);

          // Both buttons only call Core.LockUI in the handlers below.
          mIPButton.onClick.AddListener(OnIP);
          mNewIPButton.onClick.AddListener(OnNewIP);

          AddOnUpdate(OnUpdateFileLoader);
        }

        void OnIP() {
          Core.LockUI();
        }

        void OnNewIP() {
          Core.LockUI();
        }

        private void OnPatcherLoad(int evt, object[] arguments) {
          // Stores the file name (index 0) and the WWW request (index 1) from the load event, the
          // same argument layout that PatcherPanel reads.
          this.filename = (string)arguments[0];
          this.loader = (WWW)arguments[1];
        }

        private void OnUpdateFileLoader() {

        }

        private void OnPatcherStart(int evt, object[] arguments) {
        }

        private void OnPatcherPreload(int evt, object[] arguments) {
          // The panel stays hidden until the patcher reaches preload.
          Show();
        }

        private void OnPatcherUpdate(int evt, object[] arguments) {

        }

        private void OnPatcherFailure(int evt, object[] arguments) {
          // Each failure schedules exactly one retry of Patcher after the timer; a retry that
          // fails again schedules the next one.
          AddTimer(10, (timer, args) => {
            this.cLoad.Patcher();
          });
        }

        private void OnPatcherComplete(int evt, object[] arguments) {

          cScene.Create<Game.GameBundle.Scene.LoginScene>();

        }

        public override void Run() {
          // The handlers registered in Init must already be in place when this runs, or events
          // raised during patching would not reach the panel.
          this.cLoad.Patcher();
        }

        public override void Destroy() {
          // Releases the per-frame callback and all six patcher listeners before the base
          // teardown.
          RemoveOnUpdate(OnUpdateFileLoader);

          bGame.RemoveListener((int)GameBundle.Event.PATCHER_START, OnPatcherStart);
          bGame.RemoveListener((int)GameBundle.Event.PATCHER_LOAD, OnPatcherLoad);
          bGame.RemoveListener((int)GameBundle.Event.PATCHER_PRELOAD, OnPatcherPreload);
          bGame.RemoveListener((int)GameBundle.Event.PATCHER_UPDATE, OnPatcherUpdate);
          bGame.RemoveListener((int)GameBundle.Event.PATCHER_FAILURE, OnPatcherFailure);
          bGame.RemoveListener((int)GameBundle.Event.PATCHER_COMPLETE, OnPatcherComplete);
          base.Destroy();
        }
    }
}
