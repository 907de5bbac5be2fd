/*
 * Holds the map constants and static tuning values that the map classes read. MapPathFinder gives
 * up on goals farther than FIND_PATH_LENGTH in Manhattan distance, and MapTile builds each tile's
 * screen point and pixel size from the half tile sizes of 32 and 16. LAYERS holds nine of the
 * thirteen layer-name constants, leaving out default, backEffect, unitname and frontEffect. The
 * fields are plain mutable statics, so SHOW_TILE must be set before a MapTile is built. FRAME_RECT
 * reads the screen size once, when the class is first initialised, and builds bands a tenth of the
 * screen wide along each of the four edges. Offsets come from TILE_WIDTH and TILE_HEIGHT, so the
 * first ALL_TILE_DIRECTIONS entry is (64, 32) and the first TILE_CORNER entry is 16 up.
 */
using UnityEngine;
using Libraries;
using Game.GameBundle.DataModel.Unit;

namespace Game.GameBundle.Map
{
	/// <summary>
	/// <b>地圖參數設定</b>
	/// <p>地圖參數設定相關參數</p>
	/// </summary>
	public class MapSettings
	{
		#region 常數宣告
		// 尋找路徑格數
		public const int FIND_PATH_LENGTH = 60;
		// The four facings of the joystick control, as unit directions (UnitDirection): right is
		// +y, back +x, left -y and front -x on the tile grid.
		public const int DIRECTION_RIGHT = 0;
		/// <summary>
		/// The values are spaced two apart, and these four are the only direction constants defined
		/// in this class.
		/// </summary>
		public const int DIRECTION_BACK = 2;
		public const int DIRECTION_LEFT = 4;
		public const int DIRECTION_FRONT = 6;
		#region 地圖層
		// 預設
		public const string LAYER_DEFAULT = "default";
		// 背景
		public const string LAYER_BACKGROUND = "background";
		// 後面環境
		public const string LAYER_BACK_ENVIRONMENT = "backEnvironment";
        //地板區域效果
        public const string LAYER_AREA = "area";
        //傳送
        public const string LAYER_WARP = "warp";
		// 地板效果
		public const string LAYER_BACK_EFFECT = "backEffect";
		// 單位
		public const string LAYER_UNIT = "unit";
		//名稱
		public const string LAYER_UNIT_NAME = "unitname";
		// 前面效果
		public const string LAYER_FRONT_EFFECT = "frontEffect";
		// 第一前面環境
		public const string LAYER_FIRST_FRONT_ENVIRONMENT = "firstFrontEnvironment";
		// 第二前面環境
		public const string LAYER_SECOND_FRONT_ENVIRONMENT = "secondFrontEnvironment";
		// 遮罩
		public const string LAYER_SELECT_OBJECT = "selectObject";
		// 燈光效果
		public const string LAYER_LIGHT_ENVIRONMENT = "lightEnvironment";
		#endregion
		#region 長寬
		// 地磚寬
		public const int TILE_WIDTH = 64;
		// 地磚高
		public const int TILE_HEIGHT = 32;
		// 地磚高
		public const int TILE_GROUND_HEIGHT = 16;
		// 地磚單寬
		public const float TILE_SCALE_WIDTH = 64f;
		// 地磚單寬一半
		public const float TILE_SCALE_WIDTH_HALF = 32f;
		// 地磚單高
		public const float TILE_SCALE_HEIGHT = 32f;
		// 地磚單高一半
		public const float TILE_SCALE_HEIGHT_HALF = 16f;
		// 地磚高
		public const float TILE_SCALE_GROUND_HEIGHT = 16f;
		#endregion
		#endregion
		#region 參數宣告
		// 顯示地磚
		public static bool SHOW_TILE = false;
		// 地圖層
		public static string [] LAYERS = { 
			LAYER_BACKGROUND, 
			LAYER_BACK_ENVIRONMENT,
		    LAYER_AREA,
		    LAYER_WARP,
			LAYER_UNIT,
			LAYER_FIRST_FRONT_ENVIRONMENT,
			LAYER_SECOND_FRONT_ENVIRONMENT,
			LAYER_SELECT_OBJECT,
			LAYER_LIGHT_ENVIRONMENT
		};
		/// <summary>
		/// Time-of-day names.
		/// </summary>
		public static string [] TIMES = { 
			"morning", 
			"noon",
			"evening",
			"night",
			"midnight",
			"dawn"
		};
		#region 邊界偵測
		// 邊界
		public static Rect SCREEN_FRAME = new Rect();
		// 地磚半徑
		public static float TILE_RANGE = Libraries.Util.Distance(new Vector2 (0, 0), new Vector2 (TILE_WIDTH / 2, TILE_HEIGHT / 2));
		// 地磚半徑的一半
		public static float TILE_RANGE_HALF = TILE_RANGE / 2;	
		// 走動方向偏移量，由八方開始，順時鐘，1.左下；2.左上；3.右下；4.右上
		public static Vector3[] ALL_TILE_DIRECTIONS = {
													      Vector3.up * TILE_WIDTH / 2 + Vector3.right * TILE_WIDTH, 
													      Vector3.up * TILE_WIDTH / 2 + Vector3.left * TILE_WIDTH,
													      Vector3.down * TILE_WIDTH / 2 + Vector3.right * TILE_WIDTH,
													      Vector3.down * TILE_WIDTH / 2 + Vector3.left * TILE_WIDTH
		};
		// 走動地板的四個角，由上開始，順時鐘
		public static Vector3[] TILE_CORNER = {
			                                 Vector3.up * TILE_HEIGHT / 2, 
			                                 Vector3.right * TILE_WIDTH / 2,
			                                 Vector3.down * TILE_HEIGHT / 2,
			                                 Vector3.left * TILE_WIDTH / 2
		                                 };
		#endregion
		// 邊界
		public static Rect [] FRAME_RECT = {
			                             new Rect(0, Screen.height * 9 / 10f, Screen.width, Screen.height / 10f),
			                             new Rect(Screen.width * 9 / 10f, 0, Screen.width / 10f, Screen.height),
			                             new Rect(0, 0, Screen.width, Screen.height / 10f),
			                             new Rect(0, 0, Screen.width / 10f, Screen.height)
								     };
		// 怪物初始化對於主體的偏移位置
		public static Vector2[] MONSTER_SPAWN_OFFSET_POINT = {
			                                                 new Vector2(0, TILE_SCALE_HEIGHT / 3),
		                                                     new Vector2(0, -TILE_SCALE_HEIGHT / 3),
			                                                 new Vector2(2 * TILE_SCALE_HEIGHT / 3, 0),		                                              
			                                                 new Vector2(-2 * TILE_SCALE_HEIGHT / 3, 0)
		                                                 };
		// 閃現距離
		public static float DASH_DISTANCE = 3;
		// 閃現時間
		public static float DASH_TIME = 0.4f;
		// 跳躍距離
		public static int JUMP_DISTANCE = 2;
		// 跳躍時間
		public static float JUMP_TIME = 0.5f;
		// 跳躍高度
		public static int JUMP_HEIGHT = 4;
		// 跳躍動畫時間
		public static float JUMP_ANIMATION_TIME = 3.333f;
		// 角色大小比例
		public static Vector2 PLAYER_SIZE_SCALE = new Vector2(8 * 2, 4 * 2);
		// 角度檢查
		public static int[] AVOID_ANGLE = {45, 135, 315, 225};
		#endregion
	}
}
