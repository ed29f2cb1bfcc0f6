/*
 * Holds the player's saved progress, the configured tables for items, weapons, objectives,
 * locations and classes, and the formulas built on them. The base Storage class writes and reads
 * the fields marked Storage. activeBonus is kept for the run through the shared dictionary.
 * Unmarked fields such as distance or trapsCompleted are not saved by it. Active objectives are
 * saved as four parallel arrays and used through a lazily built array of objects that
 * _WriteObjectives flattens back, so changes reach the saved arrays only after a write. Weapon
 * ammunition is an array indexed by the weapon enum value, with -1 meaning no count has been set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StorageProperty : Storage
{    
	public class ItemTimeDetail
	{
		public ItemDetail item;
		public float time;
		public System.Action<ItemTimeDetail> updateCallback;

		/// <summary>
		/// Starts the timer at the item's own time, with no callback.
		/// </summary>
		public ItemTimeDetail(ItemDetail item)
            : this(item, item.time, null)
		{
		}

        public ItemTimeDetail(ItemDetail item, float time, System.Action<ItemTimeDetail> updateCallback)
		{
			this.item = item;
			this.time = time;
			this.updateCallback = updateCallback;
		}

	}

	[System.Serializable]
	public class ItemDetail
	{
	    public enum TypeGame
	    {
	        SINGLE_MULTI,
	        SINGLE, 
            MULTI
	    }

        public TypeGame typeGame;

		public bool isActive;

		public bool isGameEnable;

		public bool isShopEnable;

		public string name;

		public string description;

		public int icoID;

		public int cost;		

		public int costEnable;	

		public GameObject prefab;

		public bool isManualActivate;	

		public bool isBuyWithoutTimer;

		public float time;

        /// <summary>
        /// SINGLE_MULTI items count as both network items and single items.
        /// </summary>
        public bool isNetworkItem { get { return typeGame == TypeGame.SINGLE_MULTI || typeGame == TypeGame.MULTI; }}
        public bool isSingleItem { get { return typeGame == TypeGame.SINGLE_MULTI || typeGame == TypeGame.SINGLE; } }

        public float recoveryTime;

		public float costFactor = 1f;

		public int fullCost
		{
			get
			{
				// Rounded to the nearest whole number, e.g. cost 120 with costFactor 1.5 gives
				// 180.
				return Mathf.RoundToInt(cost * costFactor);
			}
		}

		public int requireLevel;	

		public int amount;

		public Sprite icoSprite;
	}

	[System.Serializable]
	public class ShopItemDetail
	{
		public string shopId;

		public string name;
		
		public int cost;

		public bool consumable;
	}

	public enum TypeOfReceiningWeapon
	{
		STANDART,
		PREMIUM
	}

	[System.Serializable]
	public class WeaponDetail
	{
		/// <summary>
		/// Nothing and NOTHING are aliases for 0. The largest value, LASER = 4, sets the ammunition
		/// array length to 5.
		/// </summary>
		public enum Weapon
		{
			NONE = 0,
			Nothing = NONE,
			NOTHING = NONE,
			PISTOL,
			SHOTGUN,
			RIFLE,
			LASER
		}

		/// <summary>
		/// The receiving types under the name the weapon's own code uses.
		/// </summary>
		public static class TypeOfReceining
		{
			public const TypeOfReceiningWeapon STANDART = TypeOfReceiningWeapon.STANDART;
			public const TypeOfReceiningWeapon PREMIUM = TypeOfReceiningWeapon.PREMIUM;
		}

		public Weapon weapon;
		public bool isActive;
		public TypeOfReceiningWeapon typeOfReceining;
		public string shopId;
		public int unlockCost;
		public int requiredPersonaLevel;
		public float damage;
		public int displayDamage;
		public bool isAutomatic;
		public int ammunitionIndex;
		public int ammunitionIco;
		public int ammunitionClip;
		public float ammunitionCost;
		public int ammunitionDefault;
		public int chargerFromMonster;
		public string soundShoot;
		public string soundHit;
		public GameObject[] prefabEffectHit;
		public GameObject prefabEffectShoot;
		public Sprite icoSprite;
		public Sprite ammunitionIcoSprite;
	}

	[System.Serializable]
	public class ObjectiveDetail
	{
		public enum ViewType
		{
			EMPTY,
			ONE_NUMERIC,
			TWO_NUMERIC,
			ONE_NUMERIC_ONE_LOC_STRING,
			ONE_SYS_ONE_NUMERIC,
			ONE_LOC_STRING,
			ONE_LOC_STRING_ONE_NUMERIC
		}

		public string id;
		public string description;
		public string ico;
		public ViewType viewType;
		public bool isPhased = true;
		public float chance = 1f;
		public string[] requires;
		public string[] varriants;
		public float requireCount = 1f;
		public float requireCountPerLevel;
		public float requireCountOffset;
		public float requireCountOffsetPerLevel;
		public int reward;
		public int rewardPerLevel;

		/// <summary>
		/// Requirements grow with the level the objective was given at: count + perLevel * (level - 1).
		/// </summary>
		public float GetRequireCountMax(int level)
		{
			// For example, requireCount 10 with requireCountPerLevel 5 at level 3 gives 20. Levels
			// 0 and below count as level 1.
			return requireCount + requireCountPerLevel * Mathf.Max(0, level - 1);
		}

		public float GetRequireCountMaxOffset(int level)
		{
			return requireCountOffset + requireCountOffsetPerLevel * Mathf.Max(0, level - 1);
		}

		public int GetReward(int level)
		{
			return reward + rewardPerLevel * Mathf.Max(0, level - 1);
		}

		/// <summary>
		/// The saved random number picks one variant; empty when there are none.
		/// </summary>
		public string GetBasedOnRandomVarriants(int rand)
		{
			if (varriants == null || varriants.Length == 0)
			{
				return string.Empty;
			}
			// Abs keeps a negative remainder in range, e.g. rand -7 with three variants gives
			// index 1.
			return varriants[Mathf.Abs(rand % varriants.Length)];
		}
	}

	/// <summary>
	/// Mutable and handed out directly by GetCurrentObjectives, so changing progress on it changes
	/// the cache itself.
	/// </summary>
	public class ActiveObjectiveDetail
	{
		public string id;
		public float progress;
		public int level;
		public int rand;
	}

	[System.Serializable]
	public class LocationDetail
	{
		/// <summary>
		/// The scene name of the location, also its localization key.
		/// </summary>
		public string name;
		public int requiredPersonaLevel;
		public Sprite icoSprite;
	}

	[System.Serializable]
	public class LanguageDetail
	{
		/// <summary>
		/// The language name as Localization knows it, e.g. "English".
		/// </summary>
		public string id;
		public string localName;
		public Sprite icoSprite;
	}

	[System.Serializable]
	public class PersonaClassDetail
	{
		public string id;
		public string skinId;
		public float life;
		public float stamina;
		public float agility;
	}

	[System.Serializable]
	public class DailyStatsBonusDetail
	{
		public float factor;
		public int reward;
	}

    [Storage(true)]
    public bool isFirstStart;

	[Storage(0f)]
	public float life;

	[Storage(0f)]
	public float stamina;

	[Storage(0f)]
	public float agility;

	[Storage(0f)]
	public float expa;

	[Storage(1)]
	public int level;

	[Storage(0)]
	public int biomassa;

	[Storage(0d)]
	public double distanceRecord;

	[Storage(0)]
	public int skillPoint;
	
	/// <summary>
	/// Tuning values with no Storage attribute; they come from the component's settings and Storage
	/// does not save them.
	/// </summary>
	public float baseCostExpaLevel;
	public float factorUpExpaLevel;
    public float baseCostBioLevel;
    public float factorUpBioLevel;
	public float skillMax;

	public float skillLifeAffect = 90f;
	public float skillStaminaAffect = 50f;
	public float skillAgilityAffect = .5f;

	public float trapsCompletedCost = 10f;	
	public float clonesDieCost = 50f;

	public ItemDetail[] gameItems;

	/// <summary>
	/// Counters of the current run. They are not saved, and they feed the biomass properties below.
	/// </summary>
	public double distance;

	public float distanceCost;

	public int trapsCompleted;

	public int clonesDie;

	/// <summary>
	/// With no saved key this array is null after Load. Once it has been saved, even as null, it
	/// loads as an empty array.
	/// </summary>
	[Storage(null)]
	public int[] tutorials;

	public ShopItemDetail[] shopItems;

	[Storage(1)]
	public int tryGame;

	[Storage(null)]
	public double[] achievementsComplete;

    [Storage(null)]
    public string[] failToSendAchievements;

	[Storage(null)]
	public string[] _endAnimateBonus;

	public WeaponDetail[] weapons;

	[Storage(null)]
	public WeaponDetail.Weapon[] haveWeapons;

	/// <summary>
	/// Ammunition per weapon, indexed by the weapon's enum value.
	/// </summary>
	[Storage(null)]
	public int[] weaponAmmunition;

	public ObjectiveDetail[] objectives;

	/// <summary>
	/// Parallel arrays with one entry per slot; "-" in the id array marks an empty slot.
	/// _WriteObjectives rebuilds them from the cache.
	/// </summary>
	[Storage(null)]
	public string[] currentObjectiveIds;
	[Storage(null)]
	public float[] currentObjectiveProgress;
	[Storage(null)]
	public int[] currentObjectiveLevels;
	[Storage(null)]
	public int[] currentObjectiveRands;

	public LocationDetail[] locations;

	public LanguageDetail[] languages;

	[Storage("")]
	public string activeLanguage;

	public PersonaClassDetail[] classDetail;

	[Storage("")]
	public string selectClass;

	public int maxTopScores = 100;

	public DailyStatsBonusDetail[] dailyStatsBonus;

	[Storage(0)]
	public int collectedDailyStatsTopBonus;

	[Storage(0)]
	public int personaBetweenLocation;

	[Storage(1f)]
	public float tempBonusAddCloneCostFactor;

	/// <summary>
	/// Lazy cache built from the four arrays; null means it is rebuilt on the next read.
	/// </summary>
	private ActiveObjectiveDetail[] _currentObjectives;


    /// <summary>
    /// Shared with a null default, so LoadSharedData gives a new empty list the first time. After
    /// that it gives the list object that SaveSharedData last stored.
    /// </summary>
    [Shared(null)]
	public List<ItemDetail> activeBonus;
	public List<ItemTimeDetail> activeTimeBonus;

	public bool isDistanceRecord
	{
		get
		{
			return distance > distanceRecord;
		}
	}

	public int costBioLevelCurrent
	{
		get
		{
            return GetCostBioLevel(level);    
		}
	}

    public int GetCostBioLevel(int lvl)
    {
        // The integer cast and /10*10 round down to a multiple of ten. For example, base 250,
        // factor 1.5 and level 3 give 250*2.25 = 562.5, which is cast to 562, so the result is
        // 560.
        return (int)(baseCostBioLevel * Mathf.Pow(factorUpBioLevel, lvl - 1)) / 10 * 10;
    }
	
	public float costExpaLevelCurrent
	{
		get
		{
			// Uses level itself as the exponent, e.g. base 100 and factor 1.2 at level 1 give 120.
			return baseCostExpaLevel * Mathf.Pow(factorUpExpaLevel, level);
		}
	}		

	public float nextLevelLeft01
	{
		get
		{
			if(costExpaLevelCurrent == 0)
			{
				return 0;
			}

			return expa / costExpaLevelCurrent;
		}
	}

	public float life0A
	{
		get
		{
			// For example, life 5 with skillMax 10 gives 0.5, and times 90 that is 45.
			return life01 * skillLifeAffect;
		}
	}

	public float stamina0A
	{
		get
		{
			return stamina01 * skillStaminaAffect;
		}
	}

	public float agility0A
	{
		get
		{
			return agility01 * skillAgilityAffect;
		}
	}

	public float life01
	{
		get
		{
			// A zero skillMax returns 0 instead of dividing by zero.
			if(skillMax == 0)
			{
				return 0;
			}

			return life / skillMax;
		}
	}

	public float stamina01
	{
		get
		{
			if(skillMax == 0)
			{
				return 0;
			}
			
			return stamina / skillMax;
		}
	}

	public float agility01
	{
		get
		{
			if(skillMax == 0)
			{
				return 0;
			}

			return agility / skillMax;
		}
	}

	public int clonesDieBiomassa
	{
		get
		{
			// Truncated to a whole number, e.g. 3 dead clones at cost 50 give 150.
			return (int)(clonesDie * clonesDieCost);
		}
	}

	public int trapsCompletedBiomassa
	{
		get
		{
            return (int)(trapsCompleted * trapsCompletedCost);
		}
	}

	public float distanceBiomassa
	{
		get
		{
			return (float)(distance * distanceCost);
		}
	}

	public string[] endAnimateBonus
	{
		get
		{
			// Never returns null, so callers can loop without a check.
			return _endAnimateBonus==null?new string[0]:_endAnimateBonus;
		}
		set
		{
			_endAnimateBonus = value;
		}
	}

	public ItemDetail GetGameItemDetail(string name)
	{
		// Single throws when no item has this name, or when more than one does.
		return gameItems.Single(x=>x.name==name);
	}
	
	public ShopItemDetail GetShopItemDetail(string shopId)
	{
		// The given id is reduced to its short key before it is matched against shopId.
		return shopItems.Single(x=>x.shopId==ZenmeNix.Helpers.GetPurchaseItemShortKey(shopId));
	}

	public List<string> GetShopItemDetailFullKeys()
	{
		var keys = new List<string>();

        if (shopItems != null && shopItems.Length > 0)
        {
            foreach (var item in shopItems)
            {
                keys.Add(ZenmeNix.Helpers.GetPurchaseItemFullKey(item.shopId));
            }
        }

		return keys;
	}

	public bool LevelUp()
	{
		// The check passes one experience point short of the cost, e.g. cost 120 with expa 119.5
		// levels up and leaves expa at -0.5. Subtracting before level++ uses the cost of the level
		// being left, and one call raises at most one level.
		if(expa >= costExpaLevelCurrent-1)
		{
			expa -= costExpaLevelCurrent;
			skillPoint++;
			level++;
    
            // Reports the new level, after the increment.
            Reference.achievement.SetAchievement("groupLevelUp", level);

			return true;
		}

		return false;
	}

	#region Weapons
	public WeaponDetail GetWeaponDetail(WeaponDetail.Weapon weapon)
	{
		return weapons.FirstOrDefault(x => x.weapon == weapon);
	}

	public WeaponDetail GetWeaponDetailByShopId(string shopId)
	{
		string key = ZenmeNix.Helpers.GetPurchaseItemShortKey(shopId);
		// Matches the id as given or as its short key. Weapons with no shopId never match.
		return weapons.FirstOrDefault(x => !string.IsNullOrEmpty(x.shopId) && (x.shopId == shopId || x.shopId == key));
	}

	public bool GetHaveWeapons(WeaponDetail.Weapon weapon)
	{
		return haveWeapons != null && haveWeapons.Contains(weapon);
	}

	public void SetHaveWeapons(WeaponDetail.Weapon weapon, bool isHave)
	{
		List<WeaponDetail.Weapon> list = haveWeapons == null ? new List<WeaponDetail.Weapon>() : haveWeapons.ToList();
		// Removing first means that adding a weapon already owned does not list it twice.
		list.Remove(weapon);
		if (isHave)
		{
			list.Add(weapon);
		}
		haveWeapons = list.ToArray();
	}

	/// <summary>
	/// A weapon whose count was never saved has its default ammunition.
	/// </summary>
	public int GetWeaponAmmunition(WeaponDetail.Weapon weapon)
	{
		int index = (int)weapon;
		// A -1 marks a slot that SetWeaponAmmunition created while growing the array but never
		// set, so it falls back to the default like a missing slot.
		if (weaponAmmunition != null && index < weaponAmmunition.Length && weaponAmmunition[index] >= 0)
		{
			return weaponAmmunition[index];
		}
		WeaponDetail detail = weapons != null ? GetWeaponDetail(weapon) : null;
		return detail != null ? detail.ammunitionDefault : 0;
	}

	public void SetWeaponAmmunition(WeaponDetail.Weapon weapon, int count)
	{
		int index = (int)weapon;
		// The enum maximum plus one, 5 for LASER = 4, so each weapon has a slot; the alias names
		// all share slot 0.
		int length = System.Enum.GetValues(typeof(WeaponDetail.Weapon)).Cast<int>().Max() + 1;
		if (weaponAmmunition == null || weaponAmmunition.Length < length)
		{
			// New slots start at -1 so GetWeaponAmmunition gives their default until they are set.
			// Existing counts are copied over.
			int[] array = Enumerable.Repeat(-1, length).ToArray();
			if (weaponAmmunition != null)
			{
				System.Array.Copy(weaponAmmunition, array, weaponAmmunition.Length);
			}
			weaponAmmunition = array;
		}
		// Negative counts are stored as 0, so AddWeaponAmmunition with a large negative amount
		// empties the weapon.
		weaponAmmunition[index] = Mathf.Max(0, count);
	}

	public void AddWeaponAmmunition(WeaponDetail.Weapon weapon, int count)
	{
		SetWeaponAmmunition(weapon, GetWeaponAmmunition(weapon) + count);
	}
	#endregion

	#region Objectives
	private ActiveObjectiveDetail[] _GetObjectiveSlots()
	{
		if (_currentObjectives == null)
		{
			int count = currentObjectiveIds == null ? 0 : currentObjectiveIds.Length;
			_currentObjectives = new ActiveObjectiveDetail[count];
			for (int i = 0; i < count; i++)
			{
				// "-" slots stay null. A missing progress, level or rand falls back to 0, the
				// current player level and 0.
				if (currentObjectiveIds[i] != "-")
				{
					_currentObjectives[i] = new ActiveObjectiveDetail
					{
						id = currentObjectiveIds[i],
						progress = currentObjectiveProgress != null && i < currentObjectiveProgress.Length ? currentObjectiveProgress[i] : 0f,
						level = currentObjectiveLevels != null && i < currentObjectiveLevels.Length ? currentObjectiveLevels[i] : level,
						rand = currentObjectiveRands != null && i < currentObjectiveRands.Length ? currentObjectiveRands[i] : 0,
					};
				}
			}
		}
		return _currentObjectives;
	}

	/// <summary>
	/// Null when the slot holds no objective.
	/// </summary>
	public ActiveObjectiveDetail GetCurrentObjective(int index)
	{
		ActiveObjectiveDetail[] slots = _GetObjectiveSlots();
		return index >= 0 && index < slots.Length ? slots[index] : null;
	}

	/// <summary>
	/// The filled slots in order; progress changed on these objects is kept until SetCurrentObjective.
	/// </summary>
	public ActiveObjectiveDetail[] GetCurrentObjectives()
	{
		return _GetObjectiveSlots().Where(x => x != null).ToArray();
	}

	public void SetCurrentObjective(int index, string id, float progress, int level, int rand)
	{
		ActiveObjectiveDetail[] slots = _GetObjectiveSlots();
		// An index beyond the end grows the array, and skipped slots stay null and are written as
		// "-". For example, 2 slots and index 4 give 5 slots, with slots 2 and 3 empty.
		if (index >= slots.Length)
		{
			System.Array.Resize(ref slots, index + 1);
			_currentObjectives = slots;
		}
		slots[index] = new ActiveObjectiveDetail { id = id, progress = progress, level = level, rand = rand };
		// Writes at once so the saved arrays match the cache.
		_WriteObjectives();
	}

	public void SetCurrentObjective(int index, float progress)
	{
		ActiveObjectiveDetail current = GetCurrentObjective(index);
		if (current != null)
		{
			current.progress = progress;
			_WriteObjectives();
		}
	}

	/// <summary>
	/// Rebuilds the objective objects from the stored values and lets the objectives manager cache
	/// the new ones.
	/// </summary>
	public void RestartObjectives()
	{
		// Writing before clearing keeps the cached slots in the arrays. If no slot has been read
		// since Load, the cache is null and this write empties all four arrays.
		_WriteObjectives();
		_currentObjectives = null;
		if (Reference.objectives != null)
		{
			Reference.objectives.CacheCurrentsReload();
		}
	}

	private void _WriteObjectives()
	{
		// Each empty slot is written as "-" with zero progress, level and rand.
		ActiveObjectiveDetail[] slots = _currentObjectives ?? new ActiveObjectiveDetail[0];
		currentObjectiveIds = slots.Select(x => x == null ? "-" : x.id).ToArray();
		currentObjectiveProgress = slots.Select(x => x == null ? 0f : x.progress).ToArray();
		currentObjectiveLevels = slots.Select(x => x == null ? 0 : x.level).ToArray();
		currentObjectiveRands = slots.Select(x => x == null ? 0 : x.rand).ToArray();
	}
	#endregion

	public LocationDetail GetLocationDetail(string name)
	{
		return locations == null ? null : locations.FirstOrDefault(x => x.name == name);
	}

	public LanguageDetail GetLanguageDetail(string id)
	{
		return languages == null ? null : languages.FirstOrDefault(x => x.id == id);
	}

	/// <summary>
	/// The chosen class, or the first one while none is chosen.
	/// </summary>
	public PersonaClassDetail GetCurrentPersonaClass()
	{
		// Falls back to the first class when selectClass, "" by default, matches none.
		return classDetail.FirstOrDefault(x => x.id == selectClass) ?? classDetail.FirstOrDefault();
	}

	/// <summary>
	/// Forgets what was carried from one location to the next.
	/// </summary>
	public void ClearLocationParam()
	{
		personaBetweenLocation = 0;
		// Both are Storage fields, so the reset is kept only once Save runs.
		tempBonusAddCloneCostFactor = 1f;
	}

    protected override void SaveDataToCloud()
    {
        // These cloud hooks only log, so Save and Load work only with local prefs.
        Debug.Log("ABSTRACT SAVING");
    }
    protected override void LoadDataFromCloud()
    {
        Debug.Log("ABSTRACT LOADING");
    }
}
