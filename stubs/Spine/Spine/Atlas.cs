// Stand-in for Spine's texture atlas (Atlas, AtlasPage, AtlasRegion): pages from the atlas asset's materials, and a blank region for any name.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AtlasPage
	{
		public string name;
		public int width, height;
		public object rendererObject;

		public override string ToString() { return name; }
	}

	public class AtlasRegion
	{
		public AtlasPage page;
		public string name;
		public int x, y, width, height;
		public int originalWidth, originalHeight;
		public float offsetX, offsetY;
		public float u, v, u2, v2;
		public bool rotate;
		public int index = -1;

		public override string ToString() { return name; }
	}

	/// <summary>
	/// The regions of an atlas. There is no atlas file behind it: FindRegion answers any name with
	/// a region of no size at the corner of the first page, made the first time it is asked for.
	/// </summary>
	public class Atlas
	{
		readonly List<AtlasPage> mPages = new List<AtlasPage>();
		readonly List<AtlasRegion> mRegions = new List<AtlasRegion>();

		public Atlas(List<AtlasPage> pages)
		{
			if (pages != null) mPages.AddRange(pages);
			if (mPages.Count == 0) mPages.Add(new AtlasPage { name = string.Empty });
		}

		public List<AtlasPage> Pages { get { return mPages; } }
		public List<AtlasRegion> Regions { get { return mRegions; } }

		public AtlasRegion FindRegion(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			foreach (AtlasRegion region in mRegions)
				if (region.name == name) return region;
			AtlasRegion created = new AtlasRegion { page = mPages[0], name = name };
			mRegions.Add(created);
			return created;
		}
	}
}
