/*
 * Panel that hosts the settings board; showing it plays sound 1013, and its close button deselects
 * the main menu toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Game.GameBundle.Scene;
using BaseGame;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI.Setting
{
    class SettingPanel : BaseUI.BaseUIPanel
    {
        public const int EVENT_OPEN_SETTING_BOARD = 10;

        [UIPath("CloseButton")]
        Button mCloseButton;

        MapScene mMap;

        public SettingPanel() : base()
        {

        }

        public override  void Create()
        {

        }

        public override  void Init(object[] arguments)
        {
            mMap = GetScene<MapScene>();

            AddListener( EVENT_HIDE, OnHidePanel);

            // The close button does not hide this panel itself; it only calls DeselectToggle on
            // the main menu panel.
            mCloseButton.onClick.AddListener(() =>
            {
                var panel = GetPanel<MainMenuPanel>();
                panel.DeselectToggle();
            });
        }

        public override  void Show()
        {
            // The sound plays before base.Show runs.
            mMap.OnSoundActive(1013);
            base.Show();
        }

        public override  void Destroy()
        {
            base.Destroy();
        }

        void OnHidePanel(int evt, object[] arguments)
        {


        }

    }
}
