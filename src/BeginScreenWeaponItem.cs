/*
 * Shows the weapon chosen for the next level and moves to the next active weapon on each click. It
 * also lets the player unlock a standard weapon with biomass or buy a premium weapon through the
 * store. chosenWeapon is the only state: it starts from the level's selected weapon,
 * ChooseNextWeapon moves it, and Setup redraws the icon, the stats and the lock masks from it.
 * Save writes it back to the level only when the player owns that weapon, so a locked weapon can
 * be shown without becoming the selection.
 */
using System.Linq;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BeginScreenWeaponItem : MonoBehaviour, IPointerClickHandler
{
	[Tooltip("Иконка для случая, когда никакого оружия не выбрано")]
	public Sprite defaultSprite;
	[Tooltip("Объект, отвечающий за отображение иконки оружия")]
	public Image icon;
	[Tooltip("Объект, отвечающий за отображение урона оружия")]
	public Text damage;

	[Tooltip("Объект, отвечающий за отображение иконки патронов")]
	public Image ammoIcon;
	[Tooltip("Объект, отвечающий за отображение количества патронов")]
	public Text ammo;

	[Header("Разблокировка оружия ↴")]
	[Tooltip("Объект, отвечающий за отображение маски доступности оружия")]
	public Transform locker;
	[Tooltip("Объект, отвечающий за отображение уровня, при котором игрок получит оружие")]
	public Text requiredLevel;
	[Tooltip("Кнопка, при клике на которую игрок получит оружие немедлено за определенную плату")]
	public Button unlockButton;
	[Tooltip("Объект, отвечающий за отображение платы для немедленного получения оружия")]
	public Text unlockCost;

	[Header("Покупка премиального оружия ↴")]
	[Tooltip("Объект, отвечающий за отображение маски доступности премиального оружия")]
	public Transform premiumLocker;
	[Tooltip("Кнопка, при клике на которую откроется интерфейс для оплаты премиального оружия")]
	public Button purchaseButton;
	[Tooltip("Объект, отвечающий за отображение цены премиального оружия")]
	public Text purchaseCost;

	/// <summary>
	/// NONE stands for the empty slot, which shows defaultSprite.
	/// </summary>
	private StorageProperty.WeaponDetail.Weapon chosenWeapon;
	
	/// <summary>
	/// Looked up from storage on every access, so it follows the current chosenWeapon.
	/// </summary>
	private StorageProperty.WeaponDetail chosenWeaponDetail 
	{
		get 
		{
			return Reference.storage.GetWeaponDetail(this.chosenWeapon);
		}
	}

	private bool isDefault 
	{
		get 
		{
			return this.chosenWeapon == StorageProperty.WeaponDetail.Weapon.NONE;
		}
	}

	/// <summary>
	/// NONE counts as available, which keeps both lock masks hidden for the empty slot.
	/// </summary>
	private bool isAvailable 
	{
		get 
		{
			return this.isDefault || Reference.storage.GetHaveWeapons(this.chosenWeapon);
		}
	}

	private void Awake()
	{
		this.chosenWeapon = Reference.level.selectedWeapon;
		this.Setup();
	}

	private void OnEnable() 
	{
		this.unlockButton.onClick.AddListener(this.OnUnlockButtonClick);
		this.purchaseButton.onClick.AddListener(this.OnPurchaseButtonClick);

		StorePlugin.PurchaseSuccessfulEvent += OnPurchaseSuccessful;
	}

	private void OnDisable()
	{
		this.unlockButton.onClick.RemoveAllListeners();
		this.purchaseButton.onClick.RemoveAllListeners();

		StorePlugin.PurchaseSuccessfulEvent -= OnPurchaseSuccessful;
	}


	private void OnUnlockButtonClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		var biomass = Reference.storage.biomassa;
		var unlockCost = this.chosenWeaponDetail.unlockCost;
		// Example: biomass 120 against a cost of 100 passes and leaves 20; biomass 90 fails and
		// nothing is spent.
		var isBiomassEnough = biomass >= unlockCost;
		if (isBiomassEnough) 
		{
			Reference.storage.biomassa -= unlockCost;

			// Setup runs before Save so that the lock mask is cleared, and Save can then select
			// the weapon because it is now owned.
			Reference.storage.SetHaveWeapons(this.chosenWeapon, true);
			ZenmeNix.AnalyticsPlugin.LogEvent("Player", "Weapon Unlocked", "Weapon_" + this.chosenWeapon, 0);

			Setup();
			Save();
		}
		else 
		{
			// The shortage is broadcast with the weapon detail before the message screen opens.
			Reference.mess.Send(GameEvent.NOT_ENOUGH_BIOMASS, new MessageEvent(this.chosenWeaponDetail));
			NoBiomassMessageScreen.Create("BeginScreen");
		}
	}

	private void OnPurchaseButtonClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		// The store key is built from the weapon's shopId. When the store has no product for that
		// key, the purchase is skipped and a log line is written.
		var id = this.chosenWeaponDetail.shopId;
		var product = StorePlugin.Instance.GetProduct( Helpers.GetPurchaseItemFullKey( id ) );
		if ( product != null) 
		{
			StorePlugin.Instance.PurchaseProduct( product.ProductId );
		} else 
		{
			Debug.Log("[BeginScreenWeaponItem] No product data. Purchase skipped", this.gameObject);
		}
	}

	/// <summary>
	/// productId is not checked, so any successful purchase redraws this item and retries the save
	/// from the current storage.
	/// </summary>
	private void OnPurchaseSuccessful (string productId)
	{
		Setup();
		Save();
	}

	private void Setup() 
	{
		if (this.isDefault) 
		{
			this.icon.sprite = this.defaultSprite;
		} else 
		{
			this.Populate(this.chosenWeaponDetail);
		}

		// The damage and ammo panels are hidden for NONE.
		this.damage.transform.parent.gameObject.SetActive( !this.isDefault );
		this.ammo.transform.parent.gameObject.SetActive( !this.isDefault );

		// Non-standard weapons, and the NONE case, use the premium mask. Each branch keeps the
		// other mask off.
		var isStandartWeapon = !this.isDefault && this.chosenWeaponDetail.typeOfReceining == StorageProperty.TypeOfReceiningWeapon.STANDART;
		if (isStandartWeapon) 
		{
			this.locker.gameObject.SetActive( !this.isAvailable );
			this.premiumLocker.gameObject.SetActive( false );
		} else 
		{
			this.locker.gameObject.SetActive( false );
			this.premiumLocker.gameObject.SetActive( !this.isAvailable );
		}
	}

	private void Populate(StorageProperty.WeaponDetail data) 
	{
		this.icon.sprite = data.icoSprite;
		this.damage.text = data.displayDamage.ToString();

		this.ammoIcon.sprite = data.ammunitionIcoSprite;
		// The ammo count comes from storage, not from the weapon detail.
		this.ammo.text = Reference.storage.GetWeaponAmmunition(data.weapon) + string.Empty;

		this.requiredLevel.text = Localization.Get("requiredXpLevel", data.requiredPersonaLevel);

		var isStandartWeapon = data.typeOfReceining == StorageProperty.TypeOfReceiningWeapon.STANDART;
		if (isStandartWeapon) 
		{
			this.unlockCost.text = data.unlockCost.ToString();
		} else 
		{
			var id = data.shopId;
			var product = StorePlugin.Instance.GetProduct( Helpers.GetPurchaseItemFullKey( id ) );
			// Shows "0" until the store has product data for the key.
			this.purchaseCost.text = product != null ? product.FormattedPrice : "0";
		}
	}

	private void Save() 
	{
		var isAllowToSaveWeapon = this.isAvailable;
		if (isAllowToSaveWeapon) 
		{
			Reference.level.SelectWeapon( this.chosenWeapon );
		}
	}

	private void ChooseNextWeapon() 
	{
		// Only weapons flagged isActive take part in the cycle, and they keep their order in
		// storage.
		var haveWeapons = Reference.storage.weapons.Where( p => p.isActive ).ToArray();
		var nextIndex = -1;
		for (int i = 0; i < haveWeapons.Length; i++) 
		{
			if (haveWeapons[ i ].weapon == this.chosenWeapon) 
			{
				nextIndex = i;
				break;
			}
		}

		// Example with active weapons A, B and C: B is at index 1, so C comes next. C gives 3,
		// which is past the end, so NONE is chosen. NONE, or a weapon not in the list, leaves -1,
		// so A comes next. With no active weapons, NONE is chosen.
		nextIndex++;
		if (nextIndex >= haveWeapons.Length) 
		{
			this.chosenWeapon = StorageProperty.WeaponDetail.Weapon.NONE;
		}
		else 
		{
			this.chosenWeapon = haveWeapons[ nextIndex % haveWeapons.Length ].weapon;
		}

		// Save selects only owned weapons, so a locked weapon is shown while the level keeps its
		// previous choice.
		this.Save();	
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		this.ChooseNextWeapon();
		// Setup follows the choice so that the new weapon's icon and masks are shown.
		this.Setup();
	}
}
