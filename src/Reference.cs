/*
 * Gives any code static access to the scene's managers, cameras and plugins through one Reference
 * object in the scene. Each getter first finds that object, then returns the cached field for the
 * manager it asks for. On the first request it searches the scene by type and stores what it
 * finds. With no Reference present the getters return null, and a manager that is not found stays
 * null and is searched for again on the next call.
 */
using System;
using UnityEngine;
using ZenmeNix;

public class Reference : MonoBehaviourExtension 
{	
    static Reference _inst = null;

	public static UniRate unirate
	{
		get
		{
			return inst == null ? null : _TryReturn<UniRate>(ref inst._unirate);
		}
	}

	public static AdsManager ads
	{
		get
		{
			return inst == null ? null : _TryReturn<AdsManager>(ref inst._ads);
		}
	}

	public static AppManager app
	{
		get
		{
			return inst == null ? null : _TryReturn<AppManager>(ref inst._app);
		}
	}

	public static AchievementManager achievement
	{
		get
		{
			return inst == null ? null : _TryReturn<AchievementManager>(ref inst._achievement);
		}
	}

	public static GUIManager gui
	{
		get
		{
			return inst == null ? null : _TryReturn<GUIManager>(ref inst._gui);
		}
	}

	public static LevelManager level
	{
		get
		{
			return inst == null ? null : _TryReturn<LevelManager>(ref inst._level);
		}
	}

	public static PoolManager pool
	{
		get
		{
			return inst == null ? null : _TryReturn<PoolManager>(ref inst._pool);
		}
	}	

	public static SocialPlugin social
	{
		get
		{
			// These services come from their own static instances and do not need a Reference in
			// the scene.
			return SocialPlugin.Instance;
		}
	}

	public static Pool poolObject
	{
		get
		{
			// Looks the pool up by its "Object" name on first use and keeps it.
			if (inst._poolObject == null)
			{
				inst._poolObject = pool["Object"];
			}
	
			return inst._poolObject;
		}
	}

	public static GameNetworkManager net
	{
		get
		{
			return inst == null ? null : _TryReturn<GameNetworkManager>(ref inst._net);
		}
	}

	public static Sprites sprites
	{
		get
		{
			return inst == null ? null : _TryReturn<Sprites>(ref inst._sprites);
		}
	}

	public static ObjectivesManager objectives
	{
		get
		{
			return inst == null ? null : _TryReturn<ObjectivesManager>(ref inst._objectives);
		}
	}

	/// <summary>
	/// Fixed frame numbers of the shared icon clip.
	/// </summary>
	public static class Ref
	{
		public enum Key
		{
			PowerSkillInfo = 50,
			StaminaSkillInfo = 51,
			AgilitySkillInfo = 52
		}
	}

	public static StorageProperty storage
	{
		get
		{
			return inst == null ? null : _TryReturn<StorageProperty>(ref inst._storage);
		}
	}

	public static MessageManager mess
	{
		get
		{
			return inst == null ? null : _TryReturn<MessageManager>(ref inst._mess);
		}
	}

	public static AudioManager sound
	{
		get
		{
			return inst == null ? null : _TryReturn<AudioManager>(ref inst._sound);
		}
	}

	public static CameraFollow cameraFollow
	{
		get
		{
			return inst == null ? null : _TryReturn<CameraFollow>(ref inst._cameraFollow);
		}
	}

	public static GenerationManager gen
	{
		get
		{			
			return inst == null ? null : _TryReturn<GenerationManager>(ref inst._gen);
		}
	}

	public static InputManager input
	{
		get
		{
			return inst == null ? null : _TryReturn<InputManager>(ref inst._input);
		}
	}

	public static tk2dCamera spriteCamera
	{
		get
		{
			return inst == null ? null : _TryReturn<tk2dCamera>(ref inst._tk2dCamera);
		}
	}

	public static Transform containerCamera
	{
		get
		{
			if(inst._containerCamera == null)
			{
				// Taken from the object that holds CameraFollow, which is searched for directly
				// rather than through the cached cameraFollow field.
				inst._containerCamera = _Get<CameraFollow>().transform;
			}

			return inst._containerCamera;
		}
	}

    public static MovieClipOverlayCameraBehaviour uniswfCamera
	{
		get
		{
            return MovieClipOverlayCameraBehaviour.instance;
		}
	}

	public static CameraFront frontCamera
	{
		get
		{
			return inst == null ? null : _TryReturn<CameraFront>(ref inst._frontCamera);
		}
	}

	public static LevelNetworkManager network
	{
		get
		{
			return inst == null ? null : _TryReturn<LevelNetworkManager>(ref inst._network);
		}
	}

	public static GoogleAnalyticsV3 analytics
	{
		get
		{
			return inst == null ? null : _TryReturn<GoogleAnalyticsV3>(ref inst._analytics);
		}
	}
		
	public static Camera camera
	{
		get
		{
			if(inst._mainCamera == null)
			{
				// The Unity Camera component on the tk2dCamera object, found once and then cached.
				inst._mainCamera = _Get<tk2dCamera>().camera;
			}
			return inst._mainCamera;
		}
	}
	
	protected static Reference inst
	{
		get
		{
			// Found on first use and then kept in a static field, so later getter calls skip the
			// scene search while that object exists.
			if(_inst == null)
			{
                Reference c = null;
				// _TryReturn fills the null local from a scene search, and the result, possibly
				// null, becomes _inst.
				_inst = _TryReturn(ref c);
			}
			return _inst;
		}
	}

	static T _Get<T>()
	{
		// Returns the first loaded active object of type T, or null. The cast through object lets
		// T stay unconstrained.
		return (T)(object)GameObject.FindObjectOfType(typeof(T));
	}

	static T _TryReturn<T>(ref T val)
	{
        // With no Reference in the scene the getters return null before calling here (taking
        // `ref inst._x` of a null inst would throw at the call); other null references are
        // caught here.
        try
        {
            if (val == null)
            {
                // Only a null cache triggers the search, so a manager that was found is reused
                // without another search.
                val = _Get<T>();
            }
        }
        catch(NullReferenceException)
        {
            return default(T);
        }
		return val;
	}

	/// <summary>
	/// Per-instance caches behind the static getters. Each starts null and is filled by the first
	/// getter call that finds its object.
	/// </summary>
	AppManager _app;
	LevelManager _level;
	PoolManager _pool;
	Pool _poolObject;
	MessageManager _mess;
	AudioManager _sound;
	GUIManager _gui;
	GenerationManager _gen;
	StorageProperty _storage;
	InputManager _input;
	LevelNetworkManager _network;
	AdsManager _ads;
	AchievementManager _achievement;
	UniRate _unirate;
	GoogleAnalyticsV3 _analytics;
	GameNetworkManager _net;
	Sprites _sprites;
	ObjectivesManager _objectives;

	Camera _mainCamera;
	tk2dCamera _tk2dCamera;
	CameraFollow _cameraFollow;
	CameraFront _frontCamera;
	Transform _containerCamera;
}
