  /*
   * Signals the end of house decoration: the close button and any main-menu selection both
   * dispatch EVENT_CLOSE for listeners to act on.
   */
  using UnityEngine.Events;
  using UnityEngine.UI;
  using BaseGame;
  using BaseUI;
  using Game.GameBundle.Network;
  using Game.GameBundle.UI;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.House {
      public class DecoratePanel : BaseUIPanel {
          #region Events
          public const int EVENT_CLOSE = 11;

          public enum EventType
          {
              /// <summary>
              /// CLICK_TO_REDO shares the value 11 with EVENT_CLOSE, so a listener registered under
              /// either one receives the same dispatch.
              /// </summary>
              CLICK_TO_REDO = EVENT_CLOSE,
          }
          #endregion

          #region UI Parameters
          [UIPath("CloseButton")]
          private Button mCloseButton;
          #endregion

          public DecoratePanel() { }

          public override void Init(object[] arguments) {
              mCloseButton.onClick.AddListener(() => {
                  Dispatch(EVENT_CLOSE);
              });

              var menu = this.GetPanel<MainMenuPanel>();
              // Any EVENT_SELECT_MAIN_MENU from MainMenuPanel closes decoration too.
              menu.AddListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, (evt, args) => {
                  Dispatch(EVENT_CLOSE);
              });
          }

          public override void Destroy() {
              base.Destroy();
          }
      }
  }
