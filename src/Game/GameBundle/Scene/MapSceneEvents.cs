namespace Game.GameBundle.Scene
{
	/// <summary>
	/// Scene event ids of MapScene under the names the system extensions use; the numbers are
	/// MapScene's own (EVENT_LOAD_MAP, EVENT_LOAD_MAP_END, EVENT_PLAYER_SPAWN, ...).
	/// </summary>
	public static class MapSceneEventName
	{
		public const int LOAD_MAP_BEGIN = MapScene.EVENT_LOAD_MAP_BEGIN;
		public const int LOAD_MAP = MapScene.EVENT_LOAD_MAP;
		public const int LOAD_MAP_END = MapScene.EVENT_LOAD_MAP_END;
		public const int PLAYER_SPAWN = MapScene.EVENT_PLAYER_SPAWN;
		public const int PLAYER_UNSPAWN = MapScene.EVENT_PLAYER_UNSPAWN;
		public const int SPAWN_UNIT = MapScene.EVENT_UNIT_SPAWN;
		public const int UNSPAWN_UNIT = MapScene.EVENT_UNIT_UNSPAWN;
	}

	/// <summary>
	/// Calendar events of MapScene. SHOW_CALENDAR is the panel's own hide event (1).
	/// </summary>
	public enum MapEvent
	{
		SHOW_CALENDAR = 1,
		DATETIME_UPDATE = MapScene.EVENT_DATETIME_UPDATE,
		TIME_UPDATE = MapScene.EVENT_TIME_UPDATE,
	}

	/// <summary>
	/// 	로컬 플레이어의 행동 상태
	/// 	IDLE while no skill is being cast, CAST from the cast begin to the cast end.
	/// </summary>
	public enum ActionState
	{
		IDLE,
		CAST,
	}
}
