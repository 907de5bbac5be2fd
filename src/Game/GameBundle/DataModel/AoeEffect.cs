/*
 * Draws a skill's danger-area indicator on the isometric map as a mesh unit. Setup stores the
 * area's shape in the da fields, builds the mesh once through CreateDangerArea and registers
 * DangerUpdate with the game's update loop. While isMove is true, DangerUpdate rebuilds the mesh
 * every tick and tracks the unit given through Follow. Both paths get the outline from IsoTools,
 * store a reference point in Pos and pass the points to IsoMapForCloudWalker.updateDangerAreaFX,
 * whose returned object replaces mObject. CastTime and Follow must be assigned before Setup, and
 * Destroy unregisters the update.
 */
using System.Collections.Generic;

using BaseGame;

using Libraries;
using Libraries.Starling;
using Libraries.Expands;

using Service;

using Game.GameBundle;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Player;
using Components;

using UnityEngine;
using Spine.Unity;


namespace Game.GameBundle.DataModel
{
	using BaseUnit = Game.GameBundle.DataModel.Unit.BaseUnit;

	[MapWorldUnitRegister(UnitType.AOE_EFFECT, "NameId")]
	public class AoeEffect : BaseUnit
	{
		/// <summary>
		/// Ids come from a static counter that all instances share, starting at 0. A MeshFilter and
		/// a MeshRenderer are added so the danger-area mesh has somewhere to render, and the
		/// renderer is kept as mObjectRenderer.
		/// </summary>
		public AoeEffect (string nameId) : base("AOE-EFFECT", UnitType.AOE_EFFECT, generateId())
		{
			mNameId = nameId;
			mObject.AddComponent<MeshFilter> ();
			mObjectRenderer = mObject.AddComponent<MeshRenderer> ();
		}
		private string mNameId;

		public string NameId{
			get{
				return mNameId;
			}
		}

		#region DANGER_AREA
		/// <summary>
		/// Shape values read by both CreateDangerArea and DangerUpdate. For squares, daRadius holds
		/// scope, daScopeDegree holds insideWidth and daDegreePerPoint holds outsideWidth. For
		/// circles, they keep the values that SetEllipseCircleDangerArea receives.
		/// </summary>
		private float daRange;
		private float daRadius;
		private float daScopeDegree;
		private bool daIsReverse;
		private float daDegreePerPoint;
		private AreaFXTextureMoveType daType;

		/// <summary>
		/// Heights handed to updateDangerAreaFX. Setup passes the same height for both, and
		/// DangerUpdate reuses the stored values on every tick.
		/// </summary>
		private int daUp;
		private int daDown;

		private Material DangerAreaMaterial;
		private Material FrameDangerAreaMaterial;
		#endregion

		static private int mGenId = 0;

		static private int generateId ()
		{
			return mGenId++;
		}
		//关联User
		private BaseUnit mFollow;

		public BaseUnit Follow{
			set{
				mFollow = value;
			}
		}

		/// <summary>
		/// True from Setup until Destroy. It gates DangerUpdate and makes sure the handler is
		/// removed only once.
		/// </summary>
		private bool mUpdate = false;
		/// <summary>
		/// Reference point of the area: the midpoint of the first two outline points for squares,
		/// or the first outline point for circles.
		/// </summary>
		private Vector3 mPos;

		public Vector3 Pos{
			get{ 
				return mPos;
			}
		}

		private float mCastTime;

		#region setup


		/// <summary>
		/// Angle that DangerUpdate reads each tick. Setup's angle argument goes to mAngle instead,
		/// so the first mesh and the moving mesh can use different angles.
		/// </summary>
		public float angle;
		public bool isMove = false;

		/// <summary>
		/// Read as milliseconds, because wave speed is 1 / (CastTime / 1000): 2000 gives 0.5 and
		/// 500 gives 2. It must be set before Setup, and a value of 0 gives an infinite speed.
		/// </summary>
		public float CastTime{
			set{ mCastTime = value; }
		}

		/// <summary>
		/// Resets the object to the origin and stores the angle, then fills the shape fields and
		/// builds the mesh with materials loaded from Resources. Only SQUARE and CIRCLE are
		/// handled; any other type builds nothing but still registers DangerUpdate. mMap must
		/// already be set, because its MapTile is passed in.
		/// </summary>
		public void Setup (float angle, SkillAoeType type, float range, float scope, int height, float insideWidth, float outsideWidth)
		{
			mObject.transform.position = Vector3.zero;

			mAngle.Value = angle;


			switch (type) {
				case SkillAoeType.SQUARE:
					{
					SetSquareDangerArea (range, scope, insideWidth, outsideWidth, AreaFXTextureMoveType.SQUARE_OUT);
				
					CreateDangerArea (Resources.Load<Material> ("bundles/game_bundle/Materials/DangerAreaMaterial"), Resources.Load<Material> ("bundles/game_bundle/Materials/FrameDangerAreaMaterial"), mMap.MapTile, height, height);
				
					}
					break;
			
				case SkillAoeType.CIRCLE:
					{
					// insideWidth and outsideWidth go into the scope-degree and reverse parameters
					// here, so any nonzero outsideWidth makes daIsReverse true. The fixed 12
					// becomes daDegreePerPoint.
					SetEllipseCircleDangerArea (range, scope, insideWidth, outsideWidth, 12f, AreaFXTextureMoveType.FULL_CIRCLE_OUT);
					
					CreateDangerArea (Resources.Load<Material> ("bundles/game_bundle/Materials/DangerAreaMaterial"), Resources.Load<Material> ("bundles/game_bundle/Materials/FrameDangerAreaMaterial"), mMap.MapTile, height, height);
					}
					break;
			}
		
			BaseGame.BaseGame.Instance.AddOnUpdate (DangerUpdate);

			mUpdate = true;
		}


		//椭圆错位0/是圆缺 1/是错位
		private void SetEllipseCircleDangerArea (float range, float radius, float scopeDegree, float isReverse, float degreePerPoint, AreaFXTextureMoveType type)
		{
			daRange = range;
			daRadius = radius;
			daScopeDegree = scopeDegree;
			// Any nonzero value counts as true; only exactly 0 gives false.
			if (isReverse == 0)
				daIsReverse = false;
			else
				daIsReverse = true;
			daDegreePerPoint = degreePerPoint;
			daType = type;
		}
		//注意insideWidth,outerWidth是以角色为中心偏移的,角度是自右向左逆时针正方向
		private void SetSquareDangerArea (float range, float scope, float insideWidth, float outsideWidth, AreaFXTextureMoveType type)
		{
			daRange = range;
			daRadius = scope;
			daScopeDegree = insideWidth;
			daDegreePerPoint = outsideWidth;
			daType = type;
		}

		private void CreateDangerArea (Material material, Material frameMat, MapTile mMapTile, int upHigh, int downHigh)
		{
			List<Vector2> pointList = new List<Vector2> ();
			// Read before the follower sync below. The first mesh therefore uses the angle given
			// to Setup, while its position and tile come from the follower.
			float newAngle = mAngle.Value;
			List<Vector2> pointOfLines = new List<Vector2> ();

			daUp = upHigh;

			daDown = downHigh;

			// When a unit is followed, its tile, angle and position are copied so the area is
			// drawn where that unit stands.
			if (mFollow != null) {
				mTile = mFollow.Tile;
				mAngle.Value = mFollow.Angle;
				mPosition.x = mFollow.Position.x;
				mPosition.y = mFollow.Position.y;
			}
			switch (daType) {
				case AreaFXTextureMoveType.SQUARE_OUT:
					pointList = IsoTools.CreateFrontSquare (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daDegreePerPoint, 64f, 32f, out pointOfLines);
					// The Vector2 points widen to Vector3 with z = 0, and a Lerp at 0.5 gives
					// their midpoint: (0,0) and (4,2) give (2,1).
					mPos = Vector3.Lerp (pointList [0], pointList [1], 0.5f);
					break;

				case AreaFXTextureMoveType.SQUARE_IN:
					pointList = IsoTools.CreateFrontSquare (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daDegreePerPoint, 64f, 32f, out pointOfLines);
					mPos = Vector3.Lerp (pointList [0], pointList [1], 0.5f);
					break;

				case AreaFXTextureMoveType.FULL_CIRCLE_OUT:
					pointList = IsoTools.CreateFrontEllispeCircle (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daIsReverse, 64f, 32f, daDegreePerPoint, out pointOfLines);
					mPos = pointList [0];
					break;

				case AreaFXTextureMoveType.FULL_CIRCLE_IN:
					pointList = IsoTools.CreateFrontEllispeCircle (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daIsReverse, 64f, 32f, daDegreePerPoint, out pointOfLines);
					mPos = pointList [0];
					break;
			}
			this.DangerAreaMaterial = material;
			this.FrameDangerAreaMaterial = frameMat;
			// The returned object replaces mObject, so the WaveMovingComponent lookup on the next
			// line runs against that returned object.
			mObject = IsoMapForCloudWalker.updateDangerAreaFX (this.mPosition, this.mTile.Height, this.mObject, newAngle, this.DangerAreaMaterial, this.FrameDangerAreaMaterial, mMapTile, pointList, pointOfLines, upHigh, downHigh, daType);
			WaveMovingComponent wave = (mObject.GetComponent<WaveMovingComponent> ());
			wave.speed = 1 / (mCastTime / 1000);
		}

		public override void Destroy ()
		{
			// The flag makes a second Destroy skip the removal and stops DangerUpdate from doing
			// work after teardown.
			if (mUpdate) {
				BaseGame.BaseGame.Instance.RemoveOnUpdate (DangerUpdate);
				mUpdate = false;
			}
			base.Destroy ();
		}

		private void DangerUpdate ()
		{
			// Returns at once until isMove is set, so a placed area stays fixed after Setup.
			if (!mUpdate || isMove == false)
				return;

			if (mFollow != null) {
				mTile = mFollow.Tile;
				mAngle.Value = mFollow.Angle;
				mPosition.x = mFollow.Position.x;
				mPosition.y = mFollow.Position.y;
			}
			List<Vector2> pointList = new List<Vector2> ();
			// Converts the public angle field, passing the same two constants the outline calls
			// use, instead of reading mAngle.
			float newAngle = IsoTools.GetAngle4EllispeIso (angle, 64f, 32f);
			List<Vector2> pointLine = new List<Vector2> ();
			//				从这里开始draw
			switch (daType) {
				case AreaFXTextureMoveType.SQUARE_OUT:
					pointList = IsoTools.CreateFrontSquare (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daDegreePerPoint, 64f, 32f, out pointLine);
					mPos = Vector3.Lerp (pointList [0], pointList [1], 0.5f);
					break;

				case AreaFXTextureMoveType.SQUARE_IN:
					pointList = IsoTools.CreateFrontSquare (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daDegreePerPoint, 64f, 32f, out pointLine);
					mPos = Vector3.Lerp (pointList [0], pointList [1], 0.5f);
					break;

				case AreaFXTextureMoveType.FULL_CIRCLE_OUT:
					pointList = IsoTools.CreateFrontEllispeCircle (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daIsReverse, 64f, 32f, daDegreePerPoint, out pointLine);
					mPos = pointList [0];
					break;

				case AreaFXTextureMoveType.FULL_CIRCLE_IN:
					pointList = IsoTools.CreateFrontEllispeCircle (mPosition.x, mPosition.y, newAngle, daRange, daRadius, daScopeDegree, daIsReverse, 64f, 32f, daDegreePerPoint, out pointLine);
					mPos = pointList [0];
					break;
			}

			// Uses the stored daUp and daDown values and the map's current MapTile, because the
			// update callback takes no arguments.
			mObject = IsoMapForCloudWalker.updateDangerAreaFX (this.mPosition, this.mTile.Height, this.mObject, newAngle, this.DangerAreaMaterial, this.FrameDangerAreaMaterial, mMap.MapTile, pointList, pointLine, daUp, daDown, daType);
			WaveMovingComponent wave = (mObject.GetComponent<WaveMovingComponent> ());
			wave.speed = 1 / (mCastTime / 1000);


		}

		~AoeEffect ()
		{
			Debug.Log ("~AoeEffect");
		}

		#endregion
		
	}
}
