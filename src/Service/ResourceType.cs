using System;

namespace Service
{
	/// <summary>
	/// How a furniture item is drawn, as furniture_db's "resoure" number gives it: a Spine model or
	/// an image from the furniture or the decoration bundles.
	/// </summary>
	public enum ResourceType
	{
		SPINE,
		SPRITE,
		DECORATE_SPRITE
	}
}
