/*
 * Floats a pick button over the nearest interactive mechanic in range of the player and sends a
 * pick request for it. On each update, OnUpdate refreshes the player and calls FindItem, which
 * picks the unit and shows or hides the panel. OnUpdate then moves the panel to that unit's screen
 * position. Pick acts on the unit chosen by the latest update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Service;
using Components;
using BaseUI;
using Game.GameBundle.Scene;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using System.Collections.Generic;

namespace Game.GameBundle.UI {
	public class InterActivePanel : BaseUIPanel {
		private PacketController cPacket;

		[UIPath("InterActiveButton")]
		private Button mPickButton;

		private MapController cMap;
		private MapScene mMapScene;
		private Player mPlayer;

		/// <summary>
		/// Replaced on each update; null when no interactive mechanic is in range.
		/// </summary>
		private BaseUnit nearestUnit;

		public InterActivePanel() {
		}

		public override void Init(object[] arguments) {
			this.mMapScene = GetScene<MapScene>();
			this.cMap = this.mMapScene.cMap;

			mPickButton.onClick.AddListener(Pick);

			AddOnUpdate(OnUpdate);
		}

		public override void Destroy() {
			RemoveOnUpdate(OnUpdate);
			base.Destroy();
		}

		private void Pick() {
			if (nearestUnit == null || nearestUnit.Object == null) {
				return;
			}
			cPacket.PickItem(nearestUnit.Id);
		}

		private void OnUpdate() {
			if (mMapScene != null) {
				this.mPlayer = this.mMapScene.GetPlayer();
				nearestUnit = FindItem();
				if (nearestUnit == null || nearestUnit.Object == null) {
					if (IsShow()) {
						Hide();
					}
					return;
				}

				Vector3 localPos = nearestUnit.Object.transform.position;
				// Converts the unit's world position to screen pixels, so the button keeps
				// following the unit as it or the camera moves.
				mObject.transform.position = Camera.main.WorldToScreenPoint(localPos);
			}
		}

		/**
		 * Find item
		 * */
		public BaseUnit FindItem() {
			if (mPlayer == null || cMap == null || cMap.GetMapWorld() == null) {
				return null;
			}
			Dictionary<object, BaseUnit> mechanics = cMap.GetMapWorld().GetUnitStore(UnitType.MECHANIC);
			BaseUnit item = null;
			float distance = float.MaxValue;
			if (mechanics != null) {
				foreach (BaseUnit unit in mechanics.Values) {
					// Every unit in the MECHANIC store is cast to Mechanic; only those marked
					// IsInterActive are measured.
					DataModel.Mechanic.Mechanic mechanic = (DataModel.Mechanic.Mechanic)unit;
					if (mechanic.IsInterActive) {
						Vector3 pos = mPlayer.Object.transform.position, itemPos = unit.Object.transform.position;
						// Only x and y count toward distance. A unit must be closer than 130, and
						// the closest one wins: units at 80 and 50 yield the one at 50.
						float len = Vector2.Distance((Vector2)pos, (Vector2)itemPos);
						if (len < 130f && distance > len) {
							distance = len;
							item = unit;
						}
					}
				}
			}
			// Besides returning the unit, FindItem also shows or hides the panel, so every call
			// changes its visibility.
			if (item != null) {
				Show();
			} else {
				Hide();
			}
			return item;
		}
	}
}
