/*
 * Switches a target-lock button between a white default icon and a red lock icon on map scene
 * events, and reports presses back. Init adds a pointer-down handler and subscribes to two
 * MapScene events. OnCheckTarget and OnNonTarget set the sprite, tint and IsPress. Each press
 * dispatches EVENT_FIXED_TARGET carrying whatever IsPress those handlers last set. Destroy removes
 * the same two handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using Service;
using Components;
using Game.GameBundle.DataModel.Unit;
using BaseUI;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Scene;

namespace Game.GameBundle.UI {
  class FixedTarget : BaseUIPanel {

    [UIPath("Icon")]
    private Image mIcon;
    /// <summary>
    /// True only while the red lock icon is shown; a press sends this value unchanged, because only
    /// the scene event handlers update it.
    /// </summary>
    private bool IsPress;

    public override void Init(object[] arguments) {
      IsPress = false;
      this.mObject.AddComponent<TouchEventComponent>().OnPointerDownLisenter += (down, evt) => {
        Dispatch(EVENT_FIXED_TARGET, new object[] { IsPress });
      };
      this.mObject.gameObject.AddComponent<ButtonComponent>();

      MapScene scene = GetScene<MapScene>();
      scene.AddListener(MapScene.EVENT_CHECK_TARGET, OnCheckTarget);
      scene.AddListener(MapScene.EVENT_NO_TARGET, OnNonTarget);
    }

    public override void Destroy() {
      MapScene scene = GetScene<MapScene>();
      scene.RemoveListener(MapScene.EVENT_CHECK_TARGET, OnCheckTarget);
      scene.RemoveListener(MapScene.EVENT_NO_TARGET, OnNonTarget);
      base.Destroy();
    }

    private void OnCheckTarget(int evt, object[] arguments) {
      // arguments[0] must be a bool: true restores the white default icon and clears IsPress,
      // false shows the red lock icon and sets it.
      bool notFocus = (bool)arguments[0];
      if (notFocus) {
        IsPress = false;
        mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_146");

        mIcon.color = Color.white;
      } else {
        IsPress = true;
        mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_lock2_press");
        mIcon.color = Color.red;
      }
    }

    private void OnNonTarget(int evt, object[] arguments) {
      mIcon.sprite = UIResource.Instance.GetInterfaceSprite("icon_146");
      mIcon.color = Color.white;
      IsPress = false;
    }

    public const int EVENT_FIXED_TARGET = 10;

  }
}
