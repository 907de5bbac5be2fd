/*
 * Shows a pick-up button next to the nearest item unit close to the player and sends a pick
 * request for that item. Each frame, OnUpdate refreshes the player from the map scene, asks
 * FindItem for the closest item, and moves the panel to that item's screen position. FindItem also
 * shows or hides the panel as a side effect. Pick uses whichever unit the last frame found.
 */
using System.Collections.Generic;
using UnityEngine;
using BaseGame;
using BaseUI;
using Game.GameBundle.Scene;
using UnityEngine.UI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.Map;
using System;
using Game.GameBundle.DataModel.Player;

namespace Game.GameBundle.UI {
    public class PickItemPanel : BaseUIPanel {
      private PacketController cPacket;

      [UIPath("PickButton")]
      private Button mPickButton;

      private MapController cMap;
      private MapScene mMapScene;
      private Player mPlayer;
      private BaseUnit nearestUnit;


      public PickItemPanel() {
      }

      public override void Init(object[] arguments) {
        mMapScene = GetScene<MapScene>();
        this.cMap = mMapScene.cMap;
        mPickButton.onClick.AddListener(Pick);
        AddOnUpdate(OnUpdate);
      }

      public override void Destroy() {
        RemoveOnUpdate(OnUpdate);
        base.Destroy();
      }

      private void Pick() {
        // Sends nothing if the tracked item has vanished since the last frame.
        if(nearestUnit != null && nearestUnit.Object != null) {
          this.cPacket.PickItem(this.nearestUnit.Id);
        }
      }

      private void OnUpdate() {
        if(mMapScene != null) {
          this.mPlayer = mMapScene.GetPlayer();
          this.nearestUnit = this.FindItem();
          if(nearestUnit == null || nearestUnit.Object == null) {
            if(IsShow()) {
              this.Hide();
            }
            return;
          }
          var position = nearestUnit.Object.transform.position;
          // Converts the item's world position to screen pixels so the button follows the item on
          // screen.
          this.mObject.transform.position = Camera.main.WorldToScreenPoint(position);
        }
      }

      public BaseUnit FindItem() {
        if(this.mPlayer == null || this.cMap == null || this.cMap.GetMapWorld() == null) { return null; }

        // A dead player cannot pick, so the panel is hidden and no item is returned.
        if(mPlayer.Animation.stateDeath == true) {
          GetPanel<PickItemPanel>().Hide();
          return null;
        }

        Dictionary<object, BaseUnit> items = this.cMap.GetMapWorld().GetUnitStore(UnitType.ITEM);
        BaseUnit neareastTmp = null;
        float nearesttValue = float.MaxValue;

        if(items != null) {
          foreach(BaseUnit item in items.Values) {
            if(item == null || item.Object == null) { continue; }

            var posPlayer = mPlayer.Object.transform.position;
            var posItem = item.Object.transform.position;

            // The Vector3 positions convert to Vector2 here, so only x and y count toward the
            // distance.
            var itemDistance = Vector2.Distance(posPlayer, posItem);
            // Only items strictly closer than 130 qualify, and the strict comparison below keeps
            // the first item met on a tie; for example, items at 80 and 120 give the one at 80.
            if(itemDistance < 130f) {
              if(nearesttValue > itemDistance) {
                nearesttValue = itemDistance;
                neareastTmp = item;
              }
            }
          }
        }

        if(neareastTmp != null) {
          Show();
        } else {
          Hide();
        }

        return neareastTmp;
      }
    }
}
