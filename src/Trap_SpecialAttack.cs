/*
 * Runs a timed wave attack once the walkers pass the trap. When the average X of all Persona
 * instances crosses the trap's X, the trap activates, freezes non-drone walkers in a scared wait
 * and sends START_ATTACK_SPECIAL. On the network master, _Tick spawns one random prefab around the
 * camera view and re-invokes itself until _countMax spawns are done. It then waits until no live
 * enemy of its type remains before _OnEnd restores the walkers, awards experience and sends "M" so
 * that other peers finish too. A static list of enabled instances backs the class-wide queries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Trap_SpecialAttack : MonoBehaviourTime 
{
	public static bool isActiveAttack = false;
	/// <summary>
	/// Instances join in OnEnable and leave in OnDisable, so the static queries below see only
	/// enabled attacks.
	/// </summary>
	private static List<Trap_SpecialAttack> _instCounter = new List<Trap_SpecialAttack>();

	public enum TypeAttack
	{
		MUTANT = 0,
		DRON = 1,
		/// <summary>
		/// SPECIAL has the same value as MUTANT, so comparisons treat the two as one type.
		/// </summary>
		SPECIAL = MUTANT
	}

	private const float _TIME_TO_END = 1;

	private Sounds _sounds;
	public Sounds sounds
	{
		get
		{
			if (_sounds == null)
			{
				_sounds = GetComponent<Sounds> ();
			}
			return _sounds;
		}
	}

	public static List<Trap_SpecialAttack> instCounter
	{
		get
		{
			return _instCounter;
		}
	}
	public static bool isCreate
	{
		get
		{
			return _instCounter.Count > 0;
		}
	}
	public static bool isHaveSomeToSpawnOrAttack
	{
		get
		{
			// True while an attack runs or while any enabled instance still has spawns left to
			// make.
			return isActiveAttack || _instCounter.Any(p => p._count < p._countMax);
		}
	}
	public static bool isHaveMutantToSpawn
	{
		get
		{
			return _instCounter.Any(p => p.type == TypeAttack.MUTANT && p._count < p._countMax);
		}
	}
	public static bool isHaveDronToSpawn
	{
		get
		{				
			return _instCounter.Any(p => p.type == TypeAttack.DRON  && p._count < p._countMax);
		}
	}
	public static TypeAttack GetFirstTypeAttack ()
	{
		return _instCounter.Count == 0 ? TypeAttack.MUTANT : _instCounter.First().type;
	}

	public TypeAttack type;
	public float expaPerOne;
	public GameObject[] spawnPrefabs;
	public float maxInterval = 2;
	public float minInterval = 1;
	private float interval;
	public float intervalIncrement;
	public float quantityMultiplier = 1;

	void OnEnable ()
	{
		if (!_instCounter.Contains(this))
			_instCounter.Add(this);

		interval = maxInterval;

		sounds.Play("AlarmSound", AudioOption.ONLY_ONE);

		Reference.net.Listen ("M", _OnEndFromNet);
	}
	void OnDisable ()
	{
	    _instCounter.Remove(this);

	    if (Reference.net != null)
	    {
	        Reference.net.Remove("M", _OnEndFromNet);
	    }
	}

	private CameraFollow _cameraFollow;
	void OnAwake ()
	{	
		_cameraFollow = Reference.cameraFollow;
	}

	private bool _isAlreadyFinish;
	private bool _isActive;
	private int _count;
	private int _countMax;
	void OnSpawn ()
	{
		_isActive = false;

		_count = 0;
		_timeToEnd = 0;
		// The spawn count scales with level difficulty: a factor of 2.4 times a multiplier of 1.5
		// gives 3.6, which rounds to 4, and the result is kept within 1 to 100.
		_countMax = Mathf.Clamp(Mathf.RoundToInt(Reference.level.difficultFactor * quantityMultiplier), 1, 100);

		_isAlreadyFinish = false;

		if (type == TypeAttack.MUTANT)
		{			
			PopupMessagesManager.Create("MutantAttackMessage");
		}
		else if (type == TypeAttack.DRON)
		{
			PopupMessagesManager.Create("DronAttackMessage");
		}
	}

	void OnUpdate ()
	{
		if (_isAlreadyFinish)
			return;

		if (!_isActive)
		{
			if (Persona.instCounter.Count > 0)
			{
				// Activation waits until the mean X of all walkers passes the trap, not merely the
				// leading one.
				float posX = Persona.instCounter.Sum (p => p.transform.position.x) / Persona.instCounter.Count;
				if (posX > transform.position.x)
				{
					_isActive = true;					
					_Tick ();
										
					if (type != TypeAttack.DRON)
					{
						foreach (Persona inst in Persona.instCounter)
						{
							inst.state = Persona.State.FORCE_WAIT;
							inst.emotion = Persona.Emotion.SCARED;
						}
					}					

					Reference.cameraFollow.isUseDeltaSnapScreen = false;
					isActiveAttack = true;

					Reference.mess.Send (GameEvent.START_ATTACK_SPECIAL, new MessageEvent ("type", type));
				}
			}
		}

		if (_isEnd)
			_TickEnd ();
	}

	void _Tick ()
	{
		if (Reference.net.isMaster)
		{
			int yOffset = 50;
			int yOffsetSecondTier = 420;

			// Spawn bands are measured from the visible world rect: with a width of 1600, side
			// spawns land 100 to 400 units in from either edge.
			Rect wOffset = _cameraFollow.rectWorldOffset;
			float xSpawnMax = wOffset.size.x / 4f;
			float xSpawnMin = wOffset.size.x / 16f;			

			GameObject prefab = spawnPrefabs [Random.Range (0, spawnPrefabs.Length)];
			// Ищем компонент со специальной атакой
			bool dronAttack = prefab.GetComponent<Trap_28_Dron> () != null;
			bool climbMonsterAttack = prefab.GetComponent<Trap_19_RunMonster> () != null;

			Vector3 posOffset = prefab.GetComponent<Trap_23_Crab> () == null ? Vector3.zero : new Vector3 (0, 200, 0);

			bool inited = false;
			bool frontClimb = false;
			Vector3 pos = Vector3.zero;

			if (dronAttack)
			{
				// Дроны выпадают с верхней стороны
				if (Random.value > 0.5f)
				{
					// Drones appear either 200 units beyond a side edge within the top 30% of the
					// view, or 100 units above the top edge at 30% or 70% of its width.
					pos = new Vector3 (Random.value > 0.5f ? wOffset.xMin - 200 : wOffset.xMax + 200, 
						Random.Range(wOffset.yMax * 0.7f, wOffset.yMax), 0);
				}
				else
				{
					// Считаем центр
					if (Random.value > 0.5f)
					{
						pos = new Vector3 (Mathf.Lerp(wOffset.xMin, wOffset.xMax, 0.3f), wOffset.yMax + 100, 0);
					}
					else
					{
						pos = new Vector3 (Mathf.Lerp(wOffset.xMin, wOffset.xMax, 0.7f), wOffset.yMax + 100, 0);
					}
				}
			}
			// Иногда мутанты вылазят
			else if (Random.value > 0.5f || !climbMonsterAttack)
			{
				if (Random.value > 0.5f)
				{
					// Other spawns drop from 50 units above the top edge, in a band near the left
					// or right side.
					pos = new Vector3 (Random.Range (wOffset.xMin + xSpawnMin, wOffset.xMin + xSpawnMax), 
										wOffset.yMax + yOffset, 0) + posOffset;
				}
				else
				{
					pos = new Vector3 (Random.Range (wOffset.xMax - xSpawnMax, wOffset.xMax - xSpawnMin),
										wOffset.yMax + yOffset, 0) + posOffset;
				}
			}
			else
			{
				inited = true;
				// Climbing monsters take this branch half the time. They rise from 420 units below
				// the view's bottom edge and climb in front or behind at random.
				float posX = Random.value > 0.5f ? Random.Range(wOffset.xMin, wOffset.xMin + xSpawnMax) : Random.Range(wOffset.xMax - xSpawnMax, wOffset.xMax);
				pos = new Vector3 (posX, wOffset.yMin - yOffsetSecondTier, 0) + posOffset;
				frontClimb = Random.value > 0.5f;
			}

			bool lookRight = pos.x > _cameraFollow.transform.position.x;
			// The spawn argument packs lookRight as 1, inited as 2 and frontClimb as 4, plus a
			// constant 8; a right-looking front climber gets 1+2+4+8 = 15.
			GameObject inst = Reference.gen.CreateCustom (prefab, pos, 
				new object[] { (lookRight ? 1 : 0) + (inited ? 2 : 0) + (frontClimb ? 4 : 0) + 8 });
				
			if (inited)
			{
				if (frontClimb)
				{
					inst.SendMessage ("OnClimbFront", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					inst.SendMessage ("OnClimbBack", SendMessageOptions.DontRequireReceiver);
				}
			}

			if (lookRight)
			{
				inst.SendMessage ("OnRunBackward", SendMessageOptions.DontRequireReceiver);
			}
			inst.SendMessage ("OnMutantAttack", SendMessageOptions.DontRequireReceiver);

			_count++;
			if (_count < _countMax)
			{
				// The delay changes by intervalIncrement only while it is at or above minInterval.
				// With 2, an increment of -0.3 and a minimum of 1, it goes 1.7, 1.4, 1.1, 0.8 and
				// then stays at 0.8.
				if (interval >= minInterval) {
					interval += intervalIncrement;
				}
				Invoke ("_Tick", interval);
			}
			else
			{
				// Spawning is finished; from here OnUpdate calls _TickEnd every frame until this
				// flag is cleared.
				_isEnd = true;
			}			
		}
	}

	private bool _isEnd;
	private float _timeToEnd;
	void _TickEnd ()		
	{
		if ((type == TypeAttack.MUTANT && !LevelManager.isLiveMutantOnScreen) ||
			(type == TypeAttack.DRON && !LevelManager.isLiveDronOnScreen))
		{
			// The screen must stay clear of live enemies of this type for more than _TIME_TO_END
			// seconds in a row; any live enemy resets the timer.
			if (_timeToEnd > _TIME_TO_END)
			{
				_isEnd = false;
				_OnEnd ();
			}
			else
			{
				_timeToEnd += Time.deltaTime;
			}
		}
		else
		{
			_timeToEnd = 0;
		}
	}

	void _OnEnd ()
	{
		_isAlreadyFinish = true;
				
		if (type == TypeAttack.MUTANT)
		{
			foreach (Persona inst in Persona.instCounter)
			{
				inst.state = Persona.State.WAIT;
			}
		}
		else
		{
			foreach (Persona inst in Persona.instCounter)
			{
				inst.state = Persona.State.WALK;
			}
		}

		Reference.cameraFollow.isUseDeltaSnapScreen = true;
		isActiveAttack = false;

		// Schedules _countMax experience grants per walker, starting at 0.5 seconds and spaced 0.2
		// seconds apart; with 3 spawns they land at 0.5, 0.7 and 0.9.
		for (int i = 0; i < _countMax; i++) {
			foreach(Persona persona in Persona.instCounter) {
				Invoke(() => _AddExpa(persona), 0.5f + i * 0.2f);
			}
		}

		sounds.Play("Success", AudioOption.NONE);
			
		// Peers that receive this run _OnEndFromNet, which ends their attack only if it is active
		// and not already finished.
		Reference.net.SendOther ("M", true);

		if (type == TypeAttack.DRON)
		{			
			Reference.poolObject.Despawn(gameObject);
		}

		Reference.mess.Send (GameEvent.COMPLETE_ATTACK_SPECIAL, new MessageEvent ("type", type));			
	}

	void _AddExpa (Persona target)
	{
		if (target != null && target.gameObject.activeSelf)
		{
			target.OnExpa ();

			Reference.mess.Send (GameEvent.EXPA, new MessageEvent ("expa", expaPerOne, "target", target.transform));
		}
	}

	void _OnEndFromNet (object[] args)
	{
		if (!_isAlreadyFinish && _isActive)
			_OnEnd ();
	}
}
