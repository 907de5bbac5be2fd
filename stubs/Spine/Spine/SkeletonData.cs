// Stand-in for Spine's setup-pose data (SkeletonData, BoneData, SlotData, Animation, EventData): blank data that knows every name it is asked for.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// The setup data of one skeleton. There is no skeleton file behind it: every bone, slot, skin,
	/// animation or event that is asked for by name is made on the spot (blank, carrying that name)
	/// and kept, so the same name always gives the same object.
	/// </summary>
	public class SkeletonData
	{
		/// <summary>Length in seconds of every animation made here, unless a caller changes Animation.Duration.</summary>
		public static float StandInAnimationDuration = 1f;

		public const string RootBoneName = "root";
		public const string DefaultSkinName = "default";

		readonly ExposedList<BoneData> mBones = new ExposedList<BoneData>();
		readonly ExposedList<SlotData> mSlots = new ExposedList<SlotData>();
		readonly ExposedList<Skin> mSkins = new ExposedList<Skin>();
		readonly ExposedList<Animation> mAnimations = new ExposedList<Animation>();
		readonly ExposedList<EventData> mEvents = new ExposedList<EventData>();
		Skin mDefaultSkin;

		public SkeletonData() : this(string.Empty) { }

		public SkeletonData(string name)
		{
			Name = name;
			mBones.Add(new BoneData(0, RootBoneName, null));
			mDefaultSkin = new Skin(DefaultSkinName);
			mSkins.Add(mDefaultSkin);
		}

		public string Name { get; set; }
		public float Width { get; set; }
		public float Height { get; set; }

		public ExposedList<BoneData> Bones { get { return mBones; } }
		public ExposedList<SlotData> Slots { get { return mSlots; } }
		public ExposedList<Skin> Skins { get { return mSkins; } }
		public ExposedList<Animation> Animations { get { return mAnimations; } }
		public ExposedList<EventData> Events { get { return mEvents; } }

		public Skin DefaultSkin
		{
			get { return mDefaultSkin; }
			set { mDefaultSkin = value; }
		}

		public BoneData FindBone(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			foreach (BoneData bone in mBones)
				if (bone.Name == boneName) return bone;
			// A new bone hangs off the root, at the root's place.
			BoneData created = new BoneData(mBones.Count, boneName, mBones.Items[0]);
			mBones.Add(created);
			return created;
		}

		public int FindBoneIndex(string boneName)
		{
			return FindBone(boneName).Index;
		}

		public SlotData FindSlot(string slotName)
		{
			if (slotName == null) throw new ArgumentNullException("slotName");
			foreach (SlotData slot in mSlots)
				if (slot.Name == slotName) return slot;
			SlotData created = new SlotData(mSlots.Count, slotName, mBones.Items[0]);
			mSlots.Add(created);
			return created;
		}

		public int FindSlotIndex(string slotName)
		{
			return FindSlot(slotName).Index;
		}

		public Skin FindSkin(string skinName)
		{
			if (skinName == null) throw new ArgumentNullException("skinName");
			foreach (Skin skin in mSkins)
				if (skin.Name == skinName) return skin;
			Skin created = new Skin(skinName);
			mSkins.Add(created);
			return created;
		}

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			foreach (Animation animation in mAnimations)
				if (animation.Name == animationName) return animation;
			Animation created = new Animation(animationName, StandInAnimationDuration);
			mAnimations.Add(created);
			return created;
		}

		public EventData FindEvent(string eventDataName)
		{
			if (eventDataName == null) throw new ArgumentNullException("eventDataName");
			foreach (EventData e in mEvents)
				if (e.Name == eventDataName) return e;
			EventData created = new EventData(eventDataName);
			mEvents.Add(created);
			return created;
		}

		public override string ToString()
		{
			return Name ?? base.ToString();
		}
	}

	public class BoneData
	{
		public BoneData(int index, string name, BoneData parent)
		{
			if (name == null) throw new ArgumentNullException("name");
			Index = index;
			Name = name;
			Parent = parent;
			ScaleX = 1f;
			ScaleY = 1f;
		}

		public int Index { get; private set; }
		public string Name { get; private set; }
		public BoneData Parent { get; private set; }
		public float Length { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
		public float Rotation { get; set; }
		public float ScaleX { get; set; }
		public float ScaleY { get; set; }

		public override string ToString() { return Name; }
	}

	public class SlotData
	{
		public SlotData(int index, string name, BoneData boneData)
		{
			if (name == null) throw new ArgumentNullException("name");
			Index = index;
			Name = name;
			BoneData = boneData;
			R = G = B = A = 1f;
		}

		public int Index { get; private set; }
		public string Name { get; private set; }
		public BoneData BoneData { get; private set; }
		public float R { get; set; }
		public float G { get; set; }
		public float B { get; set; }
		public float A { get; set; }

		/// <summary>
		/// Attachment shown in the setup pose. Blank data shows nothing in a slot until a script
		/// sets an attachment.
		/// </summary>
		public string AttachmentName { get; set; }

		public override string ToString() { return Name; }
	}

	/// <summary>
	/// An animation by name and length; it has no timelines and moves nothing.
	/// </summary>
	public class Animation
	{
		public Animation(string name, float duration)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
			Duration = duration;
		}

		public string Name { get; private set; }
		public float Duration { get; set; }

		public override string ToString() { return Name; }
	}

	public class EventData
	{
		public EventData(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
		}

		public string Name { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public override string ToString() { return Name; }
	}

	public class Event
	{
		public Event(float time, EventData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			Time = time;
			Data = data;
			Int = data.Int;
			Float = data.Float;
			String = data.String;
		}

		public EventData Data { get; private set; }
		public float Time { get; private set; }
		public int Int { get; set; }
		public float Float { get; set; }
		public string String { get; set; }

		public override string ToString() { return Data.Name; }
	}
}
