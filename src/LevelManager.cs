/*
 * Runs one level's rules. Distance generated by the floor stream is turned into a rising
 * difficulty factor and a capped biomass counter. Bonuses are handled by name: TryUseManualItem
 * checks the price and charges biomass, TryUseItem applies effects, and timed bonuses wait in the
 * storage's activeTimeBonus list, which OnUpdate counts down and ends through
 * TryDeactivateTimeItem. Pause and slow motion share Time.timeScale, and losing every persona
 * schedules FinishLevel after a delay. OnStart must fetch the floor stream before
 * RefreshDifficultAndBiomassaCounter can run, and a final section covers weapon choice, ammunition
 * spending and ammunition drops from killed monsters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[System.Serializable]
public class LevelManager: MonoBehaviourExtension
										   
{
	/// <summary>
	/// Turns generated floor distance into the stored distance statistic, e.g. 1000 units add 3.9.
	/// </summary>
	private const double DISTANCE_FACTOR = 0.0039;
	/// <summary>
	/// Cap applied only when distance is added; the record and difficulty-drop bonuses are added
	/// without it and can push the counter higher.
	/// </summary>
	private const float BIOMASSA_COUNTER_TIME_MAX = 1000f;
	private const float DIFFICULT_FACTOR_MAX = 11f;
	/// <summary>
	/// Value the factor falls back to, plus difficultAdditive, after passing its maximum; also the
	/// offset in difficultFactorThreshold_1m.
	/// </summary>
	private const float DIFFICULT_THRESHOLD_0 = 8f;
	private const float DIFFICULT_BIOMASSA_BONUS = 60f;
	private const float RECORD_BIOMASSA_BONUS = 60f;
	public const float TIME_SCALE_SMOOTH_TIME = 0.5f; //Сглаживание для Slow Time
	private const float DISTANCE_ATTACK_FIST = 300f; //Дистанция для достижения рукопашной
	public const float FAIL_TIME = 6f; //Время через которое вызывается провал уровня
	private const float QUICK_SCROLL_FACTOR = 20f;
	private const float DIFFICULT_ADDITIVE_MAX = 10f;
	private const float SPAWN_PERSONA_START_IMPULSE = 350f;
	
	public SpawnEffect effectExpa;
	public SpawnEffect effectLevelup;
	public SpawnEffect effectCurePersona;
	public SpawnEffect effectShield;
	public PoolObject plExpaZone;
	/// <summary>
	/// Backing store for difficultFactor in thousandths: 1.5 is stored as 1500, and the setter
	/// truncates anything finer than 0.001.
	/// </summary>
	public long difficultFactorL; //В тысячах
	public float difficultAdditive;
	public long biomassaCounterTimeL; //В тысячах в количестве секунд жизни
	public GameObject backgroundFill;
	public GameObject tutorialPrefab;
	
	private bool _isAutoCollectBiomassa;
	private bool _isMorphMonster;
	private Sounds _sounds;
	private bool _isPause;
	private bool _isTimeSlow;
	/// <summary>
	/// Mask of the Jump and JumpClimb layers, set in _Init; AddPersona raycasts only against these
	/// layers.
	/// </summary>
	private int _layer; //Слой для проверки, может ли человечек встать
	private bool _isLevelStart;
	/// <summary>
	/// Bonuses whose time is driven by their own updateCallback; while an addClone entry is here,
	/// buying a clone does not raise its price.
	/// </summary>
	private List<StorageProperty.ItemTimeDetail> _modificateTimeBonus;
	private FloorNetStreamGeneration _floor;
	/// <summary>
	/// Floor distance already counted, so each refresh processes only the newly generated part.
	/// </summary>
	private long _distanceGenerationLast;
	
	public float baseBiomassaPerDistance = 1f; //Множитель прироста биомассы
	public float difficultSpeedUp = 0.01f; //Ускорение размера сложности за пройденые метры
	public float affectCloneLevelDifficult = 0.3f; //Множитель сложности в зависимсти от уровней ботов

	/// <summary>
	/// Stays 1 normally; the fly bonus sets it to QUICK_SCROLL_FACTOR and TryDeactivateTimeItem
	/// puts it back, and isQuickScroll is true whenever it differs from 1.
	/// </summary>
	private float _quickScrollFactor = 1f;
	private float _expaFactor = 1f; //Множьтель баллов опыта

	//Можно ли завершить уровень
	public void FinishLevel()
	{
		// Acts only while time runs (slow motion counts, pause does not), no persona is left and
		// the game screen is shown; otherwise the call does nothing.
		if (Time.timeScale > 0f && isNeedFinishLevel && Reference.gui.IsActivatePage("GameScreen"))
		{
			CancelInvoke();
			
			Reference.app.LoadFinish();
			Reference.mess.Send(GameEvent.GAME_FINISH);
		}
	}
	
	/// <summary>
	/// Факторы сложности игры
	/// </summary>
	public float difficultFactor
	{
		get { return (float)(difficultFactorL / 1000d); }
		set { difficultFactorL = (long)(value * 1000f); }
	}
	
	public float biomassaCounterTime
	{
		get { return (float)(biomassaCounterTimeL / 1000d); }
		set { biomassaCounterTimeL = (long)(value * 1000f); }
	}
	
	//Нет ни одного персонажа после проигрыша
	public bool isNeedFinishLevel 
	{
		get { return Persona.instCounter.Count == 0; }		
	}	
	/// <summary>
	/// Уровень сложности lvl-12
	/// </summary>
	public float difficultFactorThreshold_1m
	{
		// Maps the factor onto a scale starting at 1: a factor of 10 gives 10 - 8 + 1 = 3,
		// anything at or below 8 gives 1, and the top is 11 plus difficultAdditive.
		get { return Mathf.Clamp(difficultFactor - DIFFICULT_THRESHOLD_0 + 1f, 
									1f, DIFFICULT_FACTOR_MAX + difficultAdditive); }
	}
	
	public bool isAutoCollectBiomassa
	{
		get { return _isAutoCollectBiomassa; }
	}
	
	public bool isQuickScroll
	{
		get { return _quickScrollFactor != 1f; }
	}
	
	public float quickScrollFactor
	{
		get { return _quickScrollFactor; }
	}

	/// <summary>
	/// Added without the 1000 cap that RefreshDifficultAndBiomassaCounter applies.
	/// </summary>
	public void AddRecordBonus()
	{
		biomassaCounterTime += RECORD_BIOMASSA_BONUS;
	}
	public void DestroyMonster()
	{
		Reference.achievement.IncAchievement("groupMutantKiller", 1);
	}
	
	public void TryMorphMonster(Vector3 target) 
	{
		// Set only by the monster bonus in TryUseItem and never cleared in this class; the spawned
		// persona uses the addClone prefab and starts in WAIT.
		if(_isMorphMonster)
		{
			StorageProperty.ItemDetail item = Reference.storage.GetGameItemDetail("addClone");
			Persona persona = item.prefab.GetComponent<Persona>().Spawn(target, Quaternion.identity).GetComponent<Persona>();
			persona.state = Persona.State.WAIT;
		}		
	}
	
	/// <summary>
	/// Null items and items not flagged for manual activation are ignored.
	/// </summary>
	public void TryEnableForManualActivateItem(StorageProperty.ItemDetail item)
	{
		if(item != null && item.isManualActivate){
			item.isGameEnable = true;
		}
	}
	
	
	/// <summary>
	/// Applies the effect at once, then, unless isAlways, registers it as timed: a new entry gets
	/// the item's time, while an existing one is restarted at the full time rather than extended.
	/// </summary>
	public void TryUseTimeItem(string name, bool isAlways = false)
	{
		TryUseItem(name);
		
		if(!isAlways)
		{
			// First throws if no game item has this name.
			StorageProperty.ItemDetail item = Reference.storage.gameItems.First(x => x.name == name);
			if(item.time > 0f)
			{
				StorageProperty.ItemTimeDetail itemTime = Reference.storage.activeTimeBonus.FirstOrDefault(x => x.item.name == name);
				
				if(itemTime == null)
				{
					Reference.storage.activeTimeBonus.Add(new StorageProperty.ItemTimeDetail(item));
				}
				else
				{
					itemTime.time = item.time;
				}
				
				Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(item));
			}
		}
	}
	
	public void TryDeactivateTimeItem(string name)
	{
		// Only magnet and fly have anything to undo here; for any other name only the refresh
		// message is sent.
		switch(name)
		{
		case "magnet":
			_isAutoCollectBiomassa = false;
			break;
		case "fly":
			_quickScrollFactor = 1f;
			Persona.instCounter.ForEach(x => x.OnBoostFlyEnd());
			break;
		}
		
		Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(Reference.storage.gameItems.First(x => x.name == name)));
	}
	
	
	//Проверка, можно ли запустить активный бонус
	public bool TryUseManualItem(string name, bool isFree = false)
	{	
		bool isUse = false;
		StorageProperty.ItemDetail itemDetail = Reference.storage.GetGameItemDetail(name);
		// isFree skips both the price check and the charge; otherwise fullCost must not exceed
		// current biomass, and a shortfall pauses the level and shows the top-up offer.
		if(isFree || itemDetail.fullCost <= Reference.storage.biomassa)
		{
			switch(name)
			{
			case "addClone":
				//Запуск обьекта "Клон-дублер" в место пересечения всех луечей Raycast, начинающихся в камере в точке (x, y+половина высоты)
				//По направлению луча (0,-1,0) (сверху вниз)
				//Выбирать ближайшую епоруку
					if(AddPersona(itemDetail))
					{
						isUse = _PayItemUse(itemDetail, isFree);
						#region Если товар с эффектом от биомассы
						// With no addClone entry in _modificateTimeBonus, each bought clone raises
						// costFactor by one and the item list is refreshed.
						if(!_modificateTimeBonus.Any(x => x.item.name == itemDetail.name))
						{
							itemDetail.costFactor++;
							Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(itemDetail));
						#endregion
						}
					}
				break;
			case "health": //Восстановление жизни всем
				// Charged only when something changes: if nobody needs healing, or difficulty is
				// already at 1, isUse stays false and no biomass is spent.
				if(PersonaCureAll())
				{
					isUse = _PayItemUse(itemDetail, isFree);					
				}
				break;
			case "coolDown": //Сброс уровня сложности
				if(SetDownDifficult())
				{
					isUse = _PayItemUse(itemDetail, isFree);					
				}
				break;
			case "defence":
				// Unlike the other cases, defence is charged unconditionally, with a shield effect
				// attached to each persona present.
				Reference.mess.Send(GameEvent.SHIELD_ACTIVE);
				foreach (Persona persona in Persona.instCounter)
				{
					effectShield.Spawn(persona.transform.position, Quaternion.identity).SendMessage("OnSetTransform", persona.transform);
				}
				isUse = _PayItemUse(itemDetail, isFree);
				break;
			case "fist":
			case "bomb":
			case "gun":
				// Ammunition tops up by 3 only while at most 6 remain, so the stock peaks at 9; at
				// 7 or more the purchase is refused and nothing is charged.
				if(itemDetail.amount <= 6)
				{
					itemDetail.amount += 3;
					Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(itemDetail));
					isUse = _PayItemUse(itemDetail, isFree);
				}
				break;
			}
		}
		else //Показ предложения докупки
		{
			// Time stops before the offer appears; two of its three callbacks resume play and the
			// other does nothing.
			Pause();
			NotBiomassMessageScreen.Create("GameScreen",
					() => Play(),
					() => {},
					() => Play());
		}
		return isUse;
	}
	
	// Использование пассивного активного бонуса
	public void TryUseItem(string name)
	{
		// Effects stack on repeated calls: bioPlus multiplies by 1.25 each time (two uses give
		// 1.5625), and sale cuts the clone price by a quarter each time, e.g. 100 becomes 75, then
		// 56.
		switch(name)
		{
		case "health": //Восстановление жизни всем
			PersonaCureAll();
			break;
		case "magnet": //Притяжение биомассы
			_isAutoCollectBiomassa = true;
			break;
		case "monster": //Появление монстра в игре
			_isMorphMonster = true;
			break;
		case "bioPlus": //У жизни больше биомассы
			baseBiomassaPerDistance *= 1.25f;
			break;
		case "sale": //Новый клон дублер стоит дешевле
			// Single throws unless exactly one game item is named addClone.
			StorageProperty.ItemDetail addClone = Reference.storage.gameItems.Single(p => p.name == "addClone");
			addClone.cost = Mathf.RoundToInt(addClone.cost * 0.75f);
			break;
		case "xp": //За прохождение препятсвий бонусный опыт
			_expaFactor = 1.1f;
			break;
		case "fly": //Бег в 20 раз быстрее чем обычно
			_quickScrollFactor = QUICK_SCROLL_FACTOR;
			Persona.instCounter.ForEach(x => x.OnBoostFlyBegin());
			break;
		}
	}
	
	public void TryAltUseItem(string name, Transform from, Transform to, bool isDecorate = false)
	{
		StorageProperty.ItemDetail itemDetail = Reference.storage.GetGameItemDetail(name);
		switch(name)
		{
		case "bomb":
			// With isDecorate the throw needs and spends one unit of ammunition and is forwarded
			// to the network; without it the throw is free and not forwarded.
			if((isDecorate && itemDetail.amount > 0) || !isDecorate)
			{
				GameObject go = Reference.poolObject.Spawn(itemDetail.prefab, from.position);
				go.SendMessage("SetTarget", new object[] {from, to, isDecorate});
				go.SendMessage("SetSound", sounds.GetSound("WeaponBombHit"));
				from.SendMessage("OnThrowBomb");
				
				if(isDecorate)
				{
					itemDetail.amount--;
					Reference.network.TryAltUseItem(name, from, to);
					Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(itemDetail));
				}
			}
			
			break;
		case "gun":
			if((isDecorate && itemDetail.amount > 0) || !isDecorate)
			{
				GameObject goGun = Reference.poolObject.Spawn(itemDetail.prefab, from.position);
				goGun.transform.position = from.position;
				goGun.transform.localRotation = Quaternion.identity;
				// Aims 140 units above the target and launches at speed 1000 along that direction,
				// flattened to 2D.
				goGun.rigidbody2D.velocity = (to.position + new Vector3(0f, 140f) - from.position).To2().normalized * 1000f;
				FlyBall flyBall = goGun.GetComponent<FlyBall>();
				flyBall.soundHit = sounds.GetSound("WeaponGunHit");
				// The shooter is excluded from both the ball's hits and its damage zone.
				flyBall.AddIgnores(from);
				goGun.GetComponent<DamageZoneMonster>().AddIgnores(from);
				from.SendMessage("OnAttackGun");
				
				if(isDecorate)
				{
					itemDetail.amount--;
					Reference.network.TryAltUseItem(name, from, to);
					Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(itemDetail));
				}
			}
			break;
		case "fist":
			// Fist ignores isDecorate: it always needs the target closer than DISTANCE_ATTACK_FIST
			// and ammunition, and is always forwarded to the network.
			if((from.position - to.position).magnitude < DISTANCE_ATTACK_FIST && itemDetail.amount > 0)
			{
				itemDetail.amount--;
				Reference.network.TryAltUseItem(name, from, to);
				Reference.mess.Send(GameEvent.REFRESH_ITEM_LIST, new MessageEvent(itemDetail));
				from.SendMessage("OnAttackFist");
				to.SendMessage("OnDamageFist", 1f);

			}
			break;
		}
		
	}
	
	/// <summary>
	/// Уменьшить сложность полностью
	/// </summary>
	/// <returns></returns>
	public bool SetDownDifficult()
	{
		// Resets to 1 only when above 1, so a use at minimum difficulty returns false and
		// TryUseManualItem charges nothing.
		if(difficultFactor > 1f)
		{
			difficultFactor = 1f;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Полное обновление любого бойца
	/// </summary>
	/// <returns></returns>
	public bool PersonaCureAll()
	{
		// Heals every persona, healthy ones included, as soon as any one lacks life or
		// regeneration; returns false when all are full.
		if (Persona.instCounter.Any(p => p.life < p.lifeMax || p.regenLife < p.regenLifeMax))
		{
			foreach (var item in Persona.instCounter)
			{
				item.RestoreLife();
				GameObject go = effectCurePersona.Spawn(item.transform.position, Quaternion.identity);
				go.SendMessage("OnSetTransform", item.transform);
			}
			sounds.Play("CureAll");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Spawns at a given point in RUN state, unlike the item overload, which raycasts for a spot
	/// and uses FALL; both leave the state unset during quick scroll and always return true.
	/// </summary>
	public bool AddPersona(GameObject prefab, Vector2 position)
	{
		Persona persona = prefab.GetComponent<Persona>().Spawn(position, Quaternion.identity).GetComponent<Persona>();
		if(!isQuickScroll)
		{
			persona.state = Persona.State.RUN; //Без этого будет падать
		}
		persona.OnAddForce(new Vector3(SPAWN_PERSONA_START_IMPULSE, 0f, 0f));
		sounds.Play("AddClone");
		return true;
	}
	
	public bool AddPersona(StorageProperty.ItemDetail itemDetail)
	{
		// Casts straight down from the top edge of the camera view and takes the nearest hit on
		// the Jump and JumpClimb layers.
		Vector3 start = Reference.cameraFollow.transform.position + new Vector3(0f, Reference.cameraFollow.rectWorldAbs.height / 2f);
		RaycastHit2D cast = Physics2D.RaycastAll(start,
		                    		new Vector2(0f, -1f), float.PositiveInfinity , _layer).OrderBy(p => p.distance).FirstOrDefault();

		//Если ни с чем не столкнулись, то создать просто вверху
		Vector3 newPos;
		if(cast.collider != null)
		{
			// Places the clone 300 units above the surface hit; with no hit it goes 50 units above
			// the top of the view.
			newPos = cast.point + new Vector2(0f, DISTANCE_ATTACK_FIST);
		}
		else
		{
			newPos = Reference.cameraFollow.transform.position + new Vector3(0, Reference.cameraFollow.rectWorldAbs.height / 2f) + new Vector3(0, 50); 
		}

		Persona persona = itemDetail.prefab.GetComponent<Persona>().Spawn(newPos, Quaternion.identity).GetComponent<Persona>();
		
		if(!isQuickScroll)
		{
			persona.state = Persona.State.FALL; //Без этого будет падать
		}
		persona.OnAddForce(new Vector3(SPAWN_PERSONA_START_IMPULSE, 0f, 0f));
		sounds.Play("AddClone");
		// Each new clone arrives with a shield effect following it and an active shield.
		effectShield.Spawn(persona.transform.position, Quaternion.identity).SendMessage("OnSetTransform", persona.transform);
		persona.ShieldActive();
		return true;
	}
	
	private bool _CastPlace(out RaycastHit cast, Rect camPos)
	{
		// Casts down from the centre of the given rectangle, against every layer except Persona.
		return Physics.Raycast(new Vector3(camPos.x + camPos.width / 2f, camPos.y + camPos.height / 2f, 0f),
				new Vector3(0f, -1f, 0f), out cast, float.PositiveInfinity, ~(1 << LayerMask.NameToLayer("Persona")));
	}
	
	public void SlowTime()
	{
		// While paused the request is only recorded, so Play can reapply it; timeScale stays 0.
		if(!_isPause)
		{
			Time.timeScale = 0.1f;
		}
		_isTimeSlow = true;
	}
	
	public void UnSlowTime()
	{
		// While paused only the flag is cleared, so Play resumes at full speed.
		if(!_isPause)
		{
			Time.timeScale = 1f;
		}
		_isTimeSlow = false;
	}
	
	/// <summary>
	/// Поставить паузу на уровень
	/// </summary>
	public void Pause()
	{
		_isPause = true;
		Time.timeScale = 0f;
	}
	
	/// <summary>
	/// Запустить уровень
	/// </summary>
	public void Play()
	{
		_isPause = false;
		Time.timeScale = 1f;
		// Resumes at 0.1 rather than 1 when slow motion was requested before or during the pause.
		if(_isTimeSlow)
		{
			SlowTime();
		}
	}
	
	public bool isPause
	{
		get { return _isPause; }
	}
	
	public bool isPlay
	{
		get { return !_isPause; }
	}
	
	public float biomassaPerDistance
	{
		// Scales with difficulty: a base of 1 at factor 3 gives 3 biomass per distance unit.
		get { return baseBiomassaPerDistance * difficultFactor; }
	}
	
	public void AddExpaPlace(Vector3 position, float expa)
	{
		// The spawned copy gets the expa (the prefab's value would reach only later copies).
		plExpaZone.Spawn(position.ZeroY(), Quaternion.identity).GetComponent<ExpaZone>().expa = expa * _expaFactor;
	}
	
	void OnAwake() {
		Reference.mess.Listen(GameEvent.CLONE_DIE, _CloneDie_Event);
		Reference.mess.Listen(GameEvent.EXPA, _Expa_Event);
		Reference.mess.Listen(GameEvent.START_CAMERA, _StartCamera_Event);
		Reference.mess.Listen(GameEvent.START_GAME, _StartGame_Event);
		Reference.mess.Listen(GameEvent.TRY_OR_PREPARE_GAME_MENU_SWITCH, _SwitchMenuGame_Event);
		
		// Resets the layer mask, biomass counter and experience factor, and replaces the storage's
		// activeTimeBonus with an empty list.
		_Init();
	}
	
	void OnStart() {		
		_floor = Reference.gen.GetStream("Floor") as FloorNetStreamGeneration;
		RefreshDifficultAndBiomassaCounter();
		_isTimeSlow = false;
	}
	
	//Общий пересчет параметров уровня
	public void RefreshDifficultAndBiomassaCounter()
	{
		// Only growth since the last refresh counts: a floor at 1250 after 1000 gives 250, and no
		// growth leaves everything unchanged.
		long distance = (long)_floor.distanceGeneration - _distanceGenerationLast;
		if(distance > 0)
		{
			_distanceGenerationLast = (long)_floor.distanceGeneration;
			
			//Пополняем счетчик биомассы, прогоняя пройденную дистанцию и
			//умножая на биомассу за дистанцию
			biomassaCounterTime = Mathf.Clamp(biomassaCounterTime + distance * biomassaPerDistance,
			                                    float.MinValue, BIOMASSA_COUNTER_TIME_MAX);
			
			//Повышаем уровень сложности на делту дистанции и скорость прироста сложности
			difficultFactor += distance * difficultSpeedUp;
			//Проверяем не больше ли уровень сложности верхней границы
			if(difficultFactor > DIFFICULT_FACTOR_MAX + difficultAdditive)
			{
				difficultFactor = DIFFICULT_THRESHOLD_0 + difficultAdditive;
				biomassaCounterTime += DIFFICULT_BIOMASSA_BONUS;
				difficultAdditive = Mathf.Clamp(difficultAdditive + 1f, 0f, DIFFICULT_ADDITIVE_MAX);
				Reference.mess.Send(GameEvent.DIFFICULT_DOWN);
			}
			// The distance statistic grows only while the level is not paused.
			if(Reference.level.isPlay)
			{
				Reference.storage.distance += distance * DISTANCE_FACTOR;
			}
		}
	}
	
	void OnUpdate() {
		//Проверка, живы ли ботоы в компании или игрок проиграл
		if(isLevelStart && Reference.level.isPlay)
		{
			if(isNeedFinishLevel)
			{
				if(!IsInvoke(FinishLevel))
				{
					Invoke(FinishLevel, FAIL_TIME); //Вызов конца уровня не моментально, чтоб сумел оживить
				}
			}
			else if(IsInvoke(FinishLevel))
			{
				CancelInvoke(FinishLevel);
			}
		}

		//Обновление активных пользовательских бонусов (в основном те которые имеют время жизни)
		var list = Reference.storage.activeTimeBonus;
		// Expiry is checked before the decrement, so an entry ends on the first frame after its
		// time turns negative; i-- keeps the index on the element that moved into the removed
		// slot.
		for (int i = 0; i < list.Count; i++)
		{
			if(list[i].time < 0f)
			{
				TryDeactivateTimeItem(list[i].item.name);
				list.RemoveAt(i--);
			}
			else
			{
				list[i].time -= Time.deltaTime;
			}
		}

		//Изменение времени торгового предмета (те, которые зависят пока от биомассы)
		for (int i = 0; i < _modificateTimeBonus.Count; i++)
		{
			// The callback runs before the expiry check, so it can change the time it is judged
			// by; expired entries are dropped without any deactivation call.
			_modificateTimeBonus[i].updateCallback(_modificateTimeBonus[i]);
			if(_modificateTimeBonus[i].time < 0f)
			{
				_modificateTimeBonus.RemoveAt(i--);
			}
			else
			{
				_modificateTimeBonus[i].time -= Time.deltaTime;
			}
		}
	}
	
	void _Init() 
	{
		_layer = 1 << LayerMask.NameToLayer("Jump") | 1 << LayerMask.NameToLayer("JumpClimb");
		biomassaCounterTime = 0f;
		_expaFactor = 1f;
		Reference.storage.activeTimeBonus = new List<StorageProperty.ItemTimeDetail>();
		_modificateTimeBonus = new List<StorageProperty.ItemTimeDetail>();
	}
	
	//Списывание биомассы
	bool _PayItemUse(StorageProperty.ItemDetail itemDetail, bool isFree = false)
	{
		if(!isFree)
		{
			// Rounds to whole biomass with Unity's round-half-to-even rule, e.g. 12.5 costs 12.
			Reference.storage.biomassa -= Mathf.RoundToInt(itemDetail.fullCost);
		}
		return true;
	}
	
	//Сменилось меню или контекст мультплэера на уровеня ботов
	void _SwitchMenuGame_Event(MessageEvent e)
	{
		float level = Reference.storage.level; //Если игра не сетевая
		// Offline the player's level drives difficulty; in an active network game the highest
		// connection level does, or 0 when there are no connections.
		if(Reference.network.isSelectNetwork && Reference.network.isActivatedNetwork)
		{
			var connects = Reference.network.connects;
			//Если игра сетевая то в множитель идет макс. Уровень сопревника
			level = connects.Length > 0 ? connects.Max(p => p.level) : 0f;
		}
		// Clamped to 1 through DIFFICULT_ADDITIVE_MAX: level 20 × 0.3 gives 6, and level 50 gives
		// 15, clamped to 10.
		difficultFactor = Mathf.Clamp(level * affectCloneLevelDifficult, 1f, DIFFICULT_ADDITIVE_MAX);
	}
	
	void _StartGame_Event(MessageEvent e)
	{
		// Each bonus active at start is first enabled for manual use if flagged, then applied;
		// those bought without a timer get no countdown.
		foreach (var item in Reference.storage.activeBonus)
		{
			TryEnableForManualActivateItem(item);
			TryUseTimeItem(item.name, item.isBuyWithoutTimer);
		}
	}
	
	void _StartCamera_Event(MessageEvent e)
	{
		_isLevelStart = true;
	}
	
	void _Expa_Event(MessageEvent e)
	{
		// The indexer throws if expa or target is missing, and the cast throws unless expa was
		// stored as a boxed float.
		float expa = (float)e["expa"];
		Transform transform = e["target"] as Transform;
		Reference.storage.trapsCompleted++;
		Reference.storage.expa += expa;
		effectExpa.Spawn(transform.position, Quaternion.identity);
		// The animation message waits the reciprocal of the effect's speed, e.g. speed 2 sends it
		// after 0.5 seconds.
		Invoke(() => Reference.mess.Send(GameEvent.EXPA_ANIMATION), 1f / effectExpa.GetComponent<MoveToScreenPosition>().speed);
		
		if(Reference.storage.LevelUp())
		{
			foreach (var item in Persona.instCounter)
			{
				GameObject go = effectLevelup.Spawn(item.transform.position, Quaternion.identity);
				go.SendMessage("OnSetTransform", item.transform);
			}
			
			Reference.mess.Send(GameEvent.LEVELUP);
			
			sounds.Play("LevelUp");
		}
	}
	
	void _CloneDie_Event(MessageEvent e)
	{
		if(Reference.storage != null)
		{
			Reference.storage.clonesDie++; //Проигрыш одного клона
		}
	}
	
	void _ActiveBonusTimeOut_Event(object data)
	{
		TryDeactivateTimeItem(data as string);
	}
	
	public Sounds sounds
	{
		get 
		{ 
			// Looks up the Sounds component on first use and caches it.
			if(_sounds == null)
			{
				_sounds = GetComponent<Sounds>();
			}
			return _sounds;
		}
	}
	
	public bool isLevelStart
	{
		get { return _isLevelStart; }
	}
	#region Weapons, monsters and places
	public GameObject ammunitionPrefab; //Патроны, выпадающие из монстров
	public bool isCanSpawnNewPersona = true;
	public bool isNoFeeZone; //Лифт без оплаты
	public bool useAppodealFloorPrice;
	private const float AUTOMATIC_AMMO_INTERVAL = 0.1f; //Расход патрона у автоматического оружия
	/// <summary>
	/// Static, so the choice is shared by every LevelManager instance and outlives any one of them.
	/// </summary>
	private static StorageProperty.WeaponDetail.Weapon _selectedWeapon;
	private float _automaticAmmoTime;

	public static int mutantCount
	{
		get { return Trap_20_BombWorm.instCounter.Count + Trap_23_Crab.instCounter.Count; }
	}

	public static bool isLiveMutantOnScreen
	{
		get { return mutantCount > 0; }
	}

	public static bool isLiveDronOnScreen
	{
		get { return Trap_28_Dron.instCounter.Count > 0; }
	}

	public bool isAppodealActive
	{
		// 128 is the rewarded video; it is active only when an ad is loaded.
		get { return ZenmeNix.AdsPlugin.Instance != null && ZenmeNix.AdsPlugin.Instance.IsAppodealAdLoaded(128, useAppodealFloorPrice); }
	}

	public StorageProperty.WeaponDetail.Weapon selectedWeapon
	{
		get { return _selectedWeapon; }
	}

	//Оружие выбрано и в нем есть патроны
	public bool isUseWeapon
	{
		// False with no weapon or an empty one, so GetWeaponDamage falls back to bare hands.
		get { return _selectedWeapon != StorageProperty.WeaponDetail.Weapon.NONE && Reference.storage.GetWeaponAmmunition(_selectedWeapon) > 0; }
	}

	public void SelectWeapon(StorageProperty.WeaponDetail.Weapon weapon)
	{
		if(_selectedWeapon != weapon)
		{
			_selectedWeapon = weapon;
			Reference.mess.Send(GameEvent.WEAPON_CHANGE, new MessageEvent(weapon));
		}
	}

	//Следующее оружие по кругу: без оружия, затем купленные
	public void SelectNextWeapon()
	{
		// NONE always comes first, then owned weapons in storage order; e.g. with NONE, A, B, the
		// next after B is NONE.
		List<StorageProperty.WeaponDetail.Weapon> list = new List<StorageProperty.WeaponDetail.Weapon> { StorageProperty.WeaponDetail.Weapon.NONE };
		list.AddRange(Reference.storage.weapons.Select(p => p.weapon).Where(p => p != StorageProperty.WeaponDetail.Weapon.NONE && Reference.storage.GetHaveWeapons(p)));
		// A selection no longer in the list gives IndexOf -1, so the next choice becomes NONE.
		SelectWeapon(list[(list.IndexOf(_selectedWeapon) + 1) % list.Count]);
	}

	/// <summary>
	/// Damage of one touch of a monster. Bare hands hit 1 per tap; a weapon hits with its damage,
	/// per tap for a single-shot weapon and per second of holding for an automatic one, and spends
	/// its ammunition (one per tap, or one every AUTOMATIC_AMMO_INTERVAL of holding).
	/// </summary>
	public float GetWeaponDamage(bool isOnUpdate)
	{
		if(!isUseWeapon)
		{
			return isOnUpdate ? 0f : 1f;
		}
		StorageProperty.WeaponDetail detail = Reference.storage.GetWeaponDetail(_selectedWeapon);
		// A tap with an automatic weapon, or a held touch with a single-shot one, does no damage
		// and spends nothing.
		if(detail == null || detail.isAutomatic != isOnUpdate)
		{
			return 0f;
		}
		bool isSpend = true;
		if(isOnUpdate)
		{
			_automaticAmmoTime += Time.deltaTime;
			// Holding adds frame time and spends one round whenever 0.1 s has built up, carrying
			// the excess: 0.04 s frames spend on the third frame with 0.02 left.
			isSpend = _automaticAmmoTime >= AUTOMATIC_AMMO_INTERVAL;
			if(isSpend)
			{
				_automaticAmmoTime -= AUTOMATIC_AMMO_INTERVAL;
			}
		}
		if(isSpend)
		{
			Reference.storage.AddWeaponAmmunition(_selectedWeapon, -1);
			Reference.mess.Send(GameEvent.WEAPON_SET);
		}
		return detail.damage;
	}

	//Оружие, патроны к которому могут выпасть из монстра
	public StorageProperty.WeaponDetail[] GetAllVarriantsForSpawnAmmunition()
	{
		if(Reference.storage.weapons == null)
		{
			return new StorageProperty.WeaponDetail[0];
		}
		// A weapon qualifies when it is owned and has a positive chargerFromMonster.
		return Reference.storage.weapons.Where(p => p.weapon != StorageProperty.WeaponDetail.Weapon.NONE && p.chargerFromMonster > 0 && Reference.storage.GetHaveWeapons(p.weapon)).ToArray();
	}

	public void DestroyMonster(Vector3 position, int id)
	{
		DestroyMonster();
		_SpawnAmmunition(position, id);
	}

	public void DestroyDron(Vector3 position, int id)
	{
		Reference.achievement.IncAchievement("groupDronKiller", 1);
		_SpawnAmmunition(position, id);
	}

	void _SpawnAmmunition(Vector3 position, int id)
	{
		StorageProperty.WeaponDetail[] details = GetAllVarriantsForSpawnAmmunition();
		// No drop without a prefab or a qualifying weapon; the id picks the weapon, e.g. id -7
		// with three candidates gives 7 % 3 = 1.
		if(ammunitionPrefab != null && details.Length > 0)
		{
			GameObject go = Reference.poolObject.Spawn(ammunitionPrefab, position);
			go.GetComponent<AmmunitionItem>().ExternalInit(details[Mathf.Abs(id) % details.Length]);
		}
	}

	//Сложность как в начале уровня
	public void RestoreDifficult()
	{
		// Recomputes difficulty from the player's or the connections' level, as on a menu switch.
		_SwitchMenuGame_Event(null);
	}

	//Лифт в конце локации появился на экране
	public void OnEndPlaceEvent()
	{
		Reference.storage.Save();
	}
	#endregion
}
