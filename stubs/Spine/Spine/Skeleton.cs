// Stand-in for Spine's skeleton instance (Skeleton, Bone, Slot): remembers skin, flips, colours and what each slot shows.
using System;

namespace Spine
{
	/// <summary>
	/// One posed skeleton built from its SkeletonData. Any bone or slot name that is asked for is
	/// answered: when the data does not have it yet it is added (blank, at the root), so scripts that
	/// set attachments and colours always get an object back.
	/// </summary>
	public class Skeleton
	{
		readonly SkeletonData mData;
		readonly ExposedList<Bone> mBones = new ExposedList<Bone>();
		readonly ExposedList<Slot> mSlots = new ExposedList<Slot>();
		readonly ExposedList<Slot> mOwnDrawOrder = new ExposedList<Slot>();
		ExposedList<Slot> mDrawOrder;
		ExposedList<Slot> mDrawSlot;
		Skin mSkin;

		/// <summary>Tint of the whole skeleton.</summary>
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		public Skeleton(SkeletonData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			mData = data;
			mDrawOrder = mOwnDrawOrder;
			mDrawSlot = mSlots;
			Sync();
			UpdateWorldTransform();
		}

		public SkeletonData Data { get { return mData; } }
		public ExposedList<Bone> Bones { get { return mBones; } }
		public ExposedList<Slot> Slots { get { return mSlots; } }

		/// <summary>The slots in drawing order. A script may hand in a list of its own.</summary>
		public ExposedList<Slot> DrawOrder
		{
			get { return mDrawOrder; }
			set { mDrawOrder = value; }
		}

		/// <summary>
		/// The slot list that goes with the current draw order (this game's runtime keeps one per
		/// facing). Until a script sets it, it is the skeleton's slot list.
		/// </summary>
		public ExposedList<Slot> DrawSlot
		{
			get { return mDrawSlot; }
			set { mDrawSlot = value; }
		}

		public Skin Skin
		{
			get { return mSkin; }
			set { SetSkin(value); }
		}

		public Bone RootBone { get { return mBones.Count == 0 ? null : mBones.Items[0]; } }

		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }

		public float X { get; set; }
		public float Y { get; set; }
		public bool FlipX { get; set; }
		public bool FlipY { get; set; }
		public float Time { get; set; }

		/// <summary>Makes a bone and a slot object for every bone and slot the data has by now.</summary>
		void Sync()
		{
			while (mBones.Count < mData.Bones.Count)
			{
				BoneData boneData = mData.Bones.Items[mBones.Count];
				Bone parent = boneData.Parent == null ? null : mBones.Items[boneData.Parent.Index];
				Bone bone = new Bone(boneData, this, parent);
				mBones.Add(bone);
				bone.UpdateWorldTransform();
			}
			while (mSlots.Count < mData.Slots.Count)
			{
				SlotData slotData = mData.Slots.Items[mSlots.Count];
				Slot slot = new Slot(slotData, mBones.Items[slotData.BoneData.Index]);
				mSlots.Add(slot);
				mOwnDrawOrder.Add(slot);
				slot.SetToSetupPose();
			}
		}

		/// <summary>Never null: a bone the data does not know is added under the root.</summary>
		public Bone FindBone(string boneName)
		{
			BoneData data = mData.FindBone(boneName);
			Sync();
			return mBones.Items[data.Index];
		}

		public int FindBoneIndex(string boneName)
		{
			return FindBone(boneName).Data.Index;
		}

		/// <summary>Never null: a slot the data does not know is added, empty, on the root bone.</summary>
		public Slot FindSlot(string slotName)
		{
			SlotData data = mData.FindSlot(slotName);
			Sync();
			return mSlots.Items[data.Index];
		}

		public int FindSlotIndex(string slotName)
		{
			return FindSlot(slotName).Data.Index;
		}

		public void SetSkin(string skinName)
		{
			SetSkin(mData.FindSkin(skinName));
		}

		/// <summary>
		/// Changes the skin. A slot that shows an attachment which the new skin also has (same slot,
		/// same name) shows the new skin's one; everything else stays as it is.
		/// </summary>
		public void SetSkin(Skin newSkin)
		{
			if (newSkin != null)
			{
				foreach (Slot slot in mSlots)
				{
					if (slot.attachment == null) continue;
					Attachment replacement = newSkin.GetAttachment(slot.Data.Index, slot.attachment.Name);
					if (replacement != null) slot.attachment = replacement;
				}
			}
			mSkin = newSkin;
		}

		public Attachment GetAttachment(string slotName, string attachmentName)
		{
			return GetAttachment(FindSlot(slotName).Data.Index, attachmentName);
		}

		/// <summary>
		/// The attachment of that name for that slot: from the current skin, else from the default
		/// skin, where a blank one carrying the name is made the first time it is asked for. A null
		/// name gives null.
		/// </summary>
		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			if (attachmentName == null) return null;
			Attachment attachment = mSkin == null ? null : mSkin.GetAttachment(slotIndex, attachmentName);
			if (attachment != null) return attachment;
			Skin defaultSkin = mData.DefaultSkin;
			attachment = defaultSkin.GetAttachment(slotIndex, attachmentName);
			if (attachment == null)
			{
				attachment = new RegionAttachment(attachmentName);
				defaultSkin.AddAttachment(slotIndex, attachmentName, attachment);
			}
			return attachment;
		}

		/// <summary>Shows the named attachment in the named slot; a null attachment name empties it.</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			Slot slot = FindSlot(slotName);
			slot.Attachment = attachmentName == null ? null : GetAttachment(slot.Data.Index, attachmentName);
		}

		public void SetToSetupPose()
		{
			SetBonesToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetBonesToSetupPose()
		{
			foreach (Bone bone in mBones) bone.SetToSetupPose();
			UpdateWorldTransform();
		}

		/// <summary>Back to the setup attachments and colours, and to the skeleton's own draw order.</summary>
		public void SetSlotsToSetupPose()
		{
			mDrawOrder = mOwnDrawOrder;
			mOwnDrawOrder.Clear();
			foreach (Slot slot in mSlots)
			{
				mOwnDrawOrder.Add(slot);
				slot.SetToSetupPose();
			}
		}

		public void UpdateWorldTransform()
		{
			foreach (Bone bone in mBones) bone.UpdateWorldTransform();
		}

		public void Update(float delta)
		{
			Time += delta;
		}

		public override string ToString()
		{
			return mData.Name ?? base.ToString();
		}
	}

	/// <summary>
	/// A bone's place. World values are the sums of local offsets up to the root, without
	/// rotation or scale.
	/// </summary>
	public class Bone
	{
		public float x, y, rotation, scaleX = 1f, scaleY = 1f;
		public float worldX, worldY;

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			if (data == null) throw new ArgumentNullException("data");
			Data = data;
			Skeleton = skeleton;
			Parent = parent;
			SetToSetupPose();
		}

		public BoneData Data { get; private set; }
		public Skeleton Skeleton { get; private set; }
		public Bone Parent { get; private set; }

		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public float Rotation { get { return rotation; } set { rotation = value; } }
		public float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public float ScaleY { get { return scaleY; } set { scaleY = value; } }
		public float WorldX { get { return worldX; } }
		public float WorldY { get { return worldY; } }

		public void SetToSetupPose()
		{
			x = Data.X;
			y = Data.Y;
			rotation = Data.Rotation;
			scaleX = Data.ScaleX;
			scaleY = Data.ScaleY;
		}

		public void UpdateWorldTransform()
		{
			worldX = (Parent == null ? 0f : Parent.worldX) + x;
			worldY = (Parent == null ? 0f : Parent.worldY) + y;
		}

		public override string ToString() { return Data.Name; }
	}

	/// <summary>
	/// One slot: what it shows and its tint. The lowercase field `attachment` and the property
	/// `Attachment` are the same value.
	/// </summary>
	public class Slot
	{
		public Attachment attachment;
		public float r = 1f, g = 1f, b = 1f, a = 1f;

		public Slot(SlotData data, Bone bone)
		{
			if (data == null) throw new ArgumentNullException("data");
			if (bone == null) throw new ArgumentNullException("bone");
			Data = data;
			Bone = bone;
		}

		public SlotData Data { get; private set; }
		public Bone Bone { get; private set; }
		public Skeleton Skeleton { get { return Bone.Skeleton; } }

		public Attachment Attachment
		{
			get { return attachment; }
			set { attachment = value; }
		}

		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }
		public float A { get { return a; } set { a = value; } }

		/// <summary>This game's runtime: the slot is kept from drawing (set with the attachment when a part is hidden).</summary>
		public bool Hide { get; set; }

		/// <summary>This game's runtime: the slot is switched off by equipment that covers it.</summary>
		public bool Disable { get; set; }

		public void SetToSetupPose()
		{
			r = Data.R;
			g = Data.G;
			b = Data.B;
			a = Data.A;
			attachment = Data.AttachmentName == null ? null : Skeleton.GetAttachment(Data.Index, Data.AttachmentName);
		}

		public override string ToString() { return Data.Name; }
	}
}
