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
		/// Starts the timer at the item's configured duration with no callback.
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

        public bool isNetworkItem { get { return typeGame == TypeGame.SINGLE_MULTI || typeGame == TypeGame.MULTI; }}
        public bool isSingleItem { get { return typeGame == TypeGame.SINGLE_MULTI || typeGame == TypeGame.SINGLE; } }

        public float recoveryTime;

		public float costFactor = 1f;

		public int fullCost
		{
			get
			{
				// Rounded to the nearest int, e.g. cost 15 with factor 1.5 gives 22.5, which
				// rounds to 22 (banker's rounding).
				return Mathf.RoundToInt(cost * costFactor);
			}
		}

		public int requireLevel;	

		public int amount;
	}

	[System.Serializable]
	public class ShopItemDetail
	{
		public string shopId;

		public string name;
		
		public int cost;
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

	public double distance;

	public float distanceCost;

	public int trapsCompleted;

	public int clonesDie;

	/// <summary>
	/// A null default means no tutorials are recorded until something is saved.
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
        // The cost is truncated down to a multiple of 10, e.g. base 100, factor 1.5, level 3 gives
        // 225, stored as 220.
        return (int)(baseCostBioLevel * Mathf.Pow(factorUpBioLevel, lvl - 1)) / 10 * 10;
    }
	
	public float costExpaLevelCurrent
	{
		get
		{
			return baseCostExpaLevel * Mathf.Pow(factorUpExpaLevel, level);
		}
	}		

	public float nextLevelLeft01
	{
		get
		{
			// A zero cost would divide by zero; the level progress reads as 0 instead.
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
			// Guards against division by zero when skillMax is unset; all three ratios fall back
			// to 0.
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
			return _endAnimateBonus==null?new string[0]:_endAnimateBonus;
		}
		set
		{
			_endAnimateBonus = value;
		}
	}

	public ItemDetail GetGameItemDetail(string name)
	{
		// Throws unless exactly one item has this name.
		return gameItems.Single(x=>x.name==name);
	}
	
	public ShopItemDetail GetShopItemDetail(string shopId)
	{
		// Shop items are matched by short key, so a full purchase id is reduced first; it throws
		// unless exactly one item matches.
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
		// The level-up threshold is one point below cost, so expa may go slightly negative after
		// the subtraction.
		if(expa >= costExpaLevelCurrent-1)
		{
			// The cost is read before level++, so it is the cost for the level being left.
			expa -= costExpaLevelCurrent;
			skillPoint++;
			level++;
    
            Reference.achievement.SetAchievement("groupLevelUp", level);

			return true;
		}

		return false;
	}

    protected override void SaveDataToCloud()
    {
        Debug.Log("ABSTRACT SAVING");
    }
    protected override void LoadDataFromCloud()
    {
        Debug.Log("ABSTRACT LOADING");
    }
}
