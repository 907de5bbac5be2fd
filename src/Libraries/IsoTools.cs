using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Libraries
{
	/// <summary>
	/// Static geometry helpers for the isometric grid; every method is pure apart from its out
	/// parameters.
	/// </summary>
	public class IsoTools
	{
		/// <summary>
		/// Get Angle For ellispe in Isometry View
		/// </summary>
		/// <param name="Direction">Direction vector between two points</param>
		/// <param name="TileWidth">width of map's tile</param>
		/// <param name="TileHeight">height of map's tile</param>
		public static float GetAngle4EllispeIso (Vector3 Direction, float TileWidth, float TileHeight) {
			// Scaling y by TileHeight and x by TileWidth stretches the direction into the tile's
			// ellipse, so a flat tile gives a flatter angle than the raw vector would.
			float angle = Mathf.Atan2 (TileHeight * Direction.y, TileWidth * Direction.x) * Mathf.Rad2Deg;
			if (angle < 0) {
				// Atan2 returns -180..180; this maps the result into 0..360, e.g. -90 becomes 270.
				angle += 360;
			}
			return angle;
		}
		public static float GetAngle4EllispeIso (float CircleAngle, float TileWidth, float TileHeight) {
			float templateAngle = CircleAngle * Mathf.Deg2Rad;
			float tWidth = Mathf.Cos (templateAngle);
			float tHeight = Mathf.Sin (templateAngle);
			// Same mapping as the vector overload, applied to a unit direction; for 90 degrees the
			// result is exactly 90 whatever the tile size, while 45 gives Atan2(TileHeight,
			// TileWidth).
			float angle = Mathf.Atan2 (TileHeight * tHeight, TileWidth * tWidth) * Mathf.Rad2Deg;
			if (angle < 0) {
				angle += 360;
			}
			return angle;
		}

		/// <summary>
		/// get Iso distance between two points
		/// </summary>
		/// <summary>
		/// Iso distance with the map's 64 by 32 tile.
		/// </summary>
		public static float GetIsoDistance (Vector2 p1, Vector2 p2) {
			return GetIsoDistance (p1.x, p1.y, p2.x, p2.y, 64, 32);
		}
		public static float GetIsoDistance (Vector2 p1, Vector2 p2, float TileWidth, float TileHeight) {
			return GetIsoDistance (p1.x, p1.y, p2.x, p2.y, TileWidth, TileHeight);
		}
		public static float GetIsoDistance (float x1, float y1, float x2, float y2, float TileWidth, float TileHeight) {
			// Each axis is measured in tiles of its own size, so with a 64 by 32 tile a step of
			// (64, 32) has length sqrt(2). A zero tile size divides by zero.
			return Mathf.Sqrt (Mathf.Pow (Mathf.Abs (x1 - x2) / TileWidth, 2) + Mathf.Pow (Mathf.Abs (y1 - y2) / TileHeight, 2));
		}

		/// <summary>
		/// Returns the unsigned smallest difference between two angles, in 0..180; 350 and 10 give
		/// 20.
		/// </summary>
		public static float GetDiffBy2Degrees (float degree1, float degree2) {
			degree1 %= 360;
			// C# % keeps the sign of the dividend, so -30 % 360 is -30 and needs the +360; both
			// angles end up in -180..180.
			if (degree1 < 0)
				degree1 += 360;
			if (degree1 > 180)
				degree1 -= 360;
			degree2 %= 360;
			if (degree2 < 0)
				degree2 += 360;
			if (degree2 > 180)
				degree2 -= 360;
			float du = Mathf.Abs (degree1 - degree2);
			if (du > 180) {
				// Takes the shorter way round, so the result never exceeds 180.
				du = 360 - du;
			}
			return du;
		}

		/// <summary>
		/// Determines if the current point is inside the specified poly.
		/// </summary>
		/// <returns><c>true</c>, if it inside poly was inSided, <c>false</c> otherwise.</returns>
		/// <param name="poly">Poly.</param>
		/// <param name="CheckX">Check x.</param>
		/// <param name="CheckY">Check y.</param>
		public static bool insidePoly (Vector2[] poly, float CheckX, float CheckY)
		{
			// num always trails i by one vertex, starting at the last one, so the edge from the
			// last vertex back to the first is also tested.
			int num = poly.Length - 1;
			int i = 0;
			bool flag = false;
			while (i < poly.Length) {
				// Even-odd ray cast to the right: an edge counts only when it straddles CheckY,
				// and the strict/non-strict pair keeps a vertex on the ray from being counted
				// twice. The straddle test also means the division never sees equal y values.
				if (poly [i].y > CheckY != poly [num].y > CheckY && CheckX < (poly [num].x - poly [i].x) * (CheckY - poly [i].y) / (poly [num].y - poly [i].y) + poly [i].x) {
					flag = !flag;
				}
				// Assigns the old i to num, then advances i.
				num = i++;
			}
			return flag;
		}
		/// <summary>
		/// Integer Bresenham walk from (x, y) to (x2, y2), both ends included; the list holds
		/// longest + 1 tiles, and one tile when the ends are equal.
		/// </summary>
		public static List<Vector2> GetListOfTilesInLineOfSight (int x, int y, int x2, int y2)
		{
			List<Vector2> points = new List<Vector2> ();
			int pom = x2 - x;
			int pom2 = y2 - y;

			int longest = 0;
			int shortest = 0;
			int xchange = 0;
			int ychange = 0;
			int xchange2 = 0;
			int ychange2 = 0;

			if (pom < 0)
				xchange = -1;
			else if (pom > 0)
				xchange = 1;
			if (pom2 < 0)
				ychange = -1;
			else if (pom2 > 0)
				ychange = 1;
			if (pom < 0)
				xchange2 = -1;
			else if (pom > 0)
				xchange2 = 1;

			longest = Mathf.Abs (pom);
			shortest = Mathf.Abs (pom2);
			// When the y span is at least as long, y becomes the main axis: the plain step moves
			// only in y, and the diagonal step uses both signs.
			if (longest <= shortest) {
				longest = Mathf.Abs (pom2);
				shortest = Mathf.Abs (pom);
				if (pom2 < 0)
					ychange2 = -1;
				else if (pom2 > 0)
					ychange2 = 1;
				xchange2 = 0;
			}

			// Starting the error at half of longest centres the rounding, so the line is symmetric
			// about its midpoint.
			int numerator = longest >> 1;

			for (int i = 0; i <= longest; i++) { 
				points.Add (new Vector2 (x, y));
				numerator += shortest;
				// Once the accumulated minor-axis error reaches longest, a diagonal step is taken
				// and the error is reduced; otherwise only the main axis moves.
				if (numerator >= longest) { 
					numerator -= longest;
					x += xchange;
					y += ychange;
				} else {
					x += xchange2;
					y += ychange2;
				}
			}
			return points;
		}

		/// <summary>
		/// Gets the far between 2 tile.
		/// </summary>
		/// <returns>The far between tile.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="x2">X2.</param>
		/// <param name="y2">Y2.</param>
		public static int GetFarBetweenTile (int x, int y, int x2, int y2)
		{
			// Manhattan distance in tiles: (0,0) to (2,3) gives 5.
			return Mathf.Abs (x - x2) + Mathf.Abs (y - y2);
		}

		/// <summary>
		/// Verify if those two target are put obliquely in the coordinates
		/// </summary>
		/// <returns>The oblique between tile.</returns>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <param name="x2">The X2 coordinate.</param>
		/// <param name="y2">The Y2 coordinate.</param>
		public static bool GetObliqueBetweenTile (int x, int y, int x2, int y2)
		{
			// True only for diagonal neighbours, exactly one tile apart on both axes.
			if (Mathf.Abs (x - x2) == 1 && Mathf.Abs (y - y2) == 1) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the closest tile of 2 tile. The most closest 2 tiles
		/// </summary>
		/// <returns>The closest tile.</returns>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
		/// <param name="x2">The second x</param>
		/// <param name="y2">The second y</param>
		public static List<Vector2> GetClosestTileOf2Tiles (int x, int y, int x2, int y2)
		{
			List<Vector2> ClosestPoints = new List<Vector2> ();
			// For diagonal neighbours the two shared orthogonal neighbours are the remaining
			// corners of their 2x2 block; in every other case the list is empty.
			if (GetObliqueBetweenTile (x, y, x2, y2)) {
				Vector2 p1 = new Vector2 (x, y2);
				Vector2 p2 = new Vector2 (x2, y);
				ClosestPoints.Add (p1);
				ClosestPoints.Add (p2);
			}
			return ClosestPoints;
		}

		/// <summary>
		/// generate points to draw a skew in the direction of ellispeAngle
		/// </summary>
		/// <returns>The front ellispe circle.</returns>
		/// <param name="posWithNoHeightX">no height x coordinate</param>
		/// <param name="posWithNoHeightY">no height y coordinate</param>
		/// <param name="ellispeAngle">ellispe angle</param>
		/// <param name="range">Range</param>
		/// <param name="radius">Radiu size</param>
		/// <param name="scopeDegree">scope degree</param>
		/// <param name="isReverse">If set to <c>true</c> is reverse.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="degreePerPoint">Degree per point.</param>
		public static List<Vector2> CreateFrontEllispeCircle (float posWithNoHeightX, float posWithNoHeightY, float ellispeAngle, float range, float radius, float scopeDegree, bool isReverse, float width, float height, float degreePerPoint)
		{
			List<Vector2> IsoPoints = new List<Vector2> ();
			return CreateFrontEllispeCircle (posWithNoHeightX, posWithNoHeightY, ellispeAngle, range, radius, scopeDegree, isReverse, width, height, degreePerPoint, out IsoPoints);
		}
		/// <summary>
		/// Builds a fan: the first point is the arc centre fp, then ds + 1 points on the ellipse
		/// arc spanning scopeDegree. IsoPoints receives the arc points only, without the centre,
		/// converted to tile coordinates.
		/// </summary>
		public static List<Vector2> CreateFrontEllispeCircle (float posWithNoHeightX, float posWithNoHeightY, float ellispeAngle, float range, float radius, float scopeDegree, bool isReverse, float width, float height, float degreePerPoint, out List<Vector2> IsoPoints)
		{
			List<Vector2> area = new List<Vector2> ();
			float frontAngle = ellispeAngle;
			// Only a single 360 is removed; an angle above 720 stays above 360.
			if (frontAngle > 360) {
				frontAngle -= 360;
			}
			// The angle is mirrored, presumably because screen y runs the other way.
			frontAngle = 360 - frontAngle;
			float add = 0;
			frontAngle = frontAngle * Mathf.Deg2Rad;
			Vector2 fp;
			Vector2 minp;
			// When reversed, the centre is moved radius further out and the arc is turned 180
			// degrees so it faces back toward the origin; minp is computed but not used afterward.
			if (isReverse) {
				add += 180f;
				minp.x = posWithNoHeightX + Mathf.Cos (frontAngle) * width * range;
				minp.y = posWithNoHeightY + Mathf.Sin (frontAngle) * height * range;
				fp.x = minp.x + Mathf.Cos (frontAngle) * width * radius;
				fp.y = minp.y + Mathf.Sin (frontAngle) * height * radius;
			} else {
				fp.x = posWithNoHeightX + Mathf.Cos (frontAngle) * width * range;
				fp.y = posWithNoHeightY + Mathf.Sin (frontAngle) * height * range;
				minp.x = fp.x + Mathf.Cos (frontAngle) * width * radius;
				minp.y = fp.y + Mathf.Sin (frontAngle) * height * radius;
			}
			// This equals degreePerPoint, e.g. 360 / (360 / 10) = 10.
			float dp = 360 / (360 / degreePerPoint);
			int ds = (int)(scopeDegree / dp);
			// The step is stretched so the whole count exactly covers the scope: scope 90 with 20
			// per point gives ds 4 and a step of 22.5. If scopeDegree is below the step, ds is 0
			// and the division gives a non-finite step.
			dp = scopeDegree / ds;
			area.Add (fp);
			IsoPoints = new List<Vector2> ();
			for (int i = 0; i < ds + 1; i++) {
				// The arc is centred on frontAngle, turned by add, which is 0 or 180.
				float frontAngle2 = frontAngle + (add - scopeDegree / 2 + i * dp) * Mathf.Deg2Rad;
				Vector2 vector2;
				vector2.x = fp.x + Mathf.Cos (frontAngle2) * width * radius;
				vector2.y = fp.y + Mathf.Sin (frontAngle2) * height * radius;
				area.Add (vector2);
				IsoPoints.Add (ConvertPoint2IsoPoint (vector2, width, height));
			}
			return area;
		}

		/// <summary>
		/// generate points to draw a skew square skew in the direction of ellispeAngle
		/// </summary>
		/// <returns>The front square.</returns>
		/// <param name="posWithNoHeightX">no height x coordinate</param>
		/// <param name="posWithNoHeightY">no height y coordinate</param>
		/// <param name="ellispeAngle">ellispe angle</param>
		/// <param name="range">Range</param>
		/// <param name="scope">scope(length of skew)</param>
		/// <param name="insideWidth">insize width.</param>
		/// <param name="outsideWidth">outside width.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public static List<Vector2> CreateFrontSquare (float posWithNoHeightX, float posWithNoHeightY, float ellispeAngle, float range, float scope, float insideWidth, float outsideWidth, float width, float height)
		{
			List<Vector2> IsoPoints = new List<Vector2> ();
			return CreateFrontSquare (posWithNoHeightX, posWithNoHeightY, ellispeAngle, range, scope, insideWidth, outsideWidth, width, height, out IsoPoints);
		}
		public static List<Vector2> CreateFrontSquare (float posWithNoHeightX, float posWithNoHeightY, float ellispeAngle, float range, float scope, float insideWidth, float outsideWidth, float width, float height, out List<Vector2> IsoPoints)
		{
			float frontAngle = ellispeAngle;
			frontAngle = 360 - frontAngle;
			// Works out the isometric angle that corresponds to a right angle; the sides of the
			// quad are turned by this amount from the facing direction.
			float pAdd = GetAngle4EllispeIso (90, width, height);
			float pAngle1 = (frontAngle - pAdd) * Mathf.Deg2Rad;
			float pAngle2 = (frontAngle + pAdd) * Mathf.Deg2Rad;
			frontAngle = frontAngle * Mathf.Deg2Rad;
			// fp is the near edge, range ellipse-units out along the facing direction; minp lies
			// scope further out.
			Vector3 fp = new Vector3 (posWithNoHeightX + Mathf.Cos (frontAngle) * width * range, posWithNoHeightY + Mathf.Sin (frontAngle) * height * range);
			Vector3 minp = new Vector3 (fp.x + Mathf.Cos (frontAngle) * width * scope, fp.y + Mathf.Sin (frontAngle) * height * scope);

			Vector3 fr1 = new Vector3 (fp.x + Mathf.Cos (pAngle1) * width * insideWidth / 2, fp.y + Mathf.Sin (pAngle1) * height * insideWidth / 2);
			Vector3 fr2 = new Vector3 (fp.x + Mathf.Cos (pAngle2) * width * insideWidth / 2, fp.y + Mathf.Sin (pAngle2) * height * insideWidth / 2);
			Vector3 mr1 = new Vector3 (minp.x + Mathf.Cos (pAngle1) * width * outsideWidth / 2, minp.y + Mathf.Sin (pAngle1) * height * outsideWidth / 2);
			Vector3 mr2 = new Vector3 (minp.x + Mathf.Cos (pAngle2) * width * outsideWidth / 2, minp.y + Mathf.Sin (pAngle2) * height * outsideWidth / 2);
			List<Vector2> area = new List<Vector2> ();
			// The order fr1, fr2, mr2, mr1 walks around the quad so that the polygon edges do not
			// cross.
			area.Add (fr1);
			area.Add (fr2);
			area.Add (mr2);
			area.Add (mr1);
			IsoPoints = new List<Vector2> ();
			IsoPoints.Add (ConvertPoint2IsoPoint (fr1, width, height));
			IsoPoints.Add (ConvertPoint2IsoPoint (fr2, width, height));
			IsoPoints.Add (ConvertPoint2IsoPoint (mr2, width, height));
			IsoPoints.Add (ConvertPoint2IsoPoint (mr1, width, height));
			return area;
		}

		/// <summary>
		/// Convert a point to iso point in an ellispe
		/// </summary>
		/// <returns>The point2 iso point.</returns>
		/// <param name="point">Point.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public static Vector2 ConvertPoint2IsoPoint (Vector2 point, float width, float height)
		{
			Vector2 isoPoint = new Vector2 ();
			// Inverse isometric projection, in units of half tiles: y = (px/w - py/h) / 2, x =
			// -px/w + y, and then everything is doubled.
			isoPoint.y = ((point.x / width) - (point.y / height)) / 2;
			isoPoint.x = -(point.x / width) + isoPoint.y;
			return (isoPoint * 2);
		}

		/// <summary>
		/// Gets the iso bound in the tile area.
		/// </summary>
		/// <returns>The iso bound in area.</returns>
		/// <param name="areaPoints">Area points.</param>
		public static IsoTileBound GetIsoBoundInArea (List<Vector2> areaPoints)
		{
			IsoTileBound tileBounds = new IsoTileBound ();
			// Sorting descending and then reversing gives ascending order, so index 0 is the
			// minimum and the last index is the maximum. An empty list throws.
			List<Vector2> orderXPoints = areaPoints.OrderByDescending (ss => ss.x).Reverse<Vector2> ().ToList<Vector2> ();
			List<Vector2> orderYPoints = areaPoints.OrderByDescending (ss => ss.y).Reverse<Vector2> ().ToList<Vector2> ();	
			tileBounds.xMin = orderXPoints [0].x;
			tileBounds.xMax = orderXPoints [orderXPoints.Count - 1].x;
			tileBounds.yMin = orderYPoints [0].y;
			tileBounds.yMax = orderYPoints [orderYPoints.Count - 1].y;
			return tileBounds;
		}

		/// <summary>
		///  For ellispe draw only, useful for arrow skill.
		///  Rotates the points so that the one nearest to toClosestPoint comes first.
		///  </summary>
		///  <param name="allPoints">All points.</param>
		///  <param name="toClosestPoint">To closest point.</param>
		///  <param name="result">Result.</param>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		public static void MoveOrderPointToNearestPoint (List<Vector2> allPoints, Vector2 toClosestPoint, float width, float height, out List<Vector2> result)
		{
			result = new List<Vector2> ();
			// Despite the name this is the point nearest to toClosestPoint, because the descending
			// order is reversed.
			Vector2 farest = 
				allPoints.OrderByDescending (nn => GetIsoDistance (nn, toClosestPoint, width, height)).Reverse<Vector2> ().ToList<Vector2> () [0];
			// IndexOf finds the first equal point, so with duplicates the rotation starts at the
			// earliest copy.
			int farestIndex = allPoints.IndexOf (farest);
			List<Vector2> shiftedPoints = new List<Vector2> ();
			for (int i = 0; i < allPoints.Count; i++) {
				if (i < farestIndex) {
					shiftedPoints.Add (allPoints [i]);
				} else {
					result.Add (allPoints [i]);
				}
			}
			result.AddRange (shiftedPoints);
		}

		/// <summary>
		/// Lists each of the four directions whose angle is below 90, with weight (90 - angle) /
		/// 90, e.g. 45 gives 0.5. Any direction that sets a new minimum is placed at the front, so
		/// the front entry is the smallest angle; the rest are in no sorted order. The array needs
		/// at least four entries.
		/// </summary>
		public static void MovePlayerAvoidWall (float[] mColisionDirection, out List<int> way2Choose, out List<float> pow2Choose)
		{
			way2Choose = new List<int> ();
			pow2Choose = new List<float> ();
			float tm = 90;
			if (mColisionDirection [0] < 90) {
				if (mColisionDirection [0] < tm) {
					tm = mColisionDirection [0];
					pow2Choose.Insert (0, (90 - mColisionDirection [0]) / 90);
					way2Choose.Insert (0, 0);
				} else {
					pow2Choose.Add ((90 - mColisionDirection [0]) / 90);
					way2Choose.Add (0);
				}
			}
			if (mColisionDirection [1] < 90) {
				if (mColisionDirection [1] < tm) {
					tm = mColisionDirection [1];
					pow2Choose.Insert (0, (90 - mColisionDirection [1]) / 90);
					way2Choose.Insert (0, 1);
				} else {
					pow2Choose.Add ((90 - mColisionDirection [1]) / 90);
					way2Choose.Add (1);
				}
			}

			if (mColisionDirection [2] < 90) {
				if (mColisionDirection [2] < tm) {
					tm = mColisionDirection [2];
					pow2Choose.Insert (0, (90 - mColisionDirection [2]) / 90);
					way2Choose.Insert (0, 2);
				} else {
					pow2Choose.Add ((90 - mColisionDirection [2]) / 90);
					way2Choose.Add (2);
				}
			}
			if (mColisionDirection [3] < 90) {
				if (mColisionDirection [3] < tm) {
					tm = mColisionDirection [3];
					pow2Choose.Insert (0, (90 - mColisionDirection [3]) / 90);
					way2Choose.Insert (0, 3);
				} else {
					pow2Choose.Add ((90 - mColisionDirection [3]) / 90);
					way2Choose.Add (3);
				}
			}

		}

	}
}
