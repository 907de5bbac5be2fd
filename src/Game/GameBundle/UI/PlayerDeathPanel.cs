/*
 * Offers the resurrection choices after the player dies. The PlayerResurrectSelection packet,
 * bound in Init, decides whether the panel is shown and what the crystal revive costs. Each button
 * answers with a ResurrectSelection code: 2 for the world checkpoint, 0 for the last checkpoint
 * and 1 for a paid revive. Destroy clears the binder and removes the button listeners that Create
 * added.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Service;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.Map;

namespace Game.GameBundle.UI {
    public class PlayerDeathPanel : BaseUIPanel {
      [UIPath("ButtonGroup/WorldCheckPointButton")]
      private Button mWorldCheckPointButton;

      [UIPath("ButtonGroup/LastCheckPointButton")]
      private Button mLastCheckPointButton;

      [UIPath("ButtonGroup/ReviveButton")]
      private Button mReviveButton;

      [UIPath("ButtonGroup/ReviveButton/CrystalIcon")]
      private Image mCrystalIcon;

      [UIPath("ButtonGroup/ReviveButton/Value")]
      private Text mValue;

      public PacketController cPacket;
      PacketBinder mPacketBinder;
      /// <summary>
      /// Crystal cost from the latest packet that showed the panel, checked against the account
      /// before reviving.
      /// </summary>
      int mCrystalValue;

        public PlayerDeathPanel() {
        }

        public override void Create() {
          mWorldCheckPointButton.onClick.AddListener(OnWorldCheckPoint);
          mLastCheckPointButton.onClick.AddListener(OnLastCheckPoint);
          mReviveButton.onClick.AddListener(OnRevive);
        }

        public override void Init(object[] arguments) {
          PacketEvent packetEvent = cPacket.GetPacketEvent();
          mPacketBinder = cPacket.CreateBinder();
          mPacketBinder.Add<System.Action<bool, int>>("PlayerResurrectSelection", packetEvent.PlayerResurrectSelection, OnInitValue);
        }

        public override void Destroy() {
          mPacketBinder.Clear();
          mWorldCheckPointButton.onClick.RemoveListener(OnWorldCheckPoint);
          mLastCheckPointButton.onClick.RemoveListener(OnLastCheckPoint);
          mReviveButton.onClick.RemoveListener(OnRevive);
          base.Destroy();
        }

        void OnInitValue(bool show, int value) {
          if(show) {
            MapWorld mw = GetScene<MapScene>().cMap.GetMapWorld();

            // When the map name is null or empty, the last-checkpoint button keeps its previous
            // state.
            if(mw.Name != null && mw.Name != string.Empty) {
              string tmp = "warpto" + mw.Name;
              // Prefixing with "warpto" makes this true when the name starts with "dun_": "dun_01"
              // gives "warptodun_01" and shows the button, while "field_dun_2" gives
              // "warptofield_dun_2" and hides it.
              if(tmp.Contains("warptodun_")) {
                mLastCheckPointButton.gameObject.SetActive(true);
              } else {
                mLastCheckPointButton.gameObject.SetActive(false);
              }
            }

            base.Show();
            mCrystalValue = value;
            mValue.text = value.ToString();
          } else {
            base.Hide();
          }
        }

        void OnWorldCheckPoint() {
          cPacket.ResurrectSelection(2);
        }

        void OnLastCheckPoint() {
          cPacket.ResurrectSelection(0);
        }

        void OnRevive() {
          AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการใช้คริสตัลในการเกิดใช่หรือไม่", (pevt, pargs) => {
            AlertPanel.AlertHide();
            // Index 1 of the alert result carries the choice; declining shows the death panel
            // again and sends nothing.
            if(!(bool)pargs[1]) { Show(); return; }
            // With too few crystals, for example a cost of 5 and a balance of 3, an error alert is
            // shown and no packet is sent.
            if(GetScene<MapScene>().GetAccount().Crystal < mCrystalValue) { AlertPanel.AlertShow(3, "ผิดพลาด", "คุณมีคริสตัลไม่พอ", true);  return; }

            Hide();
            cPacket.ResurrectSelection(1);
          }, true, 3);
        }
    }
}
