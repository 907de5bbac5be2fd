  /*
   * Shows one recipe's detail and lets the player craft it. When the server's CraftDetail packet
   * arrives, OnCraftDetail loads the result item's icon and stats, rebuilds the material rows from
   * inventory counts and shows the panel. The craft button then hides the panel, hands the same
   * packet to EVENT_CRAFT listeners such as CraftPanel, and sends the craft request. The packet
   * binder is created in Init and cleared in Destroy.
   */
  using System;
  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.UI;
  using BaseGame;
  using BaseUI;
  using Service;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.UI;
  using Game.GameBundle.DataModel;
  using Game.GameBundle.DataModel.Craft;
  using Game.GameBundle.DataModel.Item;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.Craft {
      public class CraftDetailPanel : BaseUIPanel {
          #region Events
          public const int EVENT_CRAFT = 10;
          #endregion

          #region UI Parameters
          [UIPath("RequiredItemList/Container")]
          private Transform mContainer;

          [UIPath("ItemDetail/Item/Icon")]
          private Image mIcon;
          [UIPath("ItemDetail/ItemNameText")]
          private Text mName;

          [UIPath("ItemDetail/Progress/ValueText")]
          private Text mProgress;
          [UIPath("ItemDetail/SuccessRate/ValueText")]
          private Text mRate;
          [UIPath("ItemDetail/Durability/ValueText")]
          private Text mDurability;
          [UIPath("ItemDetail/Durability/MaxValueText")]
          private Text mMaxDurability;
          [UIPath("CraftButton")]
          private Button mCraftButton;
          [UIPath("CantCraftButton")]
          private Button mCantCraftButton;
          [UIPath("CloseButton")]
          private Button mCloseButton;
          #endregion

          private PacketController cPacket;
          private PacketBinder mPacketBinder;

          private InventoryManager mInventoryManager;

          public CraftDetailPanel() { }

          public override void Init(object[] arguments) {
              // Dispatch comes before the network call, so CraftPanel sets up its gauges from this
              // packet before the craft request goes out; mSelectedObject is whichever detail
              // arrived last.
              mCraftButton.onClick.AddListener(() => {
                  Hide();
                  Dispatch(EVENT_CRAFT, mSelectedObject);
                  cPacket.CraftAction(mSelectedObject.Id);
              });
              mCloseButton.onClick.AddListener(Hide);

              var evt = cPacket.GetPacketEvent();
              mPacketBinder = cPacket.CreateBinder();
              mPacketBinder.Add<Action<PacketCraftDetail>>("CraftDetail", evt.CraftDetail, OnCraftDetail);

              mInventoryManager = GetScene<MapScene>().GetInventoryManager();
          }

          /// <summary>
          /// Holds the last detail packet received; the craft button passes it to EVENT_CRAFT
          /// listeners and sends its Id.
          /// </summary>
          PacketCraftDetail
              mSelectedObject;
          private void OnCraftDetail(PacketCraftDetail detail) {
              mSelectedObject = detail;
              ItemResource.Instance.LoadItemAsync(detail.ItemId, item => {
                  mIcon.sprite = item.Icon;
                  mName.text = item.Name;
                  mDurability.text = detail.Durability.ToString();
                  mMaxDurability.text = detail.Durability.ToString();
                  mProgress.text = detail.Progress.ToString();
                  mRate.text = detail.Quality.ToString();
              });

              // isEnough only ever moves from true to false. Every row callback captures it, so
              // one short material keeps the can't-craft button up for the rest of this detail;
              // for example, needing 3 and holding 2 flips it.
              bool isEnough = true;
              ClearAllChilds(mContainer);
              foreach(var data in detail.Materials){
                  LoadItemAsync(data, slot => {
                      if(slot.Amount < slot.MaxAmount){
                          isEnough = false;
                      }
                      // Rows load one by one, so the buttons follow each loaded row.
                      mCantCraftButton.gameObject.SetActive(!isEnough);
                      mCraftButton.gameObject.SetActive(isEnough);
                  });
              }

              // Sets the buttons from whatever rows have already reported; a recipe with no
              // materials counts as craftable.
              mCantCraftButton.gameObject.SetActive(!isEnough);
              mCraftButton.gameObject.SetActive(isEnough);

              Show();
          }

          private void LoadItemAsync(CraftMaterials data, Action<CraftRequiredItemSlot> success) {
              ItemResource.Instance.LoadItemAsync(data.ItemId, item => {
                  // The slot's required amount comes from the recipe, while its owned Amount
                  // starts at zero and changes only in the loop below.
                  var slot = new CraftRequiredItemSlot(item.Id, item.Name, item.Icon, data.Amount);
                  slot.Object.transform.SetParent(mContainer);

                  // Sums every MAIN inventory stack with this item id: stacks of 2 and 3 against a
                  // requirement of 4 give Amount 5 and the text 5/4.
                  var find = mInventoryManager.FindAll(InventoryType.MAIN, each => each.Id == item.Id);
                  foreach (var inven in find) {
                     slot.Amount += inven.Item.Amount;
                  }

                  // success runs only after the slot is parented and counted, so the caller's
                  // Amount check sees the full inventory total.
                  success(slot);
              });
          }

          private void ClearAllChilds(Transform parent) {
              // Indexing up to childCount holds here because GameObject.Destroy defers removal to
              // the end of the frame, so no child shifts position during the loop.
              for (int i = 0; i < parent.childCount; i++) {
                  var go = parent.GetChild(i).gameObject;
                  if (go != null) {
                      GameObject.Destroy(go);
                  }
              }
          }

          public override void Destroy() {
              // Clears the binder so OnCraftDetail stops receiving packets once the panel is gone.
              mPacketBinder.Clear();
              base.Destroy();
          }
      }
  }
