  /*
   * One material row in the craft detail, showing an icon, a name and an owned-over-required
   * count. The required amount is fixed at construction, while Amount is set from outside and
   * rewrites the text each time; clicking the row dispatches EVENT_SELECT_ITEM with the item id.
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
      public class CraftRequiredItemSlot : BaseUI.BaseUI {
          public const int EVENT_SELECT_ITEM = 10;

          #region UI Parameters
          [UIPath("Item/Icon")]
          private Image mItemIcon;
          [UIPath("Item/Amount/AmountText")]
          private Text mAmountText;
          [UIPath("NameText")]
          private Text mItemName;
          #endregion

          private int mItemId;
          private int mAmount;
          private int mMaxAmount;
          public CraftRequiredItemSlot(int itemId, string name, Sprite icon, int amount) : base() {

              mItemId = itemId;
              mItemName.text = name;
              mItemIcon.sprite = icon;
              // Set before anything writes Amount, so the text always has its required part; for
              // example, required 4 and owned 5 shows 5/4.
              mMaxAmount = amount;

              var touch = mObject.AddComponent<TouchEventComponent>();
              touch.OnPointerClickLisenter += (click, evt) => {
                  Dispatch(EVENT_SELECT_ITEM, itemId);
              };
          }

          public int Amount {
              get {
                  return mAmount;
              }
              set {
                mAmount = value;
                mAmountText.text = mAmount.ToString() + "/" + mMaxAmount.ToString();
              }
          }

          /// <summary>
          /// Read-only required amount; CraftDetailPanel compares Amount against it to decide
          /// whether crafting is allowed.
          /// </summary>
          public int MaxAmount {
              get {
                  return mMaxAmount;
              }
          }
      }
  }
