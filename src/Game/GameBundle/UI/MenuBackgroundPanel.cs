/*
 * Sets the panel's Image to a menu background sprite loaded from Resources on Init and unloads the
 * sprite assigned to that Image on Destroy.
 */
using BaseGame;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI
{
    public class MenuBackgroundPanel : BaseUI.BaseUIPanel
    {

        public MenuBackgroundPanel()
        {
        }

        public override void Init(object[] arguments)
        {
            mObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("bundles/game_bundle/interface/menu_bg");
        }

        public override void Destroy()
        {
            Resources.UnloadAsset(mObject.GetComponent<Image>().sprite);
        }


    }
}
