using System;

namespace Service
{
	/// <summary>
	/// One row of decorate_db: the footprint of a decoration in tiles and the pivot of its image.
	/// </summary>
	public class DecorateData
	{
		public int Id;

		public int WidthLeft;

		public int WidthRight;

		public int Height;

		public int PivotX;

		public int PivotY;
	}
}
