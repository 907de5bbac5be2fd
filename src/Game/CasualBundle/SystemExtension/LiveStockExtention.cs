  /*
   * Runs the livestock farm inside the map scene. It registers four casual panels and chains them:
   * the open-farm panel shows the farm panel, and the farm panel's inventory event swaps it for
   * the livestock and inventory panels. It also holds fixed slot arrays for farm equipment and
   * monster status, which other code reads through the getters. Panel must run before Init, since
   * Init fetches the registered panels and subscribes to their events. Init also hooks a per-frame
   * update that turns key presses into inventory items and spawned farm units, and Destroy unhooks
   * it before base teardown.
   */
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  using System.Net.Sockets;

  using BaseUI;
  using Game.GameBundle;
  using Game.GameBundle.Scene;
  using Game.GameBundle.UI;
  using Game.GameBundle.Controller;
  using Game.GameBundle.Network;
  using Game.GameBundle.DataModel;
  using Game.GameBundle.DataModel.Player;
  using Game.GameBundle.DataModel.Unit;
  using Game.GameBundle.DataModel.Item;
  using Game.GameBundle.Map;
  using Game.CasualBundle.UI.LiveStock;

  using Game.CasualBundle.DataModel;
  using Game.CasualBundle.DataModel.LiveStock;
  using Game.CasualBundle.DataModel.LiveStock.Monster;

  namespace Game.CasualBundle.SystemExtension {
      public class LiveStockExtention : BaseSystemExtension<MapScene> {
          private PacketBinder mPacketBinder;
          public PacketController cPacket;

          private MammalFarmPanel mFarmPanel;
          private BaseCasualUnit mSelectedUnit;
          private MapController cMap;

          public LiveStockExtention(MapScene scene) : base(scene) { }

          public override void Panel()
          {
              // Init and Run look up these four panels by type, so each must be added here first.
              AddPanel<OpenFarmPanel>("casual", null);
              AddPanel<MammalFarmPanel>("casual", null);
              AddPanel<LiveStockInventoryPanel>("casual", null);
              AddPanel<LiveStockPanel>("casual", null);
          }

          /// <summary>
          /// Six farm equipment slots, created once in Init and then updated in place by
          /// OnEquipment; slot IDs 0 to 5 index it directly.
          /// </summary>
          ItemLiveStockEquip[] mEquip;
          /// <summary>
          /// Four monster status entries, created in Init and then overwritten field by field by
          /// OnAddMonStatus.
          /// </summary>
          MonfarmStatus[] mMonStatus;

          public override void Init()
          {
              OpenFarmPanel openPanel = GetPanel<OpenFarmPanel>();
              // Clicking open on this panel routes to OpenFarm, which only shows the farm panel.
              openPanel.AddListener(OpenFarmPanel.EVENT_OPENFARM, OpenFarm);

              mFarmPanel = GetPanel<MammalFarmPanel>();
              mFarmPanel.AddListener((int)MammalFarmPanel.Events.EVENT_OPEN_INVENTORY, OpenInventoryFarmAndMonFarm);

              AddOnUpdate(OnUpdate);

              PacketEvent evt = cPacket.GetPacketEvent();

              // Farm equipment
              mEquip = new ItemLiveStockEquip[6];
              // Every slot gets an object up front, so OnEquipment can write into any index
              // without a null check.
              for (int i = 0; i < mEquip.Length; i++)
              {
                  mEquip[i] = new ItemLiveStockEquip();
              }

              // Monster status
              mMonStatus = new MonfarmStatus[4];
              for (int i = 0; i < mMonStatus.Length; i++)
              {
                  mMonStatus[i] = new MonfarmStatus();
              }
          }

          public override void Run()
          {
              // Starting state: only the open-farm panel is visible, and the farm and both
              // livestock panels stay hidden until their events fire.
              GetPanel<OpenFarmPanel>().Show();
              GetPanel<MammalFarmPanel>().Hide();
              GetPanel<LiveStockPanel>().Hide();
              GetPanel<LiveStockInventoryPanel>().Hide();
          }

          private void OnEquipment(int slotID, int idItem, bool equip)
          {
              // slotID indexes the six-slot array directly, so values outside 0 to 5 throw
              // IndexOutOfRangeException.
              mEquip[slotID].Id = idItem;
              mEquip[slotID].Equip = equip;
          }

          public ItemLiveStockEquip[] GetEquipment()
          {
              // Hands out the live array, not a copy, so callers see later OnEquipment writes and
              // can change slots themselves.
              return mEquip;
          }

          private void OnAddMonStatus(int slotID, MonfarmStatus m)
          {
              // Copies each field into the existing entry instead of replacing it, so an array
              // fetched earlier through GetMonStatus keeps seeing updates; slotID must be 0 to 3.
              mMonStatus[slotID].HP = m.HP;
              mMonStatus[slotID].ID = m.ID;
              mMonStatus[slotID].Level = m.Level;
              mMonStatus[slotID].MaxHP = m.MaxHP;
              mMonStatus[slotID].Name = m.Name;
              mMonStatus[slotID].Str = m.Str;
              mMonStatus[slotID].Agi = m.Agi;
              mMonStatus[slotID].Dex = m.Dex;
              mMonStatus[slotID].Vit = m.Vit;
              mMonStatus[slotID].Wis = m.Wis;
              mMonStatus[slotID].Happiness = m.Happiness;
              mMonStatus[slotID].Hunger = m.Hunger;
          }

          public MonfarmStatus[] GetMonStatus()
          {
              return mMonStatus;
          }

          private void OnReward()
          {
          }

          public Dictionary<int, int> GetReward()
          {
              return null;
          }

          private void OpenFarm(int evt, object[] arguments)
          {
              mFarmPanel.Show();
          }

          private void OpenInventoryFarmAndMonFarm(int evt, object[] arguments)
          {
              // The first argument must be a boxed int, or the cast throws InvalidCastException.
              int UnitId = (int)arguments[0];
              LiveStockPanel _mPanel = GetPanel<LiveStockPanel>();
              LiveStockInventoryPanel _mInventoryPanel = GetPanel<LiveStockInventoryPanel>();
              // Swaps the farm panel out for the livestock panel and the inventory panel, then
              // asks the inventory panel to fill itself through OpenPanel.
              mFarmPanel.Hide();
              _mPanel.Show();
              _mInventoryPanel.Show();
              _mInventoryPanel.OpenPanel();
          }

          private void OnUpdate()
          {
              // Each key check is independent, so pressing several keys in one frame adds several
              // entries. Z adds two of PET id 1 and A adds one of PET id 2. X and C each add one
              // PET_ITEM, with ids 3 and 4 and subtype 4. All go to the MAIN inventory, keyed by
              // item id.
              if (Input.GetKeyDown(KeyCode.Z))
              {
                  InventoryManager inven = mScene.GetInventoryManager();

                  ItemInventory Upgrade = new ItemInventory();
                  Upgrade.Type = ItemType.PET;
                  Upgrade.Id = 1;
                  Upgrade.SubType = 0;
                  Upgrade.Amount = 2;
                  inven.AddItem(InventoryType.MAIN, Upgrade.Id, Upgrade);
                  Debug.Log("OnAdd Animal");
              }
              if (Input.GetKeyDown(KeyCode.A))
              {
                  InventoryManager inven = mScene.GetInventoryManager();

                  ItemInventory Upgrade = new ItemInventory();
                  Upgrade.Type = ItemType.PET;
                  Upgrade.Id = 2;
                  Upgrade.SubType = 0;
                  Upgrade.Amount = 1;
                  inven.AddItem(InventoryType.MAIN, Upgrade.Id, Upgrade);
                  Debug.Log("OnAdd Animal");
              }


              if (Input.GetKeyDown(KeyCode.X))
              {
                  InventoryManager inven = mScene.GetInventoryManager();
                  ItemInventory Upgrade = new ItemInventory();
                  Upgrade.Type = ItemType.PET_ITEM;
                  Upgrade.Id = 3;
                  Upgrade.SubType = 4;
                  Upgrade.Amount = 1;
                  inven.AddItem(InventoryType.MAIN, Upgrade.Id, Upgrade);
                  Debug.Log("OnAdd Item");
              }
              if (Input.GetKeyDown(KeyCode.C))
              {
                  InventoryManager inven = mScene.GetInventoryManager();
                  ItemInventory Upgrade = new ItemInventory();
                  Upgrade.Type = ItemType.PET_ITEM;
                  Upgrade.Id = 4;
                  Upgrade.SubType = 4;
                  Upgrade.Amount = 1;
                  inven.AddItem(InventoryType.MAIN, Upgrade.Id, Upgrade);
                  Debug.Log("OnAdd Item");
              }

              // S spawns five MonsterFarm units with ids 0 to 4 and second argument 2, then warps
              // them along row 10 at x = 0, 2, 4, 6 and 8.
              if (Input.GetKeyDown(KeyCode.S))
              {
                  for (int i = 0; i < 5; i++)
                  {
                      MonsterFarm monster = cMap.GetMapWorld().AddUnit<MonsterFarm>(i, 2);
                      monster.SetAppearance(null);
                      monster.WarpTo(i * 2, 10);
                  }
              }
          }


          public override void Destroy() {
              // Unhooks the per-frame handler before base teardown, so key handling stops along
              // with the extension.
              RemoveOnUpdate(OnUpdate);
              base.Destroy();
          }
      }
  }
