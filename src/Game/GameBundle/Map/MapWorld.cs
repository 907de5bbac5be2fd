/*
 * Builds a playable map from the named map data and manages the units placed on it. The
 * constructor reads the map's size, layers, tiles, colour themes and decorations, and creates one
 * child GameObject per layer plus a shared combat pointer. Unit classes are registered through
 * MapWorldUnitRegister attributes into one UnitStore per UnitType. AddUnit, LeaveUnit and
 * RemoveUnit then use each class's register to pick its render layer, its id and its join and
 * leave hooks. Units whose class carries MapWorldUnitSortOrder are kept in a linked list whose
 * position sets their sorting order, and they are re-sorted when they change tile. Removed
 * monsters are kept in a pool keyed by MobId for GetBufferUnit instead of being destroyed.
 */
using System;
using System.Linq;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Monster;
using Game.GameBundle.DataModel.Decorate;
using UnityEngine;


namespace Game.GameBundle.Map
{
	public class MapWorld
	{
		private GameObject mObject;

		private GameObject mPointer;
		private string     mName;
		private string     mDisplayName;
		private int        mWidth;
		private int        mHeight;
		private int        mOffsetX;
		private int        mOffsetY;
		private int        mColorStage;
		private int[] 	   mColorTheme;
		private int[] 	   mDisallowClimate;
		private int[] 	   mDisallowPlayerLight;

		private MapAnimation                                  mAnimator;
		private Dictionary<string, MapLayer>                  mLayers;
		private MapLayer                                      mLayerUnit;
		private MapTile                                       mMapTile;
		private Tile                                          mTile;
		private MapPathFinder                                 mMapPathFinder;
		public Dictionary<int, List<Game.GameBundle.DataModel.Decorate.Decorate>> DecorateAttachment { get {return mDecorateAttachment;} }
		
		private Dictionary<int, List<Game.GameBundle.DataModel.Decorate.Decorate>> mDecorateAttachment;

		/// <summary>
		/// Draw-ordered list of sortable units: each node's SortingOrder is renumbered as it is
		/// walked, using two slots per node so a decorate's attached renderer can sit one above it.
		/// </summary>
		private LinkedList<Game.GameBundle.DataModel.Unit.BaseUnit>           mUnitSortList;
		/// <summary>
		/// One store per UnitType. AddUnit, LeaveUnit and RemoveUnit index it directly, so a unit's
		/// type must be registered through AddUnitType first or the lookup throws.
		/// </summary>
		private Dictionary<UnitType, UnitStore>               mStores;
		/// <summary>
		/// Pool of removed monsters keyed by MobId. RemoveUnit fills it and GetBufferUnit takes
		/// from it, oldest first.
		/// </summary>
		private Dictionary<int, Queue<Game.GameBundle.DataModel.Unit.BaseUnit>>  mBufferUnit;

		public MapWorld(string name)
		{
			var map = Service.MapResource.Instance.GetMapData(name);

			mName = name;
			mAudioBG = (string)map["sound"];

			mDisplayName = (string)  map["name"];
			// Numeric map fields arrive boxed as double. Unboxing them straight to int would
			// throw, so each is unboxed as double and then truncated.
			mWidth       = (int)(double)map["width"];
			mHeight      = (int)(double)map["height"];
			mOffsetX     = (int)(double)map["offsetX"];
			mOffsetY     = (int)(double)map["offsetY"];
			mColorStage  = (int)(double)map["colorStage"];

			mUnitSortList = new LinkedList<Game.GameBundle.DataModel.Unit.BaseUnit>();
			mStores = new Dictionary<UnitType, UnitStore>();

			// Decorate is registered as static, so ClearUnit leaves map decorations and their sort
			// entries in place.
			AddUnitType(typeof(Game.GameBundle.DataModel.Decorate.Decorate), true);
		
			mObject = new GameObject("MapWorld");
			mAnimator = mObject.AddComponent<MapAnimation>();

			mLayers = new Dictionary<string, MapLayer>();

			Hashtable layers = (Hashtable)map["layers"];

			// Each layer object is parented in MapSettings.LAYERS order. Hide and Show rely on
			// that order when they address layers by child index. A duplicate name would make
			// mLayers.Add throw.
			for (int i = 0; i < MapSettings.LAYERS.Length; ++i)
			{
				ArrayList array = (ArrayList)layers[MapSettings.LAYERS[i]];
				MapLayer layer = new MapLayer(this, MapSettings.LAYERS[i], array);

				mLayers.Add(MapSettings.LAYERS[i], layer);

				this.AddChild(layer.Object);
			}

			// The default render target for units whose class has no MapWorldUnitLayer attribute,
			// so LAYERS must contain "unit".
			mLayerUnit = mLayers["unit"];
			mMapTile = new MapTile(this, (Hashtable)map["tile"]);

			var gameObjects = (ArrayList)map["gameObjects"];
			mDecorateAttachment = new Dictionary<int, List<Game.GameBundle.DataModel.Decorate.Decorate>>();
			// Keys 0 to 5 are created up front, so a lookup in that range returns an empty list
			// rather than throwing.
			for (int i=0; i<6; ++i)
			{
				mDecorateAttachment.Add(i, new List<Game.GameBundle.DataModel.Decorate.Decorate>());
			}
			foreach(Hashtable obj in gameObjects)
			{
				int itemId = (int)(double)obj["itemId"];
				int tileX  = (int)(double)obj["tileX"];
				int tileY  = (int)(double)obj["tileY"];
				int scaleX = (int)(double)obj["scaleX"];

				// scaleX goes both to the decorate and to the x scale below, so a negative value
				// mirrors the sprite horizontally.
				var object_ = AddUnit<Game.GameBundle.DataModel.Decorate.Decorate>(
					new Game.GameBundle.DataModel.Decorate.Decorate(itemId, scaleX)
				);

				object_.Object.transform.localScale = new Vector3(scaleX, 1f, 1f);

				var data = object_.Data;

				// The anchor tile is dereferenced without a null check, so each object's
				// tileX/tileY must lie on the map.
				var tile = mMapTile.GetTileByCoordinateNotSafe(tileX, tileY);

				// These are read before the footprint loop below increments the tile. Two
				// decorates on one tile therefore get StackOrder 0 and 1, and the second sits on
				// the first's height.
				object_.StackOrder = tile.StackCount;
				object_.StackHeight = tile.Height;

				object_.WarpTo(tileX, tileY);

				// record height/staking of related tiles
				for (int width = tile.x - (object_.WidthRight - 1); width <= tile.x; ++width)
				{
					for (int height = tile.y - (object_.WidthLeft - 1); height <= tile.y; ++height)
					{
						var t = mMapTile.GetTileByCoordinate(width, height);
						
						if (t == null) continue;

						t.StackCount++;
						t.Height += data.Height;		
					}
				}
			}

			mColorTheme = new int[6];
			if (map.ContainsKey("time"))
			{
				Hashtable time = (Hashtable)map["time"];

				for (int i = 0; i < mColorTheme.Length; ++i) {

					// Index i is cast to MapEnvironment and its lower-cased name is used as the
					// key. All six entries must be present under "time", or the indexer below
					// dereferences null.
					Hashtable colorTheme = (Hashtable) time[ ((MapEnvironment) i).ToString().ToLower() ];
					int mPotColor = (int)(double) colorTheme[ "colorTheme" ];
					mColorTheme[i] = mPotColor;

				}
			}
			else
			{
				// Without time data every environment falls back to white.
				for (int i = 0; i < mColorTheme.Length; ++i) {
					mColorTheme[i] = 0xFFFFFF;
				}
			}

			// Each list is converted from doubles to truncated ints. When the key is absent the
			// property is null rather than an empty array.
			mDisallowClimate = map.ContainsKey("climateData") ?
				Array.ConvertAll((((ArrayList)map["climateData"])).ToArray(typeof(double)) as double[], x => ( (int)x)) :
				null;
			mDisallowPlayerLight = map.ContainsKey("playerLight") ? 
				Array.ConvertAll((((ArrayList)map["playerLight"])).ToArray(typeof(double)) as double[], x => ( (int)x)) :
				null;

			mMapPathFinder = new MapPathFinder(this);

			mBufferUnit = new Dictionary<int, Queue<Game.GameBundle.DataModel.Unit.BaseUnit>>();

			// One pointer component is shared by the whole map. GetPointer rebinds it to whichever
			// unit asks last.
			mPointer = new GameObject("Pointer");
			mPointer.AddComponent<Game.CasualBundle.Components.CombatPointerComponent>().Map = this;
			mPointer.transform.SetParent(mObject.transform);
		}

		public int ColorTheme(int i)
		{
			// Indexes 6 and above return 0. A negative index passes the check and throws.
			return mColorTheme.Length > i ? mColorTheme[i] : 0;
		}		

		public string Name { get { return mName; } }
		public string DisplayName { get { return mDisplayName; } }

		public int Width { get { return mWidth; } }
		public int Height { get { return mHeight; } }

		public int OffsetX { get { return mOffsetX; } }
		public int OffsetY { get { return mOffsetY; } }

		public int ColorStage { get { return mColorStage; } }

		public int[] DisAllowClimate { get { return mDisallowClimate; } }
		public int[] DisAllowPlayerLight { get { return mDisallowPlayerLight; } }

		public GameObject Object { get { return mObject; } }

		//动画
		public MapAnimation Animator { get { return mAnimator; } }

		//地图格子信息
		public MapTile MapTile { get { return mMapTile; } }

		//当前位置地图格子信息
		public Tile Tile { get { return mTile; } }

		public MapPathFinder PathFinder { get { return mMapPathFinder; } }

		public void AddUnitType(Type type, bool staticData = false)
		{
			// Only classes carrying MapWorldUnitRegister are stored; any other type returns here
			// with nothing registered. Registering the same class twice throws, because
			// UnitStore.AddRegister uses Dictionary.Add.
			var attrs = type.GetCustomAttributes(typeof(MapWorldUnitRegister), true);

			if (attrs.Length == 0)
			{
				return;
			}

			var register = (MapWorldUnitRegister)attrs[0];
			register.Type = type;

			UnitStore store;

			if (!mStores.TryGetValue(register.UnitType, out store))
			{
				store = new UnitStore();
				mStores.Add(register.UnitType, store);
			}

			store.AddRegister(register);
			// The flag belongs to the store, not the class, so the last AddUnitType call for a
			// UnitType decides whether ClearUnit skips it.
			store.Static = staticData;
		}

		public string AudioBG { get { return mAudioBG; } }

		public MapLayer GetMapLayer(string layer )
		{
			return mLayers[layer];
		}

		/// <summary>
		/// Each registered type contributes a snapshot of its current units. Unregistered types are
		/// skipped, and a type listed twice is added twice.
		/// </summary>
		public List<Game.GameBundle.DataModel.Unit.BaseUnit> GetUnitStores(UnitType[] types)
		{
			List<Game.GameBundle.DataModel.Unit.BaseUnit> bases = new List<Game.GameBundle.DataModel.Unit.BaseUnit>();
			foreach(UnitType type in types)
			{
				if (GetUnitStore(type) != null)
				{
					bases.AddRange(GetUnitStore(type).Values.ToList());
				}
			}

			return bases;
		}

		public Dictionary<object, Game.GameBundle.DataModel.Unit.BaseUnit> GetUnitStore(UnitType type)
		{
			if (mStores == null)
				return null;

			UnitStore value;
			// The returned dictionary is the store's own, so changes to it change the world's unit
			// set.
			return mStores.TryGetValue(type, out value) ? value.Data : null;
		}

		public Game.CasualBundle.Components.CombatPointerComponent GetPointer(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			var pointer = mPointer.GetComponent<Game.CasualBundle.Components.CombatPointerComponent>();
			pointer.Self = unit;
			return pointer;
		}

		public void Hide()
		{
			// Children 0 onward are the layers in LAYERS order, followed by the pointer. Hiding
			// deactivates three layers and moves child 4 off-screen to x = -2000 instead of
			// deactivating it. Show reverses exactly these four children.
			mObject.transform.GetChild(2).gameObject.SetActive(false);
			mObject.transform.GetChild(3).gameObject.SetActive(false);
			mObject.transform.GetChild(5).gameObject.SetActive(false);
			mObject.transform.GetChild(4).gameObject.transform.position = new Vector3(-2000, 0, 0);
		}

		public void Show()
		{
			mObject.transform.GetChild(2).gameObject.SetActive(true);
			mObject.transform.GetChild(3).gameObject.SetActive(true);
			mObject.transform.GetChild(5).gameObject.SetActive(true);
			mObject.transform.GetChild(4).gameObject.transform.position = new Vector3(0, 0, 0);

		}

		public void Destroy()
		{
			// The animator is disabled before layers and units are torn down. Every collection is
			// then nulled, so any later call on this world throws.
			mAnimator.enabled = false;

			foreach(var kv in mLayers)
			{
				kv.Value.Destroy();
			}

			mMapTile.Destroy();
			mMapPathFinder.Destroy();

			foreach (UnitStore value in mStores.Values)
			{
				// Destroys every unit still in each store, static decorations included.
				value.Destory();
			}

			mStores.Clear();
			mStores = null;

			mUnitSortList.Clear();
			mUnitSortList = null;

			mLayers.Clear();
			mLayers = null;

			mAnimator.Clear();
			mAnimator = null;

			UnityEngine.Object.Destroy(mPointer);
			// The pointer's destruction is deferred to the end of the frame, while the map root
			// and its layer children are destroyed at once.
			UnityEngine.Object.DestroyImmediate(mObject);
		}

		// CutScene Methods Start
		public void cutSceneDestroy()
		{
			// Unlike Destroy, this only drops the collections. It does not call Destroy on layers,
			// tiles, the path finder, the animator or the stored units before the root object
			// goes.
			mStores.Clear();
			mStores = null;
			mUnitSortList.Clear();
			mUnitSortList = null;
			mLayers.Clear();
			mLayers = null;
			UnityEngine.Object.Destroy(mPointer);
			UnityEngine.Object.DestroyImmediate(mObject);
		}
		// CutScene Methods End

		public void AddChild(GameObject child)
		{
			child.transform.SetParent(mObject.transform);
		}

		public bool HasUnit(UnitType type, object id)
		{
			if (!mStores.ContainsKey(type))
			{
				return false;
			}

			var store = mStores[type];

			// Returns false instead of throwing for an unregistered type.
			return store.Data.ContainsKey(id);
		}

		public T AddUnit<T>(Game.GameBundle.DataModel.Unit.BaseUnit unit)
			where T : Game.GameBundle.DataModel.Unit.BaseUnit
		{
			AddUnit(unit);
			// The cast runs after the unit is already stored, so a mismatched T throws with the
			// unit still on the map.
			return (T)unit;
		}

		public T AddUnit<T>(params object[] arguments)
			where T : Game.GameBundle.DataModel.Unit.BaseUnit
		{
			// Activator picks the constructor of T that matches the given arguments.
			T unit = (T)Activator.CreateInstance(typeof(T), arguments);

			AddUnit(unit);

			return unit;
		}

		public void AddUnit(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			MapLayer layer = this.mLayerUnit;
			// The store is found by UnitType and the register by the concrete class, so both must
			// have been registered.
			UnitStore us = mStores[unit.Type];
			MapWorldUnitRegister register = us.GetRegister(unit.GetType());

			// Storing happens first: a duplicate id throws from Dictionary.Add before Map, hooks,
			// layer or sort state change.
			us.Add(unit);

			unit.Map = this;

			// event OnJoinWorld
			if (register.OnJoinWorld != null)
			{
				register.OnJoinWorld(this, unit);
			}

			// fill render layer

			if (register.LayerName == null)
			{
				layer = null;
			}
			else if (register.LayerName != string.Empty)
			{
				layer = mLayers[register.LayerName];
			}

			if (layer != null)
			{
				unit.Object.transform.SetParent(layer.Object.transform);
				unit.SortingLayerName = layer.Name;
			}

			// fill unit order sort

			if (register.IsSortOrder)
			{
				// Sorted units re-sort on BaseUnit.EVENT_WARP_TILE, and also on EVENT_UPDATE_TILE when
				// the sort order is real-time.
				AddSortUnit(unit);
				unit.AddListener(BaseUnit.EVENT_WARP_TILE, OnSortMoveUnit);

				if (register.SortOrder.RealTime)
				{
					unit.AddListener(BaseUnit.EVENT_UPDATE_TILE, OnSortMoveUnit);
				}
			}
		}

		public BaseUnit LeaveUnit(UnitType type, object id)
		{
			// Throws for an unregistered type. Returns null when the id is not stored.
			UnitStore store = mStores[type];

			BaseUnit unit = store.Find(id);

			return unit != null ? LeaveUnit(unit) : null;
		}

		public BaseUnit LeaveUnit(BaseUnit unit)
		{
			UnitStore store = mStores[unit.Type];
			MapWorldUnitRegister register = store.GetRegister(unit.GetType());

			// Sorting and listeners are undone before the store removal and before Map is cleared.
			// The OnLeaveWorld hook therefore runs last, seeing a unit already detached. The unit
			// itself is neither destroyed nor reparented.
			if (register.IsSortOrder)
			{
				RemoveSortUnit(unit);
				unit.RemoveListener(BaseUnit.EVENT_WARP_TILE, OnSortMoveUnit);

				if (register.SortOrder.RealTime)
				{
					unit.RemoveListener(BaseUnit.EVENT_UPDATE_TILE, OnSortMoveUnit);
				}
			}

			store.Remove(unit);

			unit.Map = null;

			if(register.OnLeaveWorld != null)
			{
				register.OnLeaveWorld(this, unit);
			}
			return unit;
		}

		public void RemoveUnit(UnitType type, object id)
		{
			UnitStore store = mStores[type];
			BaseUnit unit = store.Find(id);

			if (unit != null)
			{
				RemoveUnit(unit);
			}
		}

		public void RemoveUnit(BaseUnit unit)
		{
			LeaveUnit(unit);

			// A monster is pooled rather than destroyed: its sorting layers go back to "default"
			// and it idles until GetBufferUnit hands it out. It must then be re-added with AddUnit
			// to rejoin a store and a layer.
			if (unit.Type == UnitType.MONSTER)
			{
				var monster = (Monster)unit;

				if (!mBufferUnit.ContainsKey(monster.MobId))
				{
					mBufferUnit.Add(monster.MobId, new Queue<Game.GameBundle.DataModel.Unit.BaseUnit>());
				}

				monster.SortingLayerName = "default";
				monster.Info.SortingLayerName = "default";
				monster.Animation.Idle();

				mBufferUnit[monster.MobId].Enqueue(unit);
			}
			else
			{
				unit.Destroy();
			}
		}

		public BaseUnit GetBufferUnit(int mobId)
		{
			// Returns null when no monster of that MobId has been pooled.
			if (mBufferUnit.ContainsKey(mobId) && mBufferUnit[mobId].Count > 0)
			{
				return mBufferUnit[mobId].Dequeue();
			}
			else
			{
				return null;
			}
		}

		public T GetUnit<T>(UnitType type, object id)
			where T : Game.GameBundle.DataModel.Unit.BaseUnit
		{
			if (!mStores.ContainsKey(type))
			{
				return null;
			}

			var store = mStores[type];
			var unit = store.Find(id);

			if (unit != null)
			{
				// A unit of another class under the same id yields null through the as cast.
				return (unit as T);
			}

			return null;
		}

		public void ClearUnit()
		{
			foreach (var store in mStores.Values)
			{
				if (store.Static) continue;

				// The values are copied because RemoveUnit deletes from this same dictionary while
				// iterating.
				foreach (var unit in store.Data.Values.ToList())
				{
					this.RemoveUnit(unit);
				}

				store.Data.Clear();
			}

			// Non-static units still in the sort list are dropped. Static stores keep both their
			// units and their sort positions.
			foreach (var unit in mUnitSortList.ToList())
			{
				if (!mStores[unit.Type].Static) RemoveSortUnit(unit);
			}
		}

		private void OnSortMoveUnit(int evt, BaseUnit unit, params object[] args)
		{
			// A unit not in the list, or a list of one, has nothing to reorder. Otherwise the unit
			// is unlinked and re-inserted from the head.
			if (!mUnitSortList.Contains(unit) || mUnitSortList.Count <= 1)
			{
				return;
			}

			mUnitSortList.Remove(unit);
			UpdateSortInLinkedList(unit);
		}

		/// <summary>
		/// The list is walked from the head, giving each node an order and its attachment the next
		/// one. At the first node the unit orders before, the unit takes that node's order, is
		/// linked in front of it, and the remaining nodes shift up two per node. For example, with
		/// [A,B] and the unit placed before B: A=0 (attachment 1), unit=2, B=3 (attachment 4). A
		/// unit without a tile never compares true and is appended at the end.
		/// </summary>
		private void UpdateSortInLinkedList(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			LinkedListNode<Game.GameBundle.DataModel.Unit.BaseUnit> node = mUnitSortList.First;
			int sort = -1;
			int order = 0;

			while (node != null)
			{
				Game.GameBundle.DataModel.Unit.BaseUnit other = node.Value;

				if (sort == -1)
				{
					bool compare = false;

					if (unit.Tile != null && unit.OrderCompare(other))
					{
						compare = true;
					}

					if (compare)
					{
						unit.SortingOrder = order;
						unit.SortNode = mUnitSortList.AddBefore(node, unit);
						node.Value.SortingOrder = ++order;
						sortAttachment(node.Value, ++order);
						sort = order;
					}
					else
					{
						node.Value.SortingOrder = order++;
						sortAttachment(node.Value, order++);
					}
				}
				else
				{
					node.Value.SortingOrder = ++sort;
					sortAttachment(node.Value, ++sort);
				}

				node = node.Next;
			}

			// No position was found, so the unit goes last. With [A,B], B has order 2: its
			// attachment gets 3 and the unit gets 4.
			if (sort == -1)
			{
				LinkedListNode<Game.GameBundle.DataModel.Unit.BaseUnit> tail = mUnitSortList.Last;
				
				sortAttachment(tail.Value, tail.Value.SortingOrder + 1);

				unit.SortingOrder = tail.Value.SortingOrder + 2;
				unit.SortNode = mUnitSortList.AddLast(unit);
			}
		}

		/// <summary>
		/// Only a Decorate with an attached renderer has a second slot to fill. Any other unit's
		/// odd order slot is simply left unused.
		/// </summary>
		private void sortAttachment(Game.GameBundle.DataModel.Unit.BaseUnit unit, int order)
		{
			Game.GameBundle.DataModel.Decorate.Decorate decorate = unit as Game.GameBundle.DataModel.Decorate.Decorate;
			if (decorate == null) return;
			if (decorate.attachRender == null) return;
			decorate.attachRender.sortingOrder = order;
		}


		public void AddSortUnit(BaseUnit unit)
		{
			// The first unit starts the list at order 0 with nothing to compare against.
			if (mUnitSortList.Count == 0)
			{
				unit.SortNode = mUnitSortList.AddFirst(unit);
				unit.SortingOrder = 0;
			}
			else
			{
				UpdateSortInLinkedList(unit);
			}		
		}

		public void RemoveSortUnit(BaseUnit unit)
		{
			if (!mUnitSortList.Contains(unit))
			{
				return;
			}

			// The following nodes are renumbered from the removed unit's order, two values each,
			// one for the node and one for its attachment.
			LinkedListNode<BaseUnit> node = unit.SortNode.Next;
			// The removed unit's order becomes the starting value for its successors, so numbering
			// stays contiguous with the nodes before it.
			int sort = unit.SortingOrder;

			mUnitSortList.Remove(unit.SortNode);

			while (node != null)
			{
				node.Value.SortingOrder = sort++;
				sortAttachment(node.Value, sort++);

				node = node.Next;
			}
		}

		private string mAudioBG = string.Empty;
	}

	/// <summary>
	/// Holds one UnitType's units keyed by the id their class register reports, plus one register
	/// per concrete class stored under that type.
	/// </summary>
	class UnitStore
	{
		public UnitStore()
		{
			mRegisters = new Dictionary<Type, MapWorldUnitRegister>();
			mData = new Dictionary<object, Game.GameBundle.DataModel.Unit.BaseUnit>();
		}

		/// <summary>
		/// When true, ClearUnit leaves this store's units in place.
		/// </summary>
		public bool Static { get; set; }

		public void AddRegister(MapWorldUnitRegister register)
		{
			mRegisters.Add(register.Type, register);
		}

		public MapWorldUnitRegister GetRegister(Type type)
		{
			return mRegisters[type];
		}

		public Dictionary<object,Game.GameBundle.DataModel.Unit.BaseUnit> Data {
			get {
				return mData;
			}
		}

		public Game.GameBundle.DataModel.Unit.BaseUnit Find(object id)
		{
			Game.GameBundle.DataModel.Unit.BaseUnit unit;

			// Returns null when the id is not present.
			mData.TryGetValue(id, out unit);

			return unit;
		}

		public void Add(object id, Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			mData.Add(id, unit);
		}

		public void Add(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			// The id comes from the class register, so the class must have been registered in this
			// store.
			mData.Add(mRegisters[unit.GetType()].GetId(unit), unit);
		}

		public Game.GameBundle.DataModel.Unit.BaseUnit Remove(object id)
		{
			Game.GameBundle.DataModel.Unit.BaseUnit unit;

			if (mData.TryGetValue(id, out unit))
			{
				mData.Remove(id);
			}

			return unit;
		}

		public Game.GameBundle.DataModel.Unit.BaseUnit Remove(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			// The id is recomputed from the unit, so it must be unchanged since Add. Otherwise
			// nothing is removed, and the unit is still returned.
			var id = mRegisters[unit.GetType()].GetId(unit);

			mData.Remove(id);

			return unit;
		}

		public void Destory()
		{
			// Destroys from a copy so that the dictionary is not enumerated while units are torn
			// down. Both dictionaries are then nulled.
			var units = new List<Game.GameBundle.DataModel.Unit.BaseUnit>(mData.Values);
			
			foreach (var unit in units)
			{
				unit.Destroy();
			}
			mRegisters.Clear();
			mRegisters = null;

			mData.Clear();
			mData = null;
		}

		Dictionary<Type, MapWorldUnitRegister>          mRegisters;
		Dictionary<object, Game.GameBundle.DataModel.Unit.BaseUnit> mData;
	}


	/// <summary>
	/// Marks a unit class for MapWorld and says which UnitType store it joins. The optional
	/// property name selects a public instance property whose value becomes the store key instead
	/// of BaseUnit.Id.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class MapWorldUnitRegister : Attribute
	{
		public MapWorldUnitRegister(Game.GameBundle.DataModel.Unit.UnitType unitType)
		{
			mUnitType = unitType;
			mIdPropertyName = string.Empty;
		}

		public MapWorldUnitRegister(Game.GameBundle.DataModel.Unit.UnitType unitType, string idPropertyName)
		{
			mUnitType       = unitType;
			mIdPropertyName = idPropertyName;
		}

		public Type Type
		{
			get
			{
				return mType;
			}
			// Setting the class resolves everything read later: the id property, layer name, sort
			// attribute and static hooks. AddUnitType sets it before any unit of that class is
			// added.
			set
			{
				mType = value;

				if (mIdPropertyName != string.Empty)
				{
					// Stays null if the class has no public instance property of that name, in
					// which case GetId falls back to unit.Id.
					IdProperty = mType.GetProperty(mIdPropertyName, BindingFlags.Instance | BindingFlags.Public);
				}

				LoadLayer();
				LoadSort();
				LoadEvents();
			}
		}

		public Game.GameBundle.DataModel.Unit.UnitType UnitType
		{
			get
			{
				return mUnitType;
			}
		}

		public object GetId(Game.GameBundle.DataModel.Unit.BaseUnit unit)
		{
			return IdProperty == null ? unit.Id : IdProperty.GetValue(unit, null);
		}

		public string LayerName
		{
			get
			{
				return mLayerName;
			}
		}

		public bool IsSortOrder
		{
			get
			{
				return mSortOrderRegister != null;
			}
		}

		public MapWorldUnitSortOrder SortOrder
		{
			get
			{
				return mSortOrderRegister;
			}
		}

		public PropertyInfo IdProperty;

		public Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit> OnJoinWorld;

		public Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit> OnLeaveWorld;

		private void LoadLayer()
		{
			object[] attrs = mType.GetCustomAttributes(typeof(MapWorldUnitLayer), true);

			// Without the attribute the name is empty, which AddUnit treats as the "unit" layer.
			mLayerName = attrs.Length == 1 ? ((MapWorldUnitLayer)attrs[0]).LayerName : string.Empty;
		}

		private void LoadSort()
		{
			object[] attrs = mType.GetCustomAttributes(typeof(MapWorldUnitSortOrder), true);

			if (attrs.Length == 1)
			{
				// Left null when the class has no sort attribute, which makes IsSortOrder false.
				mSortOrderRegister = (MapWorldUnitSortOrder)attrs[0];
			}
		}

		private void LoadEvents()
		{
			// Looks for static methods named OnJoinWorld and OnLeaveWorld at any visibility. A
			// method found with a signature other than (MapWorld, BaseUnit) returning void makes
			// CreateDelegate throw.
			MethodInfo methodOnJoin = mType.GetMethod("OnJoinWorld", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

			if (methodOnJoin != null)
			{
				OnJoinWorld = (Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit>)Delegate.CreateDelegate(typeof(Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit>), methodOnJoin);
			}

			MethodInfo methodOnLeave = mType.GetMethod("OnLeaveWorld", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

			if (methodOnLeave != null)
			{
				OnLeaveWorld = (Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit>)Delegate.CreateDelegate(typeof(Action<MapWorld, Game.GameBundle.DataModel.Unit.BaseUnit>), methodOnLeave);
			}
		}

		private Type mType;
		private Game.GameBundle.DataModel.Unit.UnitType mUnitType;
		private string mLayerName;
		private string mIdPropertyName;
		private MapWorldUnitSortOrder mSortOrderRegister;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class MapWorldUnitLayer : Attribute
	{
		public MapWorldUnitLayer(string layerName)
		{
			mLayerName = layerName;
		}

		public string LayerName
		{
			get
			{
				return mLayerName;
			}
		}

		private string mLayerName;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class MapWorldUnitSortOrder : Attribute
	{
		/// <summary>
		/// RealTime adds EVENT_UPDATE_TILE to the events that re-sort a unit.
		/// </summary>
		public MapWorldUnitSortOrder(bool realTime = false)
		{
			mRealTime = realTime;
		}

		public bool RealTime
		{
			get
			{
				return mRealTime;
			}
		}

		bool mRealTime;
	}

	class JumOrder
	{
		public Game.GameBundle.DataModel.Decorate.Decorate Finish;
		public List<Game.GameBundle.DataModel.Decorate.Decorate> Stock = new List<Game.GameBundle.DataModel.Decorate.Decorate>();
	}
	class NodeOrder
	{
		public int StartX, StartY, EndX, EndY;
		/// <summary>
		/// Takes the most recently pushed x, and returns StartX once the stack is empty.
		/// </summary>
		public int GetNextX() { return NextX.Count>0? NextX.Pop() : StartX; }

		public Stack<int> NextX  = new Stack<int>();
		
		public Game.GameBundle.DataModel.Decorate.Decorate Decorate;
	}
}
