// Stand-in for Spine's attachments and skins (Attachment, RegionAttachment, MeshAttachment, Skin): named objects with no geometry.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// Something a slot can show. Here it is only a name (and a tint); nothing is drawn.
	/// </summary>
	public abstract class Attachment
	{
		protected Attachment(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
		}

		public string Name { get; private set; }

		public override string ToString() { return Name; }
	}

	public class RegionAttachment : Attachment
	{
		public RegionAttachment(string name) : base(name)
		{
			Path = name;
			R = G = B = A = 1f;
		}

		public string Path { get; set; }
		public float R { get; set; }
		public float G { get; set; }
		public float B { get; set; }
		public float A { get; set; }
		public object RendererObject { get; set; }
	}

	public class MeshAttachment : Attachment
	{
		public MeshAttachment(string name) : base(name)
		{
			Path = name;
			R = G = B = A = 1f;
		}

		public string Path { get; set; }
		public float R { get; set; }
		public float G { get; set; }
		public float B { get; set; }
		public float A { get; set; }
		public object RendererObject { get; set; }
	}

	/// <summary>
	/// Attachments by slot index and name.
	/// </summary>
	public class Skin
	{
		readonly Dictionary<KeyValuePair<int, string>, Attachment> mAttachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

		public Skin(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
		}

		public string Name { get; private set; }

		public void AddAttachment(int slotIndex, string name, Attachment attachment)
		{
			if (attachment == null) throw new ArgumentNullException("attachment");
			mAttachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
		}

		/// <summary>Returns null when this skin has no such attachment.</summary>
		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment attachment;
			mAttachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out attachment);
			return attachment;
		}

		public void FindNamesForSlot(int slotIndex, List<string> names)
		{
			foreach (KeyValuePair<int, string> key in mAttachments.Keys)
				if (key.Key == slotIndex) names.Add(key.Value);
		}

		public override string ToString() { return Name; }
	}
}
