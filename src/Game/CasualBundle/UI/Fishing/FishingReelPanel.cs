  /*
   * Pointer handlers are attached in Init to the reel button's own game object, and each press or
   * release is dispatched as a bare event id with no arguments, so listeners learn only the
   * transition, not the pointer position.
   */
  using UnityEngine;
  using UnityEngine.UI;
  using UnityEngine.EventSystems;
  using BaseGame;
  using BaseUI;
  using Service;
  using Game.GameBundle.Scene;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.DataModel.Player;
  using Game.GameBundle.DataModel.Unit;
  using Components;

  namespace Game.CasualBundle.UI.Fishing {
      /// <summary>
      /// Turns reel-button press and release into pull and release events. It uses pointer down and
      /// up rather than onClick, so holding the button is tracked.
      /// </summary>
      public class FishingReelPanel : BaseUIPanel {
          #region FishingReelPanel Event
          /// <summary>
          /// These ids share the values 11 and 12 with FishingPanel's fight events, so listeners
          /// must tell them apart by which panel they subscribed to.
          /// </summary>
          public const int EVENT_FISHING_PULL = 11;
          public const int EVENT_FISHING_RELEASE = 12;
          #endregion

          #region UI Parameters
          [UIPath("ReelButton")]
          private Button mReelButton;
          #endregion
          private PacketController cPacket;
          public FishingReelPanel() { }

          public override void Init(object[] arguments) {
              // The touch component goes on the button itself, so only presses that land on the
              // button raise these events.
              var component = mReelButton.gameObject.AddComponent<TouchEventComponent>();
              component.OnPointerDownLisenter += OnDown;
              component.OnPointerUpLisenter += OnUp;
          }

          private void OnDown(TouchEventComponent evt, PointerEventData data) {
              Dispatch(EVENT_FISHING_PULL);
          }

          private void OnUp(TouchEventComponent evt, PointerEventData data) {
              Dispatch(EVENT_FISHING_RELEASE);
          }
      }
  }
