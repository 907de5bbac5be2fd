/*
 * Static helpers: the straight-line distance between two points, a tile distance where a diagonal
 * step counts as one, and an MD5 hash written as hex.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;
using Game.GameBundle;
using Game.GameBundle.Map;

namespace Libraries
{
	public class Util
    {
		public Util ()
		{
			
		}

		public static float Distance(Vector2 start, Vector2 end)
		{
			float x = System.Math.Abs(start.x - end.x);
			float y = System.Math.Abs(start.y - end.y);

			return (float)System.Math.Sqrt (x * x + y * y);
		}

		public static int Distance(Tile srcTile, Tile destTile)
		{
			int x = System.Math.Abs(destTile.x - srcTile.x);
			int y = System.Math.Abs(destTile.y - srcTile.y);

			// Chebyshev distance: (0,0) to (3,5) gives 5.
			return x > y ? x : y;
		}

		public static string GetMd5Hash(string input)
		{
			var md5Hasher = MD5.Create();
			// Hashes the UTF-8 bytes; each byte becomes two lowercase hex digits, 32 characters in
			// all.
			var data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));
			var sBuilder = new StringBuilder();

			for (var i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}
			return sBuilder.ToString();
		}
   	}
}
