// Stand-in for 2D Toolkit's sprite components (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite, tk2dClippedSprite, tk2dAnimatedSprite, tk2dCamera): they hold what code sets (colour, scale, frame, sizes, clip rectangle); nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	/// <summary>Stand-in only: size in world units of a sprite at scale 1 (there is no art to measure).</summary>
	public Vector2 placeholderSize = new Vector2(100f, 100f);
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _spriteId;

	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }

	/// <summary>Local bounds of the sprite, centred on the object (placeholder size times scale).</summary>
	public virtual Bounds GetBounds()
	{
		Vector2 size = SizeAtScaleOne;
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), 0f));
	}

	protected virtual Vector2 SizeAtScaleOne { get { return placeholderSize; } }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>Size in pixels of the sliced sprite.</summary>
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

	protected override Vector2 SizeAtScaleOne { get { return _dimensions; } }
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

	/// <summary>Size in pixels of the tiled area.</summary>
	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }

	protected override Vector2 SizeAtScaleOne { get { return _dimensions; } }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = Vector2.zero;
	[SerializeField] Vector2 _clipTopRight = Vector2.one;

	/// <summary>The visible part in 0..1 sprite coordinates.</summary>
	public Rect ClipRect
	{
		get { return new Rect(_clipBottomLeft.x, _clipBottomLeft.y, _clipTopRight.x - _clipBottomLeft.x, _clipTopRight.y - _clipBottomLeft.y); }
		set
		{
			_clipBottomLeft = new Vector2(value.x, value.y);
			_clipTopRight = new Vector2(value.x + value.width, value.y + value.height);
		}
	}
}

/// <summary>The older sprite with its own frames: shows the frame code sets.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public void SetFrame(int currFrame)
	{
		spriteId = currFrame;
	}
}

public class tk2dCamera : MonoBehaviour
{
	[SerializeField] float _zoomFactor = 1f;

	public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; } }

	/// <summary>The Camera on the same object (added if there is none, as the toolkit requires one).</summary>
	public Camera camera
	{
		get
		{
			Camera c = GetComponent<Camera>();
			if (c == null) c = gameObject.AddComponent<Camera>();
			return c;
		}
	}
}
