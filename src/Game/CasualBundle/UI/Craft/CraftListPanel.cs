  /*
   * Lists craftable recipes. Show requests the list from the server, and the CraftInfo reply
   * rebuilds one row per recipe once its item data loads. Clicking a row requests that recipe's
   * detail, and CraftDetailPanel handles the reply.
   */
  using System;
  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.EventSystems;
  using BaseGame;
  using BaseUI;
  using Components;
  using Service;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.UI;
  using Game.GameBundle.DataModel;
  using Game.GameBundle.Scene;

  namespace Game.CasualBundle.UI.Craft {
      public class CraftListPanel : BaseUIPanel {
          #region UI Parameters
          [UIPath("ItemList/Container")]
          private Transform mContainer;
          #endregion
          private PacketController cPacket;
          private PacketBinder mPacketBinder;

          /// <summary>
          /// Recipe id of the last clicked row.
          /// </summary>
          private int mSelectedId;

          public CraftListPanel() { }

          public override void Init(object[] arguments) {
              var evt = cPacket.GetPacketEvent();
              mPacketBinder = cPacket.CreateBinder();
              mPacketBinder.Add<Action<PacketCraftInfo[]>>("CraftInfo", evt.CraftInfo, OnCraftInfo);
          }

          private void OnCraftInfo(PacketCraftInfo[] info) {
              // Old rows are destroyed before new ones are queued, so a repeated CraftInfo reply
              // replaces the list instead of adding to it.
              ClearAllChilds(mContainer);
              foreach (var data in info) {
                  LoadItemAsync(data);
              }
          }

          private void LoadItemAsync(PacketCraftInfo data) {
              ItemResource.Instance.LoadItemAsync(data.ItemId, item => {
                  // Rows are appended as each item load completes, so their order follows load
                  // completion.
                  var slot = new CraftListSlot(data.Id, item.Id, item.Name, item.Icon);
                  slot.Object.transform.SetParent(mContainer);
                  // The listener uses the captured recipe id rather than the dispatched argument;
                  // both hold data.Id.
                  slot.AddListener(CraftListSlot.EVENT_SELECT_ITEM ,(evt, args) => {
                      mSelectedId = data.Id;
                      cPacket.CraftDetail(data.Id);
                  });
              });
          }

          private void ClearAllChilds(Transform parent) {
              for (int i = 0; i < parent.childCount; i++) {
                  var go = parent.GetChild(i).gameObject;
                  if (go != null) {
                      GameObject.Destroy(go);
                  }
              }
          }

          public override void Show() {
              // The request goes out before the panel appears, so the panel shows its previous
              // rows until the reply rebuilds them.
              cPacket.CraftInfo();
              base.Show();
          }

          public override void Destroy() {
              mPacketBinder.Clear();
              base.Destroy();
          }
      }
  }
