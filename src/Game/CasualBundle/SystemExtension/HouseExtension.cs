/*
 * Runs the house decoration and building flow on the map scene. Network replies, pointer events,
 * panel clicks and scene spawn events all feed into handlers here. The handlers switch among five
 * modes, and the mode decides which panels show, whether the scene is hidden and which pointer
 * check runs each frame. The shared selection, mSelectedUnit, goes through a fixed path: selecting
 * it from the world or the inventory turns it into a grid preview, placing it sends a save packet,
 * and the server's update or remove reply settles it on the grid. mHouse is the house whose tiles
 * decide whether players and furniture standing on them are drawn.
 */
using BaseGame;
using BaseUI;
using Game.CasualBundle.Components;
using Game.CasualBundle.DataModel;
using Game.CasualBundle.DataModel.Building;
using Game.CasualBundle.DataModel.Building.House;
using Game.CasualBundle.DataModel.Building.Plant;
using Game.CasualBundle.Helper;
using Game.CasualBundle.UI.House;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Inventory;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Furniture = Game.CasualBundle.DataModel.Furniture.Furniture;

namespace Game.CasualBundle.SystemExtension
{
    /// <summary>
    /// Extension bound to a MapScene. Init wires every listener and starts the per-frame update,
    /// and Destroy unwires them, so Init must run before any handler can fire.
    /// </summary>
    public class HouseExtension : BaseSystemExtension<MapScene>
    {
        //--- Controller
        private PacketController cPacket;
        private GameController cGame;
        private MapController cMap;

        private PacketBinder mPacketBinder;
        /// <summary>
        /// Unit being previewed, moved, built or equipped. An Id of 0 marks a unit made locally
        /// from the inventory that the server has not saved yet, and several handlers branch on
        /// that.
        /// </summary>
        private BaseCasualUnit mSelectedUnit;
        private CasualPointerComponent mMouseController;
        /// <summary>
        /// Camera object made by CasualCamera on entering edit mode. It is passed to the pointer
        /// checks in Stored and Furnished modes.
        /// </summary>
        private GameObject mCameraMover;
        private HouseEquipmentPanel houseEquip;
        /// <summary>
        /// First House found in the building store when play mode starts. Its tiles and show state
        /// decide whether players and furniture standing on it are drawn. It is cleared when that
        /// house is removed.
        /// </summary>
        private House mHouse;
        /// <summary>
        /// Starts in Played. OnUpdate chooses the per-frame pointer check from this value, and
        /// ActivePanel changes it.
        /// </summary>
        private HouseExtension.Mode mMode = HouseExtension.Mode.Played;
        /// <summary>
        /// Tile coordinates and direction captured when a unit is selected from the world. They put
        /// furniture back where it was if a remove fails or another furniture is targeted.
        /// </summary>
        private History mHistory;
        /// <summary>
        /// Count of construction stages for the building being worked on: 4 for a house and 1 for a
        /// plant. It is set before entering Built mode and read there and in OnBuild.
        /// </summary>
        private int maxBuildStages;
        /// <summary>
        /// Tracks whether mScene is currently shown, so Hide and Show are called only when the
        /// state actually changes, not on every mode switch.
        /// </summary>
        private bool mIsShowScene = true;

        public HouseExtension(MapScene scene)
            : base(scene)
        {
        }

        public override void Panel()
        {
            //เก็บรายชื่อ Panel ทั้งหมดที่ใช้
            AddPanel<HousePanel>();
            AddPanel<DecoratePanel>();
            AddPanel<MiniInventoryPanel>();
            AddPanel<HouseEquipmentPanel>();
            AddPanel<HouseManagePanel>();
            AddPanel<HouseStagePanel>();
            AddPanel<HouseConstructionPanel>();
        }

        public override void Run()
        {
            //Panel ที่จะสั่งเปิดพร้อมกับ Extension ตัวนี้
        }

        public override void Init()
        {
            //จัดการข้อมูลที่โดนส่งด้าน network และเพิ่ม listner
            {
                PacketEvent pEvt = cPacket.GetPacketEvent();
                mPacketBinder = cPacket.CreateBinder();
                // Server replies are bound here: the remove result, an object update, the save
                // result and a land sub-command. PacketBinder keeps them so Destroy can clear them
                // together.
                mPacketBinder.Add<Action<bool>>("LandObjectRemove", pEvt.LandObjectRemove, OnRemoveObject);
                mPacketBinder.Add<Action<BaseUnit, Hashtable>>("LandObjectUpdate", pEvt.LandObjectUpdate, OnLandObjectUpdate);
                mPacketBinder.Add<Action<bool>>("LandObjectSave", pEvt.LandObjectSave, OnLandObjectSave);
                mPacketBinder.Add<Action<short>>("LandAction", pEvt.LandAction, OnLandAction);
            }

            //add Listener ให้ objectที่สนใจ(ใน CasualResource)
            {
                // The scene needs an active object named PointerManager carrying a
                // CasualPointerComponent. GameObject.Find returns null otherwise, and GetComponent
                // would then fail. Destroy repeats the same lookup.
                mMouseController = GameObject.Find("PointerManager").GetComponent<CasualPointerComponent>();
                mMouseController.AddListener((int)EventType.DRAG_PREVIEW_FURNITURE, OnDragPreviewFurniture);
                mMouseController.AddListener((int)EventType.CLICK_TO_MOVE_PREVIEW_FURNITURE, OnClickToMovePreviewFurniture);
                mMouseController.AddListener((int)EventType.CLICK_TO_SELECT_AN_ITEM, OnSelectAItem);
                mMouseController.AddListener((int)EventType.CLICK_TO_SELECT_ITEMS, OnSelectItems);
                mMouseController.AddListener((int)EventType.CLICK_TO_TARGET_FURNITURE, OnTargetFurniture);
            }

            //add Listener ให้ UI(ใน CasualResource)
            {
                MiniInventoryPanel _panel = GetPanel<MiniInventoryPanel>();
                _panel.AddListener((int)MiniInventoryPanel.EventType.SELECT_ITEM_STORE, OnSelectItemFromInventory);
                _panel.AddListener((int)MiniInventoryPanel.EventType.DRAG_ITEM_STORE, OnDragItemFromInventory);

                HouseManagePanel _managePanel = GetPanel<HouseManagePanel>();
                _managePanel.AddListener((int)HouseManagePanel.EventType.CLICK_TO_ROTATE, OnRotateItemTurnRight);
                _managePanel.AddListener((int)HouseManagePanel.EventType.CLICK_TO_RETURN, OnReturnToInventory);
                _managePanel.AddListener((int)HouseManagePanel.EventType.CLICK_TO_PLACE, OnPlaceItem);

                DecoratePanel _Decoratepanel = GetPanel<DecoratePanel>();
                _Decoratepanel.AddListener((int)DecoratePanel.EventType.CLICK_TO_REDO, OnPlayMode);
            }

            //add Listener Map
            {
                mScene.AddListener((int)MapScene.EventType.UNIT_SPAWNED, OnSpawnUnit);
                mScene.AddListener((int)MapScene.EventType.UNIT_UNSPAWNED, OnUnspawnUnit);
                mScene.AddListener((int)MapScene.EventType.PLAYER_SPAWNED, OnPlayerSpawn);
                mScene.AddListener((int)MapScene.EventType.INTERACTIVE_UNIT_CASUAL, OnInterActiveUnitCasual);
            }

            //add Listener ให้ House Panel
            {
                HousePanel _houseStore = GetPanel<HousePanel>();
                _houseStore.AddListener((int)HousePanel.EventType.CLICK_TO_LOCK_HOUSE, OnLockHouse);
                _houseStore.AddListener((int)HousePanel.EventType.CLICK_TO_CHANGE_SHOW_STATE, OnChangeShowState);
                _houseStore.AddListener((int)HousePanel.EventType.CLICK_TO_REMOVE_HOUSE, OnRemoveBuilding);

                houseEquip = GetPanel<HouseEquipmentPanel>();
                houseEquip.AddListener((int)HouseEquipmentPanel.EventType.CLICK_TO_EQUIP_ITEM, OnEquipItem);
                houseEquip.AddListener((int)HouseEquipmentPanel.EventType.CLICK_TO_UNEQUIP_ITEM, OnUnEquipItem);
                houseEquip.AddListener((int)HouseEquipmentPanel.EventType.CLICK_TO_CLOSE_PANEL, OnCloseHousePanel);

                HouseStagePanel _buildPanel = GetPanel<HouseStagePanel>();
                _buildPanel.AddListener((int)HouseStagePanel.EventType.CLICK_TO_CLOSE_PANEL, OnCloseBuildingPanel);
                _buildPanel.AddListener((int)HouseStagePanel.EventType.CLICK_TO_SELECT_STAGE, OnSelectStage);
                // OnRemoveBuilding is bound to both HousePanel and HouseStagePanel, so finished
                // houses and unfinished buildings pass through the same emptiness check before
                // removal.
                _buildPanel.AddListener((int)HouseStagePanel.EventType.CLICK_TO_REMOVE_BUILDING, OnRemoveBuilding);

                HouseConstructionPanel _constructPanel = GetPanel<HouseConstructionPanel>();
                _constructPanel.AddListener((int)HouseConstructionPanel.EventType.CLICK_TO_BUILD, OnBuild);
            }

            mMouseController.AddListener((int)EventType.CLICK_TO_ACTIVE_UNIT, OnActiveUnit);
            // Registered last, so the per-frame checks start only after mMouseController and every
            // listener above are in place.
            AddOnUpdate(OnUpdate);
        }

        void OnLandAction(short obj)
        {
            // Only the EDIT sub-command has an effect; every other value is ignored.
            switch (obj)
            {
                case (short)Encoding.SubCommand.EDIT:
                    OnEditMode();
                    break;
            }
        }

        /// <summary>
        /// Stores the mode and then shows or hides panels for it. Stored, Furnished, Built and
        /// Equiped hide the scene, while Played shows it again. EditMode is true only in Stored and
        /// Furnished. Built and Equiped only show their panels and hide none, so they rely on the
        /// previous mode, normally Played, having hidden the others.
        /// </summary>
        private void ActivePanel(HouseExtension.Mode mode)
        {
            mMode = mode;
            switch (mode)
            {
                case Mode.Stored:
                    if (mIsShowScene)
                    {
                        mIsShowScene = false;
                        mScene.Hide();
                    }
                    mScene.EditMode = true;
                    this.GetPanel<HouseManagePanel>().Hide();
                    this.GetPanel<MainMenuPanel>().Show();
                    // Limits the inventory to furniture and plans, the two item types
                    // OnSelectItemToPreview accepts.
                    this.GetPanel<MiniInventoryPanel>().Show(new TAB[] { TAB.FURNITURE, TAB.PLAN });
                    this.GetPanel<DecoratePanel>().Show();
                    break;
                case Mode.Furnished:
                    if (mIsShowScene)
                    {
                        mIsShowScene = false;
                        mScene.Hide();
                    }
                    mScene.EditMode = true;
                    this.GetPanel<MainMenuPanel>().Show();
                    this.GetPanel<DecoratePanel>().Hide();
                    this.GetPanel<MiniInventoryPanel>().OnHidePanel();
                    this.GetPanel<DescriptionPanel>().Hide();
                    // The manage panel holds rotate, return and place, all of which act on
                    // mSelectedUnit as a preview.
                    this.GetPanel<HouseManagePanel>().Show();
                    break;
                case Mode.Played:
                    if (!mIsShowScene)
                    {
                        mIsShowScene = true;
                        mScene.Show();
                    }
                    mScene.EditMode = false;
                    this.GetPanel<DecoratePanel>().Hide();
                    this.GetPanel<MiniInventoryPanel>().OnHidePanel();
                    this.GetPanel<DescriptionPanel>().Hide();
                    this.GetPanel<HouseManagePanel>().Hide();
                    this.GetPanel<HouseStagePanel>().Hide();
                    this.GetPanel<HouseConstructionPanel>().Hide();
                    this.GetPanel<HouseEquipmentPanel>().Hide();
                    this.GetPanel<HousePanel>().Hide();
                    break;
                case Mode.Built:
                    if (mIsShowScene)
                    {
                        mIsShowScene = false;
                        mScene.Hide();
                    }
                    mScene.EditMode = false;
                    // Built requires mSelectedUnit to be a BuildingUnit, and the caller must have
                    // set maxBuildStages first. Both OnActiveUnit and OnInterActiveUnitCasual do
                    // this.
                    BuildingUnit _house = (BuildingUnit)mSelectedUnit;

                    this.GetPanel<MainMenuPanel>().Show();
                    this.GetPanel<HouseStagePanel>().Show((int)_house.ConstructionState, _house.ItemId, maxBuildStages);
                    this.GetPanel<HouseConstructionPanel>().Show();
                    this.GetPanel<DescriptionPanel>().Show();
                    break;
                case Mode.Equiped:
                    if (mIsShowScene)
                    {
                        mIsShowScene = false;
                        mScene.Hide();
                    }
                    mScene.EditMode = false;
                    House house = mSelectedUnit as House;

                    // IsLock is read only when the cast to House succeeded; otherwise false is
                    // passed.
                    this.GetPanel<HousePanel>().Show(house.ShowState, house != null ? house.IsLock : false);
                    this.GetPanel<HouseEquipmentPanel>().Show();
                    this.GetPanel<MainMenuPanel>().Show();
                    this.GetPanel<DescriptionPanel>().Show();
                    // In Equiped mode the inventory shows only the house tab, the source of
                    // equipment items for HouseEquipmentPanel.
                    this.GetPanel<MiniInventoryPanel>().Show(new TAB[] { TAB.HOUSE });
                    break;
            }
        }
        private void OnEditMode()
        {
            // Entered when the server sends the EDIT sub-command. It switches to Stored, moves the
            // game camera to a casual camera placed at the player, and builds the casual grid from
            // the map world.
            ActivePanel(HouseExtension.Mode.Stored);
            mCameraMover = CasualCamera.Instance.UseCasualCamera(this.mScene.GetPlayer().Object.transform.position);
            cGame.CameraToGameObject(mCameraMover, 1000, 5f);
            CasualGrid.Instance.CreateCasualGrid(this.cMap.GetMapWorld());
            // In edit mode collision is enabled only for units that are not IsBelow.
            this.TurnAllCollide(delegate (BaseCasualUnit casualUnit)
            {
                return !casualUnit.IsBelow;
            });
            Dictionary<object, BaseUnit> _store = this.cMap.GetMapWorld().GetUnitStore(UnitType.BUILDING);
            // Only the first House found is opened temporarily. The break stops at it even if the
            // store holds more houses.
            foreach (BuildingUnit item in _store.Values)
            {
                House _house = item as House;
                if (_house != null)
                {
                    _house.TemporaryOpen();
                    break;
                }
            }
        }
        /// <summary>
        /// Handles a click on another furniture while one is selected. The current unit goes back
        /// to its saved tile and direction from mHistory, then the clicked furniture becomes the
        /// selection.
        /// </summary>
        private void OnTargetFurniture(ComponentEvent evt)
        {
            if (mSelectedUnit == null)
                return;

            Furniture _furniture = (Furniture)evt.Arguments[0];
            // A preview that was never saved has no place to go back to, so it is removed.
            if (mSelectedUnit.Id == 0)
            {
                cMap.GetMapWorld().RemoveUnit(mSelectedUnit);
                mSelectedUnit = null;
                OnSelectItemFromWorld(_furniture);
                return;
            }

            // Drop state and the warp back to the history tile undo the preview before the grid
            // tiles are re-registered for the old spot.
            mSelectedUnit.SetState(UnitState.Drop);

            Tile _tile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(mHistory.X, mHistory.Y);
            mSelectedUnit.WarpTile(_tile);
            mSelectedUnit.Direction = (mHistory.Direction);

            CasualGrid.Instance.UpdatePivot(mSelectedUnit);
            CasualGrid.Instance.UpdateTile(cMap.GetMapWorld(), mSelectedUnit);

            OnSelectItemFromWorld(_furniture);
        }
        /// <summary>
        /// Applies a server update to the matching local unit. The unit argument only carries the
        /// new values, and the map's unit with the same Id is the one changed. Its grid tiles are
        /// cleared first and re-registered at the end, so a moved or restaged unit does not keep
        /// its old footprint.
        /// </summary>
        private void OnLandObjectUpdate(BaseUnit unit, Hashtable data)
        {
            BaseCasualUnit _unit = (BaseCasualUnit)cMap.GetMapWorld().GetUnitStores(new UnitType[] { UnitType.BUILDING, UnitType.FURNITURE })
                .Find(delegate (BaseUnit obj)
                {
                    return obj.Id == unit.Id;
                });
            CasualGrid.Instance.RemoveTileType(_unit);

            switch (_unit.Type)
            {
                case UnitType.BUILDING:
                    if (unit is House)
                    {
                        House _house = _unit as House;
                        if (_house != null)
                        {
                            // Numbers in the Hashtable arrive boxed as double. A boxed double can
                            // only be unboxed as double, so the cast goes double, then int, then
                            // the enum. For example, a boxed 2.0 becomes 2 and then BuildingState
                            // value 2.
                            _house.SetAppearance((BuildingState)(int)(double)data["buildingState"]);
                            // Both values are set so that OnPlayMode and OnPlayerUpdateTile, which
                            // restore from PreviousShowState, keep the server's value.
                            _house.PreviousShowState = _house.ShowState = (ShowState)(int)(double)data["showState"];
                            // The stage panel is refreshed with 4 stages for a house, and with 1
                            // stage for a plant below.
                            this.GetPanel<HouseStagePanel>().Show((int)_house.ConstructionState, _house.ItemId, 4);
                        }
                    }
                    if (unit is Plant)
                    {
                        Plant _plant = _unit as Plant;
                        if (_plant != null)
                        {
                            _plant.SetAppearance((BuildingState)(int)(double)data["buildingState"]);
                            this.GetPanel<HouseStagePanel>().Show((int)_plant.ConstructionState, _plant.ItemId, 1);
                        }
                    }
                    break;
                case UnitType.FURNITURE:
                    Furniture _furniture = (Furniture)_unit;

                    Tile _tile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(unit.Tile.x, unit.Tile.y);
                    _furniture.WarpTile(_tile);
                    _furniture.Direction = unit.Direction;
                    // Drop is applied only in the callback, after the new appearance is ready, so
                    // the state lands on the loaded visuals.
                    _furniture.SetAppearance(() =>
                    {
                        _furniture.SetState(UnitState.Drop);
                    });

                    CasualGrid.Instance.UpdatePivot(_furniture);
                    break;
            }
            // Runs for both buildings and furniture after their changes, restoring the footprint
            // removed above.
            CasualGrid.Instance.UpdateTile(cMap.GetMapWorld(), _unit);
        }
        void OnLandObjectSave(bool success)
        {
            // A failed save only shows an alert; nothing is rolled back here.
            if (!success)
            {
                AlertPanel.AlertShow(2, "ปรับแต่งล้มเหลว", "ไม่สามารถปรับแต่งวัตถุได้");
            }
        }
        /// <summary>
        /// A saved unit (Id not 0) is only asked to be removed on the server, and the local removal
        /// waits for OnRemoveObject. An unsaved preview is dropped locally at once. Either way the
        /// flow returns to inventory browsing.
        /// </summary>
        private void OnReturnToInventory(int evt, object[] arguments)
        {
            if (mSelectedUnit == null)
                return;

            if (mSelectedUnit.Id != 0)
                cPacket.LandObjectRemove(mSelectedUnit.Id);
            else
            {
                cMap.GetMapWorld().RemoveUnit(mSelectedUnit);
                CasualGrid.Instance.DestroyCasualPreviewGrid();
                mSelectedUnit = null;
            }
            ActivePanel(HouseExtension.Mode.Stored);
        }
        private void OnUnspawnUnit(int evt, object[] arguments)
        {
            // Frees the grid tiles of the local building or furniture whose Id matches the
            // unspawned unit. Other unit types and unknown Ids are ignored.
            BaseUnit unit = arguments[0] as BaseUnit;
            if (unit == null)
                return;

            List<BaseUnit> _list = cMap.GetMapWorld().GetUnitStores(new UnitType[] { UnitType.BUILDING, UnitType.FURNITURE });
            if (_list == null)
                return;

            BaseUnit _existUnit = _list.Find(delegate (BaseUnit obj)
            {
                return obj.Id == unit.Id;
            });

            if (_existUnit == null)
                return;

            CasualGrid.Instance.RemoveTileType((BaseCasualUnit)_existUnit);
        }
        /// <summary>
        /// Reply to LandObjectRemove. On success, buildings release their grid tiles here because
        /// they were selected without clearing them, while furniture already cleared its tiles on
        /// selection. On failure, furniture goes back to its mHistory tile and direction. In every
        /// case the preview grid is destroyed and the selection cleared.
        /// </summary>
        private void OnRemoveObject(bool isSuccess)
        {
            if (mSelectedUnit == null)
                return;

            if (isSuccess)
            {
                if (mSelectedUnit is BuildingUnit)
                    CasualGrid.Instance.RemoveTileType(mSelectedUnit);

                cMap.GetMapWorld().RemoveUnit(mSelectedUnit);

                // Removing a house clears mHouse, so the tile-based hiding stops referring to a
                // unit no longer on the map.
                if (mSelectedUnit is House)
                    mHouse = null;
            }
            else
            {
                switch (mSelectedUnit.Type)
                {
                    case UnitType.FURNITURE:
                        mSelectedUnit.SetState(UnitState.Drop);

                        Tile _tile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(mHistory.X, mHistory.Y);
                        mSelectedUnit.WarpTile(_tile);
                        mSelectedUnit.Direction = (mHistory.Direction);

                        CasualGrid.Instance.UpdatePivot(mSelectedUnit);
                        CasualGrid.Instance.UpdateTile(cMap.GetMapWorld(), mSelectedUnit);
                        break;
                }
            }
            CasualGrid.Instance.DestroyCasualPreviewGrid();
            mSelectedUnit = null;
        }
        private void OnSelectItems(ComponentEvent evt)
        {
            List<BaseCasualUnit> list = (List<BaseCasualUnit>)evt.Arguments[0];
            // When several units are under the click, the first in the list is selected.
            this.OnSelectItemFromWorld(list[0]);
        }
        private void OnSelectAItem(ComponentEvent evt)
        {
            BaseCasualUnit _casualUnit = evt.Arguments[0] as BaseCasualUnit;
            this.OnSelectItemFromWorld(_casualUnit);
        }
        /// <summary>
        /// Any earlier selection is set Idle first. The new unit's tile and direction are stored in
        /// mHistory for restoring later. Its tiles are taken off the grid so its own footprint does
        /// not block its preview. Then Furnished mode starts.
        /// </summary>
        private void OnSelectItemFromWorld(BaseCasualUnit unit)
        {
            if (mSelectedUnit != null)
            {
                mSelectedUnit.SetState(UnitState.Idle);
            }

            mSelectedUnit = unit;
            mHistory = new History();
            mHistory.X = mSelectedUnit.Tile.x;
            mHistory.Y = mSelectedUnit.Tile.y;
            mHistory.Direction = mSelectedUnit.Direction;

            CasualGrid.Instance.RemoveTileType(mSelectedUnit);
            mSelectedUnit.SetState(UnitState.Preview);
            CasualGrid.Instance.UpdatePreviewOnGrid(mSelectedUnit, mSelectedUnit.Tile.Point);

            ActivePanel(HouseExtension.Mode.Furnished);
        }
        private void OnPlaceItem(int evt, object[] arguments)
        {
            // UpdatePreviewOnGrid reports whether the unit fits at its current tile. Nothing is
            // sent or changed unless it does.
            bool placed = CasualGrid.Instance.UpdatePreviewOnGrid(mSelectedUnit, mSelectedUnit.Tile.Point);
            if (placed)
            {
                CasualGrid.Instance.DestroyCasualPreviewGrid();
                // New placements are sent as UnderConstruction. OnBuild later sends the next stages for
                // the same unit. A placed building that is moved keeps its state.
                BuildingUnit _placed = mSelectedUnit as BuildingUnit;
                // The state is chosen for the packet. A new plan (Id 0) is sent as
                // UnderConstruction. A saved building that is moved keeps its ConstructionState,
                // so a house at stage 3 is resent at stage 3. Furniture also passes
                // UnderConstruction, but GetObjectPacket writes buildingState only for buildings,
                // so the value is unused.
                cPacket.LandObjectSave(GetObjectPacket(mSelectedUnit, (_placed != null && _placed.Id != 0) ? _placed.ConstructionState : BuildingState.UnderConstruction));
                if (mSelectedUnit.Id == 0)
                {
                    // The local preview of an unsaved item is discarded once the save packet is
                    // sent.
                    cMap.GetMapWorld().RemoveUnit(mSelectedUnit);
                    mSelectedUnit = null;
                }
                else
                {
                    // The unit is copied to a local variable because mSelectedUnit is nulled
                    // below, before the appearance callback may run.
                    BaseCasualUnit _unit = mSelectedUnit;
                    mSelectedUnit.SetAppearance(() =>
                    {
                        _unit.SetState(UnitState.Drop);
                    });
                    CasualGrid.Instance.UpdateTile(cMap.GetMapWorld(), mSelectedUnit);
                    mSelectedUnit = null;
                }
                ActivePanel(Mode.Stored);
            }
        }
        /// <summary>
        /// Builds the save packet from the unit's Id, type, direction, tile and item id. A negative
        /// Id is sent as 0. Buildings add the given state, and houses add each part id from
        /// EquipMask keyed by the equipment name, plus the lock flag, show state and building type.
        /// The default Finished is what OnCloseHousePanel relies on.
        /// </summary>
        public PacketLandObject GetObjectPacket(BaseCasualUnit unit, BuildingState state = BuildingState.Finished)
        {
            PacketLandObject _build = new PacketLandObject();
            _build.Id = unit.Id < 0 ? 0 : unit.Id;
            // Only two encodings exist: furniture maps to the furniture code, and every other
            // casual unit maps to the building code.
            _build.Type = (UnitType)((unit is Furniture) ? Encoding.Type.OBJECT_FURNITURE : Encoding.Type.OBJECT_BUILDING);
            _build.Direction = unit.Direction;
            _build.x = unit.Tile.x;
            _build.y = unit.Tile.y;
            _build.Data.Add("itemId", unit.ItemId);

            if (unit is BuildingUnit)
            {
                BuildingUnit _building = (BuildingUnit)unit;
                _build.Data.Add("buildingState", state);
                if (unit is House)
                {
                    House _house = (House)unit;
                    foreach (HouseEquipmentType _equipment in HouseEquipment.EquipMask)
                    {
                        _build.Data.Add(_equipment.ToString(), _house.GetPartId(_equipment));
                    }
                    _build.Data.Add("isLock", _house.IsLock);
                    _build.Data.Add("showState", _house.ShowState);
                    _build.Data.Add("buildingType", BuildingType.HOUSE);
                }
                if (unit is Plant)
                {
                    Plant plant = (Plant)unit;
                    _build.Data.Add("buildingType", BuildingType.PLANT);
                }
            }
            return _build;
        }

        private void OnRotateItemTurnRight(int evt, object[] arguments)
        {
            if (mSelectedUnit == null)
                return;

            // Nothing happens without a selection. The preview is redone at the same tile with the
            // extra argument 1.
            CasualGrid.Instance.UpdatePreviewOnGrid(mSelectedUnit, mSelectedUnit.Tile.Point, 1);
        }
        private void OnSelectItemFromInventory(int evt, object[] arguments)
        {
            InventorySlot _slot = (InventorySlot)arguments[0];

            Vector2 mousePos = Vector2.zero;
            // A tap selection places the preview at the map tile under the screen centre. The x
            // and y of the ray origin through that point serve as the world position.
            mousePos = (Vector2)Camera.main.ScreenPointToRay(
                new Vector2(Screen.width / 2f, Screen.height / 2f)).origin;

            Tile _tile = cMap.GetMapWorld().MapTile.GetTileByPoint(mousePos);
            OnSelectItemToPreview(_slot, _tile);
        }
        private void OnDragItemFromInventory(int evt, object[] arguments)
        {
            InventorySlot _slot = (InventorySlot)arguments[0];
            Vector3 posInWorld = (Vector3)arguments[1];

            // A drag passes the drop position in screen coordinates, which is converted to world
            // space before the tile lookup.
            Vector3 pointPos = Camera.main.ScreenToWorldPoint(posInWorld);
            Tile _tile = cMap.GetMapWorld().MapTile.GetTileByPoint(pointPos);

            OnSelectItemToPreview(_slot, _tile);
        }
        /// <summary>
        /// Creates a local unit with Id 0 from an inventory slot and places it as a preview. Empty
        /// slots, item types other than furniture or plan, and a null tile return early. For plans,
        /// sub-type 0 makes a House and 1 makes a Plant, both created as Finished.
        /// </summary>
        private void OnSelectItemToPreview(InventorySlot slot, Tile tile)
        {
            if (slot.Item == null)
                return;

            if ((slot.Item.Type != ItemType.FURNITURE)
                && (slot.Item.Type != ItemType.PLAN))
                return;

            if (tile == null)
                return;

            int itemId = slot.ItemId;

            switch (slot.Item.Type)
            {
                case ItemType.FURNITURE:
                    mSelectedUnit = cMap.GetMapWorld().AddUnit<Furniture>(itemId, 0);
                    break;
                case ItemType.PLAN:
                    if (slot.Item.SubType == 0)
                    {
                        mSelectedUnit = cMap.GetMapWorld().AddUnit<House>(BuildingState.Finished, 0, itemId);
                    }
                    else
                    {
                        if (slot.Item.SubType == 1)
                        {
                            mSelectedUnit = cMap.GetMapWorld().AddUnit<Plant>(BuildingState.Finished, 0, itemId);
                        }
                    }
                    break;
            }

            // Preview state is set in the callback, once the appearance has loaded.
            mSelectedUnit.SetAppearance(() =>
            {
                mSelectedUnit.SetState(UnitState.Preview);
            });

            int x = tile.x;
            // Keeps the footprint on the map. If the anchor is too close to 0, it is shifted out.
            // For example, with tile.x 0 and WidthRightData 3, 0 + 1 - 3 = -2 < 0, so x becomes 0
            // + 2 = 2 and the footprint covers x 0 to 2. The y axis uses WidthLeftData the same
            // way.
            if (tile.x + 1 - mSelectedUnit.WidthRightData < 0)
                x = tile.x + (mSelectedUnit.WidthRightData - 1);

            int y = tile.y;
            if (tile.y + 1 - mSelectedUnit.WidthLeftData < 0)
                y = tile.y + (mSelectedUnit.WidthLeftData - 1);

            tile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(x, y);

            // If the shifted coordinate is off the map, the fallback is the smallest anchor whose
            // footprint starts at tile (0, 0).
            if (tile == null)
                tile = cMap.GetMapWorld().MapTile.GetTileByCoordinate(mSelectedUnit.WidthRightData - 1, mSelectedUnit.WidthLeftData - 1);

            mSelectedUnit.WarpTile(tile);
            CasualGrid.Instance.UpdatePreviewOnGrid(mSelectedUnit, tile.Point);
            ActivePanel(HouseExtension.Mode.Furnished);
        }
        private void OnClickToMovePreviewFurniture(ComponentEvent evt)
        {
            Tile tile = (Tile)evt.Arguments[0];
            // The preview is recomputed only when the target tile differs from the unit's current
            // tile.
            if (mSelectedUnit.Tile != tile)
            {
                CasualGrid.Instance.UpdatePreviewOnGrid(mSelectedUnit, tile.Point);
            }
        }
        private void OnDragPreviewFurniture(ComponentEvent evt)
        {
            // Dragging also pans the camera by one frame step before moving the preview.
            CasualCamera.Instance.MoveCameraByFrame();
            this.OnClickToMovePreviewFurniture(evt);
        }
        private void OnPlayMode(int evt, object[] arguments)
        {
            // Leaves edit mode: Played panels, no casual camera or grid, the game camera back on
            // the player, and collision on for every casual unit. Also called on player spawn, so
            // the first house's visibility is set up at start.
            ActivePanel(Mode.Played);
            CasualCamera.Instance.DestroyCasualCamera();
            CasualGrid.Instance.DestroyCasualGrid();
            cGame.CameraToGameObject(mScene.GetPlayer().Object);
            TurnAllCollide(delegate (BaseCasualUnit all)
            {
                return true;
            });
            // mHouse becomes the first House in the building store. Its show state is restored
            // from PreviousShowState, and the hiding rules are applied to units on its tiles.
            mHouse = null;
            Dictionary<object, BaseUnit> _store = cMap.GetMapWorld().GetUnitStore(UnitType.BUILDING);
            foreach (BuildingUnit item in _store.Values)
            {
                mHouse = item as House;
                if (mHouse != null)
                {
                    mHouse.ShowState = mHouse.PreviousShowState;
                    OnOpenOrCloseHouse(evt, mHouse, arguments);
                    break;
                }
            }
        }
        private void OnChangeShowState(int evt, object[] arguments)
        {
            ShowState state = (ShowState)arguments[0];
            House _house = mSelectedUnit as House;

            if (_house == null)
                return;

            // Both values are set so later restores, such as when the player leaves the house,
            // keep this choice.
            _house.PreviousShowState = _house.ShowState = state;
        }
        /// <summary>
        /// Closing the equipment panel is the point where equip, lock and show state changes are
        /// sent. Only Finished houses reach Equiped mode, so the packet's default Finished state
        /// matches.
        /// </summary>
        private void OnCloseHousePanel(int evt, object[] arguments)
        {
            BaseCasualUnit unit = mSelectedUnit;

            cPacket.LandObjectSave(GetObjectPacket(unit));
            ActivePanel(Mode.Played);

            unit.SetState(UnitState.Idle);
            House house = unit as House;

            if (house != null)
                house.HouseSortHideParts(house.PreviousShowState);

            mSelectedUnit = null;
        }
        private void OnUnEquipItem(int evt, object[] arguments)
        {
            House house = mSelectedUnit as House;
            if (house == null)
                return;

            // Part id 0 is written to the given slot. Like equipping, the change stays local until
            // the panel closes and saves.
            house.UpdateEquipedPart((HouseEquipmentType)arguments[0], 0, () =>
            {
                house.SetState(UnitState.Active);
            });
        }
        private void OnEquipItem(int evt, object[] arguments)
        {
            House house = mSelectedUnit as House;
            if (house == null)
                return;

            // arguments[0] is the item id and arguments[1] the equipment slot. The house returns
            // to Active once the part is updated.
            house.UpdateEquipedPart((HouseEquipmentType)arguments[1], (int)arguments[0], () =>
            {
                house.SetState(UnitState.Active);
            });
        }
        private void OnLockHouse(int evt, object[] arguments)
        {
            House _house = mSelectedUnit as House;
            // The lock flag is only stored on the house, and GetObjectPacket sends it on the next
            // save.
            _house.IsLock = (bool)arguments[0];
        }
        private void OnCloseBuildingPanel(int evt, object[] arguments)
        {
            ActivePanel(HouseExtension.Mode.Played);
        }
        /// <summary>
        /// Handles a click in play mode. The first House and the first Plant among the clicked
        /// units are looked up. A Finished house opens equipment mode, and an unfinished one opens
        /// Built with 4 stages. If a plant is also present, it is handled second and overrides the
        /// selection. For example, a finished house with an unfinished plant ends in Built with 1
        /// stage for the plant.
        /// </summary>
        private void OnActiveUnit(ComponentEvent evt)
        {
            List<BaseUnit> _units = (List<BaseUnit>)evt.Arguments[0];
            House _house = _units.Find(delegate (BaseUnit unit)
            {
                return unit is House;
            }) as House;

            Plant _plant = _units.Find(delegate (BaseUnit unit)
            {
                return unit is Plant;
            }) as Plant;

            if (_house != null)
            {
                mSelectedUnit = _house;

                switch (_house.ConstructionState)
                {
                    case BuildingState.Finished:
                        _house.SetState(UnitState.Active);
                        ActivePanel(HouseExtension.Mode.Equiped);
                        break;
                    default:
                        maxBuildStages = 4;
                        ActivePanel(HouseExtension.Mode.Built);
                        break;
                }
            }

            if (_plant != null)
            {
                mSelectedUnit = _plant;

                switch (_plant.ConstructionState)
                {
                    // A finished plant becomes the selection but opens no panel.
                    case BuildingState.Finished:
                        break;
                    default:
                        maxBuildStages = 1;
                        ActivePanel(HouseExtension.Mode.Built);
                        break;
                }
            }
        }
        private void OnSelectStage(int evt, object[] arguments)
        {
            int fStage = (int)arguments[0];
            int zStage = (int)arguments[1];

            // Forwards the two chosen stage values as a server info request. The second is
            // narrowed to a byte.
            cPacket.LandObjectInfo(fStage, (byte)zStage);
        }
        private void OnBuild(int evt, object[] arguments)
        {
            // The next of the stages the stage panel shows; the last one finishes the building.
            BuildingState _state = ((BuildingUnit)mSelectedUnit).ConstructionState;
            // With 4 stages, a house at state value 3 sends value 4, and at value 4 the check 4 <
            // 4 fails, so Finished is sent. A plant with 1 stage sends 1 from 0, then Finished.
            cPacket.LandObjectSave(GetObjectPacket(mSelectedUnit, (int)_state < maxBuildStages ? _state + 1 : BuildingState.Finished));
        }

        /// <summary>
        /// Runs when the local player changes tile. While the player stands on mHouse's tiles, a
        /// FULL preference switches to the INSIDE view and the house stops colliding. Leaving
        /// restores the preferred state and turns collision back on.
        /// </summary>
        private void OnPlayerUpdateTile(int arg1, BaseUnit unit, object[] arg3)
        {
            if (mHouse == null) return;

            if (this.mHouse.OnTiles.Contains(this.mScene.GetPlayer().Tile))
            {
                if (mHouse.PreviousShowState == ShowState.FULL)
                {
                    mHouse.ShowState = ShowState.INSIDE;
                }
                mHouse.TurnCollide(false);
            }
            else
            {
                mHouse.ShowState = mHouse.PreviousShowState;
                mHouse.TurnCollide(true);
            }
        }
        private void OnPlayerSpawn(int evt, object[] arguments)
        {
            mScene.GetPlayer().AddListener(BaseUnit.EVENT_UPDATE_TILE, OnPlayerUpdateTile);
            // The tile listener is added before play mode starts, so house visibility follows the
            // player from spawn.
            OnPlayMode(evt, arguments);
        }
        /// <summary>
        /// Same decision as OnActiveUnit but for a single interacted unit. Houses and plants open
        /// their panels by construction state, and furniture only logs.
        /// </summary>
        private void OnInterActiveUnitCasual(int evt, object[] arguments)
        {
            BaseUnit _units = (BaseUnit)arguments[0];
            switch (_units.Type)
            {
                case UnitType.FURNITURE:
                    Debug.Log("Furniture");
                    break;
                case UnitType.BUILDING:
                    if (_units is House)
                    {
                        House _house = (House)_units;
                        mSelectedUnit = _house;
                        switch (_house.ConstructionState)
                        {
                            case BuildingState.Finished:
                                _house.SetState(UnitState.Active);
                                ActivePanel(HouseExtension.Mode.Equiped);
                                break;
                            default:
                                maxBuildStages = 4;
                                ActivePanel(HouseExtension.Mode.Built);
                                break;
                        }
                    }
                    if (_units is Plant)
                    {
                        Plant plant = (Plant)_units;
                        mSelectedUnit = plant;
                        switch (plant.ConstructionState)
                        {
                            case BuildingState.Finished:
                                break;
                            default:
                                maxBuildStages = 1;
                                ActivePanel(HouseExtension.Mode.Built);
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The predicate decides, unit by unit, whether collision is on. Units in the store that
        /// are not casual units are skipped.
        /// </summary>
        private void TurnAllCollide(Predicate<BaseCasualUnit> condition)
        {
            foreach (var item in cMap.GetMapWorld().GetUnitStores(new UnitType[] { UnitType.FURNITURE, UnitType.BUILDING }))
            {
                BaseCasualUnit unit = item as BaseCasualUnit;
                if (unit != null)
                    unit.TurnCollide(condition(unit));
            }
        }
        /// <summary>
        /// Other players get a tile listener so they can be hidden inside mHouse. Casual units
        /// register their pivot and tiles on the grid. Houses also get the open or close listener,
        /// fill the equipment panel slots with their part ids, and start PreviousShowState from
        /// FirstShowState.
        /// </summary>
        private void OnSpawnUnit(int evt, object[] arguments)
        {
            BaseUnit unit = arguments[0] as BaseUnit;
            if (unit == null)
                return;

            if (unit is Player && mScene.GetPlayer() != unit)
                unit.AddListener((int)EventType.UPDATE_TILE, OnOtherPlayerUpdateTile);

            if (unit is BaseCasualUnit == false)
                return;

            BaseCasualUnit cUnit = (BaseCasualUnit)unit;
            CasualGrid.Instance.UpdatePivot(cUnit);
            CasualGrid.Instance.UpdateTile(cMap.GetMapWorld(), cUnit);

            House house = cUnit as House;
            if (house == null)
                return;

            house.AddListener((int)House.EventType.OPEN_OR_CLOSE, OnOpenOrCloseHouse);
            foreach (HouseEquipmentType _equipment in HouseEquipment.EquipMask)
            {
                // The slots are overwritten by each spawned house, so after several spawns they
                // hold the last house's parts.
                this.houseEquip.GetHouseEquipmentSlot[(int)_equipment].ItemId = house.GetPartId(_equipment);
            }
            house.PreviousShowState = house.FirstShowState;
        }
        /// <summary>
        /// Another player standing on mHouse's tiles is hidden while the house shows FULL and drawn
        /// otherwise. Off those tiles they are always drawn.
        /// </summary>
        private void OnOtherPlayerUpdateTile(int evt, BaseUnit unit, object[] args)
        {
            if (this.mHouse == null) { return; }
            Renderer _renderer = unit.Object.GetComponent<Renderer>();
            bool _isShowFull = mHouse.ShowState == ShowState.FULL;

            if (mHouse.OnTiles.Contains(unit.Tile))
                _renderer.enabled = !_isShowFull;
            else
                _renderer.enabled = true;
        }
        /// <summary>
        /// Uses mHouse, not the house argument. Furniture and players on its tiles are hidden and
        /// stop colliding while it shows FULL, and are drawn and colliding in any other state.
        /// Units off its tiles are left as they are.
        /// </summary>
        private void OnOpenOrCloseHouse(int evt, BaseUnit house, object[] args)
        {
            if (this.mHouse == null) { return; }

            UnitType[] types = new UnitType[] { UnitType.FURNITURE, UnitType.PLAYER };
            bool _isShowFull = mHouse.ShowState == ShowState.FULL;
            List<BaseUnit> _units = this.cMap.GetMapWorld().GetUnitStores(types);

            if (_units != null)
            {
                foreach (BaseUnit item in _units)
                {
                    if (this.mHouse.OnTiles.Contains(item.Tile))
                    {
                        Renderer _renderer = item.Object.GetComponent<Renderer>();
                        _renderer.enabled = !_isShowFull;

                        BaseCasualUnit _unit = item as BaseCasualUnit;
                        if (_unit != null)
                        {
                            _unit.TurnCollide(!_isShowFull);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removal is allowed only when no equipment remains and no furniture or player stands on
        /// the selected building's tiles.
        /// </summary>
        private void OnRemoveBuilding(int evt, object[] arguments)
        {
            if (mSelectedUnit == null)
                return;

            // Checks the equipment panel slots, which OnSpawnUnit fills from house part ids, for
            // any equipped part.
            bool isClear = !houseEquip.IsItemExist();

            List<BaseUnit> units = cMap.GetMapWorld().GetUnitStores(new UnitType[] { UnitType.FURNITURE, UnitType.PLAYER });
            if (units != null)
            {
                foreach (BaseUnit item in units)
                {
                    if (mSelectedUnit.OnTiles.Contains(item.Tile))
                    {
                        isClear = false;
                        break;
                    }
                }
            }

            if (isClear)
            {
                // Removal goes ahead only when the second callback argument is true. mSelectedUnit
                // is left set after switching to Played, so this callback and the later
                // OnRemoveObject reply act on the same building.
                AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องรื้อถอนสิ่งปลูกสร้างใช่หรือไม่ \nวัตถุดิบที่ใช้ก่อสร้างทั้งหมดจะหายไป",
                    (int pevt, object[] pargs) =>
                    {
                        AlertPanel.AlertHide();
                        if ((bool)pargs[1] == false)
                            return;
                        cPacket.LandObjectRemove(mSelectedUnit.Id);
                    }, true, 3);
                ActivePanel(HouseExtension.Mode.Played);
            }
            else
            {
                // Shown when parts remain equipped, or when furniture or a player stands on the
                // building's tiles.
                AlertPanel.AlertShow(2, "รื้อถอนล้มเหลว", "คุณต้องย้ายของออกจากสิ่งปลูกสร้าง \nและต้องถอดของตกแต่งออกทั้งหมด");
            }
        }

        /// <summary>
        /// Clears the selection and camera mover, destroys the grid and camera singletons, and
        /// stops the update. It then removes the listeners Init added and clears the packet binder,
        /// with base.Destroy last.
        /// </summary>
        public override void Destroy()
        {
            mSelectedUnit = null;
            mCameraMover = null;
            CasualGrid.Instance.Destroy();
            CasualCamera.Instance.Destroy();
            RemoveOnUpdate(OnUpdate);
            mMouseController = GameObject.Find("PointerManager").GetComponent<CasualPointerComponent>();
            mMouseController.RemoveListener((int)EventType.DRAG_PREVIEW_FURNITURE, OnDragPreviewFurniture);
            mMouseController.RemoveListener((int)EventType.CLICK_TO_MOVE_PREVIEW_FURNITURE, OnClickToMovePreviewFurniture);
            mMouseController.RemoveListener((int)EventType.CLICK_TO_SELECT_AN_ITEM, OnSelectAItem);
            mMouseController.RemoveListener((int)EventType.CLICK_TO_SELECT_ITEMS, OnSelectItems);
            mMouseController.RemoveListener((int)EventType.CLICK_TO_TARGET_FURNITURE, OnTargetFurniture);

            if (mScene.GetPlayer() != null)
                mScene.GetPlayer().RemoveListener((int)EventType.UPDATE_TILE, OnPlayerUpdateTile);
            mScene.RemoveListener((int)MapScene.EventType.PLAYER_SPAWNED, OnPlayerSpawn);
            mScene.RemoveListener((int)MapScene.EventType.UNIT_SPAWNED, OnSpawnUnit);
            mScene.RemoveListener((int)MapScene.EventType.INTERACTIVE_UNIT_CASUAL, OnInterActiveUnitCasual);

            //remove Listener ให้ ui(ใน CasualResource)
            {
                MiniInventoryPanel _panel = GetPanel<MiniInventoryPanel>();
                _panel.RemoveListener((int)MiniInventoryPanel.EventType.DRAG_ITEM_STORE, OnDragItemFromInventory);
                _panel.RemoveListener((int)MiniInventoryPanel.EventType.SELECT_ITEM_STORE, OnSelectItemFromInventory);
            }

            //remove Listener Map
            {
                mScene.RemoveListener((int)MapScene.EventType.UNIT_SPAWNED, OnSpawnUnit);
                mScene.RemoveListener((int)MapScene.EventType.UNIT_UNSPAWNED, OnUnspawnUnit);
                mScene.RemoveListener((int)MapScene.EventType.PLAYER_SPAWNED, OnPlayerSpawn);
            }

            //remove Listener ให้ House Panel
            {
                HousePanel _houseStore = GetPanel<HousePanel>();
                _houseStore.RemoveListener((int)HousePanel.EventType.CLICK_TO_LOCK_HOUSE, OnLockHouse);
                _houseStore.RemoveListener((int)HousePanel.EventType.CLICK_TO_CHANGE_SHOW_STATE, OnChangeShowState);
                _houseStore.RemoveListener((int)HousePanel.EventType.CLICK_TO_REMOVE_HOUSE, OnRemoveBuilding);

                houseEquip = GetPanel<HouseEquipmentPanel>();
                houseEquip.RemoveListener((int)HouseEquipmentPanel.EventType.CLICK_TO_EQUIP_ITEM, OnEquipItem);
                houseEquip.RemoveListener((int)HouseEquipmentPanel.EventType.CLICK_TO_UNEQUIP_ITEM, OnUnEquipItem);
            }

            //remove Listener ให้ ui(ใน CasualResource)
            {
                HouseManagePanel _managePanel = GetPanel<HouseManagePanel>();
                _managePanel.RemoveListener((int)HouseManagePanel.EventType.CLICK_TO_ROTATE, OnRotateItemTurnRight);
                _managePanel.RemoveListener((int)HouseManagePanel.EventType.CLICK_TO_RETURN, OnReturnToInventory);
                _managePanel.RemoveListener((int)HouseManagePanel.EventType.CLICK_TO_PLACE, OnPlaceItem);

                DecoratePanel _Decoratepanel = GetPanel<DecoratePanel>();
                _Decoratepanel.RemoveListener((int)DecoratePanel.EventType.CLICK_TO_REDO, OnPlayMode);
            }
            mPacketBinder.Clear();
            base.Destroy();
        }

        /// <summary>
        /// Chooses the per-frame pointer check by mode. Built and Equiped run none, so in those
        /// modes only panel clicks drive changes.
        /// </summary>
        private void OnUpdate()
        {
            switch (mMode)
            {
                case Mode.Stored:
                    mMouseController.CheckInventoryAction(cMap.GetMapWorld(), mCameraMover);
                    break;
                case Mode.Furnished:
                    mMouseController.CheckPreviewAction(cMap.GetMapWorld(), mSelectedUnit, CasualGrid.Instance.AllTileCollide, mCameraMover);
                    break;
                case Mode.Played:
                    mMouseController.CheckClickToActiveUnit(cMap.GetMapWorld());
                    break;
            }
        }

        /// <summary>
        /// Stored is inventory browsing in edit mode, Furnished is moving a preview, Built shows
        /// construction stages, Equiped manages a finished house, and Played is normal play.
        /// </summary>
        enum Mode
        {
            Stored,
            Furnished,
            Built,
            Equiped,
            Played,
        }
    }
}
