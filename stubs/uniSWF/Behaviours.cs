// Stand-in for uniSWF's MovieClipBehaviour and MovieClipOverlayCameraBehaviour: MonoBehaviours owning a Stage that they advance one frame per Update.
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

// Global namespace, as the callers use them (Reference.cs names MovieClipOverlayCameraBehaviour without importing pumpkin).
/// <summary>Shows one symbol of a .swf on its own stage (the art is missing, so the clip is blank).</summary>
public class MovieClipBehaviour : MonoBehaviour
{
	public string swf;
	public string symbolName;
	public Vector2 drawScale = Vector2.one;
	public bool autoPlay = true;

	Stage _stage;
	MovieClip _movieClip;

	public Stage stage
	{
		get
		{
			if (_stage == null) { _stage = new Stage(); Stage.Register(_stage, this); }
			return _stage;
		}
	}

	public MovieClip movieClip { get { return _movieClip; } }

	/// <summary>Makes the clip once swf and symbolName are set (code may call it again by hand after setting them).</summary>
	public void Awake()
	{
		Stage s = stage;
		if (_movieClip == null && !string.IsNullOrEmpty(symbolName))
		{
			if (!string.IsNullOrEmpty(swf)) MovieClipPlayer.preloadSWF(swf);
			_movieClip = new MovieClip(swf, symbolName);
			if (!autoPlay) _movieClip.stop();
			s.addChild(_movieClip);
		}
	}

	void Update()
	{
		if (_stage != null) { _stage.scaleX = drawScale.x; _stage.scaleY = drawScale.y; _stage.Tick(); }
	}

	void OnDestroy()
	{
		if (_stage != null) Stage.Unregister(_stage);
	}
}

/// <summary>The overlay camera's stage where the screens live. `instance` is made on first use, on the object named
/// overlayCameraName when it exists, else on a new object.</summary>
public class MovieClipOverlayCameraBehaviour : MonoBehaviour
{
	public static string overlayCameraName = "";
	static MovieClipOverlayCameraBehaviour _instance;

	Stage _stage;
	Vector2 _stageScale = Vector2.one;

	public static MovieClipOverlayCameraBehaviour instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = string.IsNullOrEmpty(overlayCameraName) ? null : GameObject.Find(overlayCameraName);
				if (go == null) go = new GameObject("MovieClipOverlayCamera");
				MovieClipOverlayCameraBehaviour b = go.GetComponent<MovieClipOverlayCameraBehaviour>();
				if (b == null) b = go.AddComponent<MovieClipOverlayCameraBehaviour>();
				_instance = b;
			}
			return _instance;
		}
	}

	public Stage stage
	{
		get
		{
			if (_stage == null)
			{
				_stage = new Stage { scaleX = _stageScale.x, scaleY = _stageScale.y };
				Stage.Register(_stage, this);
			}
			return _stage;
		}
	}

	/// <summary>Stage units to screen pixels.</summary>
	public Vector2 stageScale
	{
		get { return _stageScale; }
		set { _stageScale = value; stage.scaleX = value.x; stage.scaleY = value.y; }
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
		Stage s = stage;
	}

	void Update()
	{
		if (_stage != null) _stage.Tick();
	}

	void OnDestroy()
	{
		if (_stage != null) Stage.Unregister(_stage);
		if (ReferenceEquals(_instance, this)) _instance = null;
	}
}
