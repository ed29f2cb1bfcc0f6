// Stand-in for spine-unity's SkeletonRenderer/SkeletonAnimation components (Spine.Unity): a skeleton with an AnimationState that advances each frame in Update (Time.deltaTime) or when code calls Update(delta); nothing is drawn.
using System;
using UnityEngine;
using Spine;

/// <summary>
/// The game names the component both unqualified (without importing Spine.Unity, as the older
/// runtime had it in the global namespace) and as Spine.Unity.SkeletonAnimation. This global
/// class holds the component; Spine.Unity.SkeletonAnimation derives from it, so both names find
/// the same component and either can be passed where the other is expected.
/// </summary>
public class SkeletonAnimation : Spine.Unity.SkeletonRenderer, ISkeletonAnimation
{
	Spine.AnimationState _state;
	[SerializeField] string _animationName;
	public bool loop;
	public float timeScale = 1f;

	public event Spine.Unity.UpdateBonesDelegate UpdateLocal;

	/// <summary>The animation state; made with the skeleton on first use.</summary>
	public Spine.AnimationState state
	{
		get { if (!valid) Initialize(false); return _state; }
		set { _state = value; }
	}

	/// <summary>Name of the animation on track 0; setting it plays that animation (with <see cref="loop"/>), or clears the track for null or "".</summary>
	public string AnimationName
	{
		get
		{
			if (!valid) return _animationName;
			TrackEntry entry = state.GetCurrent(0);
			return entry == null ? null : entry.Animation.Name;
		}
		set
		{
			if (!valid) { _animationName = value; return; }
			if (_animationName == value)
			{
				TrackEntry entry = state.GetCurrent(0);
				if (entry != null && entry.loop == loop) return;
			}
			_animationName = value;
			if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
			else state.SetAnimation(0, value, loop);
		}
	}

	public string animationName { get { return AnimationName; } set { AnimationName = value; } }

	public override void Initialize(bool overwrite)
	{
		if (valid && !overwrite) return;
		base.Initialize(overwrite);
		_state = new Spine.AnimationState(new AnimationStateData(skeleton.data));
		if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
	}

	void Update()
	{
		Update(Time.deltaTime);
	}

	/// <summary>Advances the animations by <paramref name="deltaTime"/> seconds and poses the skeleton.</summary>
	public void Update(float deltaTime)
	{
		if (!valid) Initialize(false);
		deltaTime *= timeScale;
		skeleton.Update(deltaTime);
		_state.Update(deltaTime);
		_state.Apply(skeleton);
		if (UpdateLocal != null) UpdateLocal(this);
		skeleton.UpdateWorldTransform();
	}

	/// <summary>Same as <see cref="Update(float)"/> (called by code that steps skeletons itself).</summary>
	public void UpdateSkeleton(float deltaTime)
	{
		Update(deltaTime);
	}
}

/// <summary>A component that animates a skeleton (global, as the game names it without importing Spine.Unity).</summary>
public interface ISkeletonAnimation
{
	event Spine.Unity.UpdateBonesDelegate UpdateLocal;
}

namespace Spine.Unity
{
	public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

	/// <summary>Same component as the global SkeletonAnimation (see there).</summary>
	public class SkeletonAnimation : global::SkeletonAnimation
	{
	}

	/// <summary>Holds the skeleton. There are no exported skeleton files here, so the data is a blank one named after the object and grows with the names code looks up.</summary>
	public class SkeletonRenderer : MonoBehaviour
	{
		Skeleton _skeleton;
		public string initialSkinName;
		[NonSerialized] public bool valid;

		public Skeleton skeleton
		{
			get { if (!valid) Initialize(false); return _skeleton; }
			set { _skeleton = value; }
		}

		public virtual void Awake()
		{
			Initialize(false);
		}

		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			SkeletonData data = _skeleton != null && overwrite ? _skeleton.data : new SkeletonData(gameObject != null ? gameObject.name : "");
			_skeleton = new Skeleton(data);
			valid = true;
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") _skeleton.SetSkin(initialSkinName);
		}
	}

	public static class SkeletonExtensions
	{
		public static void SetColor(this Slot slot, Color color)
		{
			slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
		}
	}
}
