namespace Game.GameBundle.DataModel.Unit
{
	/// <summary>
	/// 	유닛 방향
	/// 	Eight tile directions, clockwise from +y: 0 is (x, y+1), 2 is (x+1, y), 4 is (x, y-1),
	/// 	6 is (x-1, y); the odd values are the diagonals between them. 3 and 7 are the long
	/// 	(horizontal) diagonals on screen.
	/// </summary>
	public static class UnitDirection
	{
		public const int UP			= 0;
		public const int UP_RIGHT		= 1;
		public const int RIGHT			= 2;
		public const int DOWN_RIGHT		= 3;
		public const int DOWN			= 4;
		public const int DOWN_LEFT		= 5;
		public const int LEFT			= 6;
		public const int UP_LEFT		= 7;
	}
}
