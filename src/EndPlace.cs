/*
 * The level-exit elevator. While its prey zone is active, each persona that comes near is frozen
 * in FORCE_WAIT, and each capture narrows the zone. Once every visible persona is inside, the
 * owner either schedules an automatic "continue this level" after three seconds or lets the player
 * pick a level from the elevator controls screen. Choosing another level broadcasts ELEVATOR_USED,
 * which deactivates the other elevators. It also network-pulses the chosen level name, lifts the
 * car over three seconds and then loads that level. The instances share a static list, and network
 * peers mirror the choice through OnNetPulse.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class EndPlace : Trap 
{
    /// <summary>
    /// Delay in seconds before an owner with all personas inside automatically runs
    /// _WaitSkipActivate.
    /// </summary>
    private readonly float   _TIME_SKIP_ACTIVATE          = 3.0f;
    /// <summary>
    /// Duration in seconds of the car's travel from _start to _end when leaving the level.
    /// </summary>
    private          float   _TIME         = 3.0f;
    /// <summary>
    /// Half-width of the zone in world x, measured around transform.x + _preyZoneOffset.
    /// </summary>
    private          float   _PLACE_SIZE   = 280;
    private          float   _PREY_ZONE_STEP  = 50;
    /// <summary>
    /// The zone centre starts 445 to the right of the elevator and moves 50 closer per captured
    /// persona, clamped at 0. For example, after 9 captures 445 - 450 is clamped to 0.
    /// </summary>
    private          float   _PREY_ZONE_START = 470-25; 
           
    private Transform   _transform;
    private Transform   _move;
    
    private Vector3     _start;
    private Vector3     _end;
    private float       _t;

    /// <summary>
    /// True while the elevator can still be used. It goes false once a choice is made or another
    /// elevator is used.
    /// </summary>
    private bool        _isActive              = false;
    /// <summary>
    /// Set once the level continues or the load has started; it stops both the Update travel branch
    /// and repeated loads.
    /// </summary>
    private bool        _isComplete            = false;
    private bool        _isAllPersona          = false;
    private bool        _isActivePreyZone      = false;
    /// <summary>
    /// True until the elevator first appears on screen; that first sighting stops persona spawning.
    /// </summary>
    private bool        _isActiveEventOnScreenEnter = false;
    private Transform   _endZone;
    private Transform   _exitSign;
    private float       _preyZoneOffset = 0;
    /// <summary>
    /// Makes sure the chosen level is sent over the network only once per spawn.
    /// </summary>
    private bool        _isNeedNetPusle = false;
    private string      _levelToGo;

    private static List<EndPlace> _instCounter = new List<EndPlace>();
    public static List<EndPlace> instCounter
    {
        get { return EndPlace._instCounter; }
    }

    protected override void Awake()
    {
        base.Awake();

        _transform = transform;
        var childs = _transform.Find("Elevator").GetChilds().Where(p => p.gameObject.name == "_Stop").ToArray();
        // The two children named "_Stop" give the car's low and high positions in local y. Awake
        // expects at least two of them.
        _start = new Vector3(0, Mathf.Min(childs[0].localPosition.y, childs[1].localPosition.y));
        _end   = new Vector3(0, Mathf.Max(childs[0].localPosition.y, childs[1].localPosition.y));
        _move  = _transform.Find("Elevator/_Move");
        _endZone = _transform.Find("Elevator/EndZone");
        _exitSign = _transform.Find("Elevator/ExitSign");
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        _isActivePreyZone = true;
        _isActive = true;
        _isAllPersona = false;
        _isComplete   = false;
        _isNeedNetPusle = true;
        _preyZoneOffset = _PREY_ZONE_START;
        _isActiveEventOnScreenEnter = true;
        _endZone.gameObject.SetActive(true);
        // The exit sign is shown only when the level is not a no-fee zone.
        _exitSign.gameObject.SetActive(!Reference.level.isNoFeeZone);

        // Puts the car back at its lower stop.
        _Anim( 0 );
    }

    private void OnEnable()
    {
        Reference.mess.Listen(GameEvent.ELEVATOR_USED, _OnElevatorUsed);
        if (!_instCounter.Contains(this)) _instCounter.Add(this);
    }
    private void OnDisable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Remove(GameEvent.ELEVATOR_USED, _OnElevatorUsed);
        }
        _instCounter.Remove(this);
    }

    private void _OnElevatorUsed(MessageEvent e)
    {
        
        // Any elevator being used deactivates every other instance, but the start and work sounds
        // play on all of them.
        EndPlace elevator = e.GetData<EndPlace>();
        if (elevator != this)
        {
            _isActive = false;
        }
        sounds.Play("Start", AudioOption.ONLY_ONE);
        sounds.Play("Work", AudioOption.LOOP | AudioOption.ONLY_ONE);
    }
    /// <summary>
    /// Ends the exit sequence and keeps playing the current level. It sends a data-less net pulse
    /// (OnNetPulse treats null or empty data as this same skip), closes the prey zone, and returns
    /// forced-waiting personas to WAIT. It also restores the spawning and camera snapping that
    /// OnScreenEnter turned off. It does nothing unless _isActive is true.
    /// </summary>
    private void _WaitSkipActivate()
    {
        if (_isActive)
        {
            touchable.NetPulseForce(null, false);
            _isActive = false;
            _isComplete = true;
            _isActivePreyZone = false;
            _endZone.gameObject.SetActive(false);

            foreach (var p in Persona.instCounter)
            {
                if (p.isForceWait)
                {
                    p.state = Persona.State.WAIT;
                }
            }
            Reference.level.isCanSpawnNewPersona = true;
            Reference.cameraFollow.isUseDeltaSnapScreen = true;
        }
    }
    protected override void Update()
    {
        base.Update();
        ManagePreyZone();
        
        // The departure runs only after a level was chosen (inactive but not complete) and while
        // the controls screen is closed. Until every persona is inside, this branch just keeps
        // polling _GetIsAllPersona.
        if (!_isActive && !_isComplete && !Reference.gui.IsActivatePage("ElevatorControlsScreen"))
        {
            if (_isAllPersona)
            {
                if(_isNeedNetPusle)
                {
                    touchable.NetPulse(new object[]{_levelToGo});
                    _isNeedNetPusle = false;
                }

                // _t moves toward 1 by deltaTime / 3 per frame, so the car reaches _end after
                // three seconds; it is then marked complete and the next level is loaded after the
                // loading screen shows.
                _t = Mathf.Clamp01(_t + Time.deltaTime / _TIME);
                if (_t < 1.0f)
                {
                    _Anim(_t);
                }
                else 
                {
                    _isComplete = true;
                    LoadingScreen.Show();
                    Reference.gui.GapInvoke(GapLoad);
                }
            }
            else
            {
                _isAllPersona = _GetIsAllPersona();
            }
        }

        if (_isActiveEventOnScreenEnter)
        {
            // Checks the elevator's screen-space position against the camera's screen rect; only
            // the first hit is handled.
            bool isElevatorFit = Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(_transform.position));
            if (isElevatorFit)
            {
                _isActiveEventOnScreenEnter = false;
                Reference.level.OnEndPlaceEvent();
                OnScreenEnter();
            }
        }
        
    }

    private void ManagePreyZone()
    {
      if(!_isActivePreyZone)
       return;
       
       // A persona within _PLACE_SIZE of the zone centre is captured and the centre shifts 50
       // toward the elevator. For example, with the offset at 445 and a persona 300 units right of
       // the elevator, |300 - 445| = 145 < 280, so it is captured and the offset becomes 395.
       foreach(Persona pers in Persona.instCounter)
       {
          if(pers.state != Persona.State.FORCE_WAIT)
          {
            if(Mathf.Abs
                (
                 pers.transform.position.x-(transform.position.x+_preyZoneOffset)
                ) < _PLACE_SIZE
              )
            {
                pers.state = Persona.State.FORCE_WAIT;
                pers.emotion = Persona.Emotion.PREY;
                _preyZoneOffset=Mathf.Clamp(_preyZoneOffset - _PREY_ZONE_STEP,0,float.MaxValue);
            }
          } 
          
          // Hidden personas are frozen as well, wherever they are.
          if(pers.state != Persona.State.FORCE_WAIT && pers.stateVisible==Persona.StateVisible.HIDE)
          {
            
            pers.state = Persona.State.FORCE_WAIT;
            pers.emotion = Persona.Emotion.PREY;
          }
       }
         // Only the owner schedules the automatic continue, and the IsInvoking check keeps it from
         // being queued again on every frame.
         if (_isActive && touchable.isMine && !IsInvoking("_WaitSkipActivate") && _GetIsAllPersona())
                {
                    Invoke("_WaitSkipActivate", _TIME_SKIP_ACTIVATE);
                }   
    }
  
    private bool _GetIsAllPersona()
    {
        // Gathers the visible persona transforms, reading PersonaNetworkProxy in network mode and
        // Persona otherwise. The result is false when none are visible, so an empty level never
        // counts as all inside.
        Transform[] persone = null;
        if (Reference.net.isSelectNetwork)
        {
            persone = BridgeNetworkManager.GetTransformPersones().Where(p => p.GetComponent<PersonaNetworkProxy>().stateVisible == Persona.StateVisible.SHOW).ToArray();
        }
        else
        {
            persone = BridgeNetworkManager.GetTransformPersones().Where(p => p.GetComponent<Persona>().stateVisible == Persona.StateVisible.SHOW).ToArray();
        }

        return persone.Length > 0 && persone.All(p => 
            Mathf.Abs(p.position.x-(transform.position.x+_preyZoneOffset))
            < _PLACE_SIZE
        );
    }
    private void GapLoad()
    {
        BridgeNetworkManager.LoadNext(_levelToGo);
    }

    private void OnScreenEnter()
    {
        Reference.level.isCanSpawnNewPersona = false;
        Reference.cameraFollow.isUseDeltaSnapScreen = false;
    }

    private void _Anim(float t)
    {
        _move.localPosition =  Vector3.Lerp(_start, _end, t);
    }

    public Transform move
    {
        get { return _move; }
    }

    public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
        // Opens the controls screen and marks the elevator inactive at once. The callback then
        // sets _isActive from the player's choice. If the player continues, _WaitSkipActivate runs
        // and releases the personas. If not, _isActive stays false, so _WaitSkipActivate does
        // nothing, and the stored _levelToGo lets Update start the departure.
        if( isThisPlayer && _isActive && !Reference.gui.IsActivatePage("ElevatorControlsScreen") )
        {
            ElevatorControlsScreen.Create("GameScreen", () => 
            {
                _isActive = ElevatorControlsScreen.ContinueThisLevel;
                _WaitSkipActivate();

                if(!ElevatorControlsScreen.ContinueThisLevel)
                {
                    Reference.mess.Send(GameEvent.ELEVATOR_USED, new MessageEvent(this));
                    _levelToGo = ElevatorControlsScreen.LevelToGo;
                }
            });
            _isActive = false;
            SetButton(Touchable.ButtonState.DOWN, _isActive);
            Reference.net.ActivateEndPlace();
        }
    }
    public override void OnTouchFinish(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
    {
        if (isThisPlayer)
        {
            // The button is released in the up state, with the flag inverted from _isActive.
            SetButton(Touchable.ButtonState.UP, !_isActive);
        }
    }
    public override void OnNetPulse(object[] data)
    {
        // A payload carries the level name chosen on another client and mirrors that choice here.
        // No payload means the other client continued the level.
        if (data != null && data.Length > 0) 
        {
            _isActive = false;
            _isNeedNetPusle = false;
            _levelToGo = data[0] as string;
            Reference.mess.Send(GameEvent.ELEVATOR_USED, new MessageEvent(this));
        }
        else
        {
            _WaitSkipActivate();
        }
    }
}
