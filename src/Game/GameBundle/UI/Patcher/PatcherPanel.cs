/*
 * Drives the patch-download screen from the patcher's events on the game bundle. Init subscribes
 * six patcher handlers and a per-frame callback, Destroy removes the same set, and Run starts
 * patching through the load controller. PATCHER_LOAD hands over the current file name and its WWW
 * request, which the per-frame callback polls to show that file's progress or error.
 * PATCHER_UPDATE drives the overall bar and percentage. Preload shows the panel, a failure
 * schedules another Patcher call, and completion opens the login scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Service;

namespace Game.GameBundle.UI.Patcher {
    public class PatcherPanel : BaseUIPanel {

      [UIPath("Background/Load")]
      private Image mProgressBar;

      [UIPath("Background/Text")]
      private Text mText;

      [UIPath("Background/TextName")]
      private Text mTextName;

        LoadController cLoad;
        GameBundle bGame;
        SceneController cScene;

        string filename;
        WWW loader;

        public PatcherPanel() {
        }

        public override void Create() {
            // Starts the bar empty, with a placeholder label, until the first PATCHER_UPDATE
            // arrives.
            mProgressBar.fillAmount = 0.0f;
            mText.text = "Now Loading ...";
        }

        public override void Init(object[] arguments) {
          bGame.AddListener((int)GameBundle.Event.PATCHER_START, OnPatcherStart);
          bGame.AddListener((int)GameBundle.Event.PATCHER_PRELOAD, OnPatcherPreload);
          bGame.AddListener((int)GameBundle.Event.PATCHER_LOAD, OnPatcherLoad);
          bGame.AddListener((int)GameBundle.Event.PATCHER_UPDATE, OnPatcherUpdate);
          bGame.AddListener((int)GameBundle.Event.PATCHER_FAILURE, OnPatcherFailure);
          bGame.AddListener((int)GameBundle.Event.PATCHER_COMPLETE, OnPatcherComplete);

          AddOnUpdate(OnUpdateFileLoader);
        }

        private void OnPatcherLoad(int evt, object[] arguments) {
          // Expects the file name at index 0 and its WWW request at index 1; a later load replaces
          // both, so only the newest file is tracked.
          this.filename = (string)arguments[0];
          this.loader = (WWW)arguments[1];
        }

        private void OnUpdateFileLoader() {
          // Until the first PATCHER_LOAD, loader is null and the label is left untouched.
          if (this.loader != null) {
            if (string.IsNullOrEmpty(this.loader.error)) {
              mTextName.text = this.filename + " = " + loader.progress + ", " + loader.bytesDownloaded + "," + loader.size ;
            } else {
              mTextName.text = this.filename + " : " + this.loader.error;
            }
          }
        }

        private void OnPatcherStart(int evt, object[] arguments) {
        }

        private void OnPatcherPreload(int evt, object[] arguments) {
          Show();
        }

        private void OnPatcherUpdate(int evt, object[] arguments) {
          // Casting the done count to float avoids integer division: 3 of 12 gives 0.25 and then
          // "25%", and 2 of 3 gives 0.666..., shown as "66%" because the int cast truncates.
          mProgressBar.fillAmount = (float)(int)arguments[0] / (int)arguments[1];
          mText.text = ((int)(mProgressBar.fillAmount * 100)).ToString() + "%";
        }

        private void OnPatcherFailure(int evt, object[] arguments) {
          // Every failure queues one more Patcher call after the timer, so each failed run leads
          // to another attempt.
          AddTimer(10, (timer, args) => {
            this.cLoad.Patcher();
          });
        }

        private void OnPatcherComplete(int evt, object[] arguments) {

          cScene.Create<Game.GameBundle.Scene.LoginScene>();

        }

        public override void Run() {
          this.cLoad.Patcher();
        }

        public override void Destroy() {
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
