/*
 * The level-start elevator. On the first unpaused update it spawns 1 to 8 personas on the car. The
 * car then runs between its two "_Stop" children, upward or downward depending on isMoveUp, and
 * shakes the camera when it arrives. When START_CAMERA is received, every spawned persona is
 * switched to JUMP_END.
 */
using UnityEngine;
using System.Linq;

public class StartPlaceSewage : MonoBehaviourExtension 
{
    public GameObject persona;
    public GameObject doctorEvil;
    public bool       isMoveUp;

    /// <summary>
    /// Base travel time; a downward car takes 5% of it.
    /// </summary>
    private float       _TIME   = CameraFollow.START_PAUSE;
    private Vector3     _PERSONA_INTERVAL = new Vector3(80, 0, 0);

    private Transform   _move;
    private Transform   _pointPersona;
    private Vector3     _start;
    private Vector3     _end;
    private float       _t;
    private bool        _isActive;
    private bool        _isNeedCreateUnit = true;
    private System.Collections.Generic.List<Persona>    _persones;
    
	/// <summary>
	/// Picks the direction from isMoveUp: an upward car goes from the lower stop to the higher one,
	/// and a downward car does the reverse.
	/// </summary>
	private void OnAwake()
	{
        if (isMoveUp) 
        {
            var childs = transform.Find("Elevator").GetChilds().Where(p => p.gameObject.name == "_Stop").ToArray();
            _end   = new Vector3(0, Mathf.Max(childs[0].localPosition.y, childs[1].localPosition.y));
            _start = new Vector3(0, Mathf.Min(childs[0].localPosition.y, childs[1].localPosition.y));
        }
        else
        {
            var childs = transform.Find("Elevator").GetChilds().Where(p => p.gameObject.name == "_Stop").ToArray();
            _start = new Vector3(0, Mathf.Max(childs[0].localPosition.y, childs[1].localPosition.y));
            _end   = new Vector3(0, Mathf.Min(childs[0].localPosition.y, childs[1].localPosition.y));
        }

        _move   = transform.Find("Elevator/_Move");
        
        // Personas are spawned around this point on the moving car.
        _pointPersona = _move.Find("Persona");
	}

    private void OnSpawn()
    {
        Reference.mess.Listen(GameEvent.START_CAMERA, _StartCamera_Event);

        if (doctorEvil != null) 
        {
            doctorEvil.GetComponent<DoctorEvil>().Spawn();
        }

        _Anim(0);

        _isActive = true;

        GetComponent<Sounds>().Play("Crash");
    }

    private void OnUpdate()
    {
		// Waits for timeScale above zero, so personas are not created while the game is paused at
		// start.
		if (_isNeedCreateUnit && Time.timeScale > 0) 
        {
            _CreatePersona();
            _isNeedCreateUnit = false;
		}

        if (_isActive)
        {
            // For example, with a downward car and _TIME at 2, each frame adds deltaTime / 0.1, so
            // the car arrives after 0.1 seconds.
            _t = Mathf.Clamp01(_t + Time.deltaTime / (_TIME * (isMoveUp ? 1.0f : 0.05f)));
            _Anim(_t);

            if (_t >= 1.0f)
            {
                Reference.cameraFollow.CameraShake();
                _isActive = false;
            }
        }
    }
    private void _CreatePersona()
    {
        _persones = new System.Collections.Generic.List<Persona>();
        // The count is clamped to 1 to 8 and the personas are centred on the spawn point. For
        // example, with 4 personas, i - 2 gives -2, -1, 0 and 1, so the x offsets are -160, -80, 0
        // and 80.
        int persNum = Mathf.Clamp(Reference.storage.personaBetweenLocation, 1, 8);
        for (int i = 0; i < persNum; i++)
        {
            GameObject per = BridgeNetworkManager.InstantiateProxy("Persona", _pointPersona.position + _PERSONA_INTERVAL * (i - persNum * 0.5f));
            Persona    pers = per.GetComponent<Persona>();
            // An upward start begins in JUMP_END, and a downward start begins in JUMP_START until
            // START_CAMERA arrives.
            pers.state = isMoveUp ? Persona.State.JUMP_END : Persona.State.JUMP_START;
            _persones.Add(pers);
        }
    }

    private void _Anim(float t)
    {
        _move.localPosition =  Vector3.Lerp(_start, _end, t);
    }

    private void _StartCamera_Event(MessageEvent e)
    {
        // _persones stays null until the first unpaused update, so an early START_CAMERA event
        // changes nothing.
        if(_persones != null)
        {
            foreach(var pers in _persones)
            {
                pers.state = Persona.State.JUMP_END;
            }
        }
    }
}
