  /*
   * One clickable row in the craft list, showing an item's icon and name; a click anywhere on it
   * dispatches EVENT_SELECT_ITEM carrying the recipe id, not the item id.
   */
  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.EventSystems;
  using BaseGame;
  using BaseUI;
  using Components;
  using Service;
  using Game.GameBundle.UI;
  using Game.GameBundle.DataModel;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.Craft {
      public class CraftListSlot : BaseUI.BaseUI {
          public const int EVENT_SELECT_ITEM = 10;

          #region UI Parameters
          [UIPath("Icon")]
          private Image mItemIcon;
          [UIPath("NameText")]
          private Text mItemName;
          #endregion

          private int mItemId;
          private int mId;

          public CraftListSlot(int id, int itemId, string name, Sprite icon) :base() {
              mId = id;
              mItemId = itemId;
              mItemName.text = name;
              mItemIcon.sprite = icon;

              // The touch component is added at construction, so the owner only has to listen for
              // EVENT_SELECT_ITEM to get clicks.
              var touch = mObject.AddComponent<TouchEventComponent>();
              touch.OnPointerClickLisenter += (click, evt) => {
                  Dispatch(EVENT_SELECT_ITEM, mId);
              };
          }
      }
  }
