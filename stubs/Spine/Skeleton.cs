// Stand-in for the Spine runtime's skeleton model (Spine.Skeleton, Bone, Slot, Skin, Attachment and their data): no art here, so bones, slots, skins and attachments that code looks up by name are made on demand as blank placeholders.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class BoneData
	{
		public string name;
		public BoneData parent;
		public float length, x, y, rotation, scaleX = 1f, scaleY = 1f;

		public BoneData(string name, BoneData parent)
		{
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
			this.parent = parent;
		}

		public override string ToString() { return name; }
	}

	public class Bone
	{
		public BoneData data;
		public Skeleton skeleton;
		public Bone parent;
		public float x, y, rotation, scaleX, scaleY;
		// World transform: a 2x2 matrix (m00 m01 / m10 m11) and a translation.
		public float m00 = 1f, m01, m10, m11 = 1f, worldX, worldY, worldRotation, worldScaleX = 1f, worldScaleY = 1f;

		public Bone(BoneData data, Skeleton skeleton, Bone parent)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			this.skeleton = skeleton;
			this.parent = parent;
			SetToSetupPose();
		}

		public void SetToSetupPose()
		{
			x = data.x;
			y = data.y;
			rotation = data.rotation;
			scaleX = data.scaleX;
			scaleY = data.scaleY;
		}

		/// <summary>Computes the world transform from the local values and the parent's world transform.</summary>
		public void UpdateWorldTransform()
		{
			float rad = rotation * (float)Math.PI / 180f;
			float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
			float la = cos * scaleX, lb = -sin * scaleY, lc = sin * scaleX, ld = cos * scaleY;
			if (parent == null)
			{
				m00 = la; m01 = lb; m10 = lc; m11 = ld;
				worldX = x; worldY = y;
				worldRotation = rotation;
				worldScaleX = scaleX; worldScaleY = scaleY;
			}
			else
			{
				m00 = parent.m00 * la + parent.m01 * lc;
				m01 = parent.m00 * lb + parent.m01 * ld;
				m10 = parent.m10 * la + parent.m11 * lc;
				m11 = parent.m10 * lb + parent.m11 * ld;
				worldX = parent.m00 * x + parent.m01 * y + parent.worldX;
				worldY = parent.m10 * x + parent.m11 * y + parent.worldY;
				worldRotation = parent.worldRotation + rotation;
				worldScaleX = parent.worldScaleX * scaleX;
				worldScaleY = parent.worldScaleY * scaleY;
			}
		}

		public override string ToString() { return data.name; }
	}

	public class SlotData
	{
		public string name;
		public BoneData boneData;
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public string attachmentName;

		public SlotData(string name, BoneData boneData)
		{
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
			this.boneData = boneData;
		}

		public override string ToString() { return name; }
	}

	public class Slot
	{
		public SlotData data;
		public Bone bone;
		public float r, g, b, a;
		public Attachment attachment;

		public Slot(SlotData data, Bone bone)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			this.bone = bone;
			SetToSetupPose();
		}

		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }

		public void SetToSetupPose()
		{
			r = data.r; g = data.g; b = data.b; a = data.a;
			attachment = data.attachmentName == null ? null : bone.skeleton.GetAttachment(bone.skeleton.data.slots.IndexOf(data), data.attachmentName);
		}

		public override string ToString() { return data.name; }
	}

	public abstract class Attachment
	{
		public string Name { get; private set; }

		protected Attachment(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			Name = name;
		}

		public override string ToString() { return Name; }
	}

	/// <summary>A blank image attachment (no region: no art here).</summary>
	public class RegionAttachment : Attachment
	{
		public float x, y, rotation, scaleX = 1f, scaleY = 1f, width, height;
		public RegionAttachment(string name) : base(name) { }
	}

	public class Skin
	{
		public string name;
		readonly Dictionary<string, Attachment> attachments = new Dictionary<string, Attachment>();

		public Skin(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
		}

		static string Key(int slotIndex, string name) { return slotIndex + "\n" + name; }

		public void AddAttachment(int slotIndex, string name, Attachment attachment)
		{
			if (attachment == null) throw new ArgumentNullException("attachment");
			attachments[Key(slotIndex, name)] = attachment;
		}

		public Attachment GetAttachment(int slotIndex, string name)
		{
			Attachment a;
			attachments.TryGetValue(Key(slotIndex, name), out a);
			return a;
		}

		public override string ToString() { return name; }
	}

	public class EventData
	{
		public string name;

		public string Name { get { return name; } }
		public override string ToString() { return name; }
	}

	public class Event
	{
		public EventData data;

		public EventData Data { get { return data; } }
		public override string ToString() { return data == null ? "" : data.name; }
	}

	/// <summary>
	/// Setup data of a skeleton. Here there are no exported files, so the data starts with a root
	/// bone only; the stand-in adds what code asks for by name.
	/// </summary>
	public class SkeletonData
	{
		/// <summary>Stand-in only: length in seconds of an animation that has no known length.</summary>
		public static float DefaultAnimationDuration = 1f;

		public string name;
		public List<BoneData> bones = new List<BoneData>();
		public List<SlotData> slots = new List<SlotData>();
		public List<Skin> skins = new List<Skin>();
		public Skin defaultSkin;
		public List<Animation> animations = new List<Animation>();

		public SkeletonData(string name)
		{
			this.name = name;
			bones.Add(new BoneData("root", null));
			defaultSkin = new Skin("default");
			skins.Add(defaultSkin);
		}

		public Skin FindSkin(string skinName)
		{
			foreach (Skin s in skins) if (s.name == skinName) return s;
			return null;
		}
		public Animation FindAnimation(string animationName)
		{
			foreach (Animation a in animations) if (a.name == animationName) return a;
			return null;
		}

		/// <summary>Stand-in only: the named animation, made blank (no timelines) with its known or default length if missing.</summary>
		public Animation FindOrAddAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			Animation a = FindAnimation(animationName);
			if (a != null) return a;
			a = new Animation(animationName, new List<Timeline>(), DefaultAnimationDuration);
			animations.Add(a);
			return a;
		}

		public override string ToString() { return name; }
	}

	public class Skeleton
	{
		public SkeletonData data;
		public List<Bone> bones = new List<Bone>();
		public List<Slot> slots = new List<Slot>();
		public List<Slot> drawOrder = new List<Slot>();
		public Skin skin;
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public float time;
		public float x, y;

		public Skeleton(SkeletonData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			foreach (BoneData boneData in data.bones)
			{
				Bone parent = boneData.parent == null ? null : bones[data.bones.IndexOf(boneData.parent)];
				bones.Add(new Bone(boneData, this, parent));
			}
			foreach (SlotData slotData in data.slots)
			{
				Slot slot = new Slot(slotData, bones[data.bones.IndexOf(slotData.boneData)]);
				slots.Add(slot);
				drawOrder.Add(slot);
			}
			UpdateWorldTransform();
		}

		public float R { get { return r; } set { r = value; } }
		public float G { get { return g; } set { g = value; } }
		public float B { get { return b; } set { b = value; } }

		public void Update(float delta) { time += delta; }

		public void UpdateWorldTransform()
		{
			// Bones are kept parent-first, so one pass is enough.
			foreach (Bone bone in bones) bone.UpdateWorldTransform();
		}

		public void SetToSetupPose()
		{
			SetBonesToSetupPose();
			SetSlotsToSetupPose();
		}

		public void SetBonesToSetupPose() { foreach (Bone bone in bones) bone.SetToSetupPose(); }

		public void SetSlotsToSetupPose()
		{
			drawOrder.Clear();
			drawOrder.AddRange(slots);
			foreach (Slot slot in slots) slot.SetToSetupPose();
		}

		/// <summary>The named bone; a missing one is added to the data as a child of the root (no art here).</summary>
		public Bone FindBone(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			int i = FindBoneIndex(boneName);
			return i < 0 ? null : bones[i];
		}

		public int FindBoneIndex(string boneName)
		{
			if (boneName == null) throw new ArgumentNullException("boneName");
			for (int i = 0; i < bones.Count; i++) if (bones[i].data.name == boneName) return i;
			SyncWithData();
			for (int i = 0; i < bones.Count; i++) if (bones[i].data.name == boneName) return i;
			BoneData boneData = new BoneData(boneName, data.bones.Count > 0 ? data.bones[0] : null);
			data.bones.Add(boneData);
			SyncWithData();
			return bones.Count - 1;
		}

		/// <summary>The named slot; a missing one is added to the data with a bone of the same name.</summary>
		public Slot FindSlot(string slotName)
		{
			if (slotName == null) throw new ArgumentNullException("slotName");
			int i = FindSlotIndex(slotName);
			return i < 0 ? null : slots[i];
		}

		public int FindSlotIndex(string slotName)
		{
			if (slotName == null) throw new ArgumentNullException("slotName");
			for (int i = 0; i < slots.Count; i++) if (slots[i].data.name == slotName) return i;
			SyncWithData();
			for (int i = 0; i < slots.Count; i++) if (slots[i].data.name == slotName) return i;
			Bone bone = FindBone(slotName);
			data.slots.Add(new SlotData(slotName, bone.data));
			SyncWithData();
			return slots.Count - 1;
		}

		// Other skeletons of the same data may have added bones or slots on demand.
		void SyncWithData()
		{
			for (int i = bones.Count; i < data.bones.Count; i++)
			{
				BoneData boneData = data.bones[i];
				Bone parent = boneData.parent == null ? null : bones[data.bones.IndexOf(boneData.parent)];
				Bone bone = new Bone(boneData, this, parent);
				bones.Add(bone);
				bone.UpdateWorldTransform();
			}
			for (int i = slots.Count; i < data.slots.Count; i++)
			{
				SlotData slotData = data.slots[i];
				Slot slot = new Slot(slotData, bones[data.bones.IndexOf(slotData.boneData)]);
				slots.Add(slot);
				drawOrder.Add(slot);
			}
		}

		/// <summary>Sets the skin by name; a skin not in the data is added blank (no art here).</summary>
		public void SetSkin(string skinName)
		{
			if (skinName == null) throw new ArgumentNullException("skinName");
			Skin s = data.FindSkin(skinName);
			if (s == null)
			{
				s = new Skin(skinName);
				data.skins.Add(s);
			}
			SetSkin(s);
		}

		public void SetSkin(Skin newSkin)
		{
			skin = newSkin;
		}

		public Attachment GetAttachment(string slotName, string attachmentName)
		{
			return GetAttachment(FindSlotIndex(slotName), attachmentName);
		}

		/// <summary>
		/// The attachment from the current skin, then the default skin. There are no exported
		/// attachments here, so a missing one is added to the default skin as a blank region.
		/// </summary>
		public Attachment GetAttachment(int slotIndex, string attachmentName)
		{
			if (attachmentName == null) return null;
			Attachment found = null;
			if (skin != null) found = skin.GetAttachment(slotIndex, attachmentName);
			if (found == null && data.defaultSkin != null) found = data.defaultSkin.GetAttachment(slotIndex, attachmentName);
			if (found == null)
			{
				if (data.defaultSkin == null) { data.defaultSkin = new Skin("default"); data.skins.Add(data.defaultSkin); }
				found = new RegionAttachment(attachmentName);
				data.defaultSkin.AddAttachment(slotIndex, attachmentName, found);
			}
			return found;
		}

		public void SetAttachment(string slotName, string attachmentName)
		{
			if (slotName == null) throw new ArgumentNullException("slotName");
			int index = FindSlotIndex(slotName);
			slots[index].attachment = attachmentName == null ? null : GetAttachment(index, attachmentName);
		}

		public override string ToString() { return data.name; }
	}
}
