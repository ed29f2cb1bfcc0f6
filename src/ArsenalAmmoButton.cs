/*
 * Shop button that sells one clip of ammunition for its weaponType and pays for it from the stored
 * biomassa value. It reads the weapon's detail from storage and redraws its icons and texts on
 * ARSENAL_PANEL_INIT and on every ammo purchase, so each button on the panel refreshes after any
 * sale. It listens for these events only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ArsenalAmmoButton : MonoBehaviour, IPointerClickHandler
{
    public StorageProperty.WeaponDetail.Weapon weaponType;
    public Image weaponIcon;
    public Image ammoIcon;
    public Text ammoClip;
    public Text ammoCost;
    public GameObject checkmark;

    StorageProperty.WeaponDetail _weaponDetail;
    Button _button;

    void Setup()
    {
        // The detail is cached here and reused by OnPurchaseAmmo, so a click before the first init
        // event does nothing.
        _weaponDetail = Reference.storage.GetWeaponDetail(weaponType);
        if (_weaponDetail != null)
        {
            weaponIcon.sprite = _weaponDetail.icoSprite;
            ammoIcon.sprite = _weaponDetail.ammunitionIcoSprite;
            ammoClip.text = "<size=24>x </size>" + _weaponDetail.ammunitionClip;
            ammoCost.text = _weaponDetail.ammunitionCost + string.Empty;
        }
    }

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    void OnEnable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.ARSENAL_PANEL_INIT, OnArsenalPanelInit);
            Reference.mess.Listen(GameEvent.ARSENAL_AMMO_PURCHASED, OnArsenalAmmoPurchased);
        }

        // Clearing the listeners first stops repeated enable cycles from stacking several purchase
        // handlers on the same button.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(OnPurchaseAmmo);
    }

    void OnDisable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Remove(GameEvent.ARSENAL_PANEL_INIT, OnArsenalPanelInit);
            Reference.mess.Remove(GameEvent.ARSENAL_AMMO_PURCHASED, OnArsenalAmmoPurchased);
        }
    }

    void OnArsenalPanelInit(MessageEvent e)
    {
        Setup();
    }

    void OnArsenalAmmoPurchased(MessageEvent e)
    {
        Setup();
    }

    void OnPurchaseAmmo()
    {
        if (_weaponDetail != null)
        {
            // The raw cost is compared, but only its floored value is subtracted and reported.
            // Example: a cost of 12.5 with biomassa 13 passes, and 12 is taken off.
            if (_weaponDetail.ammunitionCost <= Reference.storage.biomassa)
            {
                // Adds one whole clip to the stored count. For example, 30 held plus a clip of 20
                // stores 50.
                int count = Reference.storage.GetWeaponAmmunition(weaponType) + _weaponDetail.ammunitionClip;
                Reference.storage.SetWeaponAmmunition(weaponType, count);

                Reference.storage.biomassa -= Mathf.FloorToInt(_weaponDetail.ammunitionCost);

                // This broadcast makes every listening button, this one included, run Setup again
                // and show the new values.
                Reference.mess.Send(GameEvent.ARSENAL_AMMO_PURCHASED,  new MessageEvent("cost", Mathf.FloorToInt(_weaponDetail.ammunitionCost), "weaponType", weaponType, "count", _weaponDetail.ammunitionClip));

                ZenmeNix.AnalyticsPlugin.LogEvent("Game", "Ammo Purchased", "Ammo_" + _weaponDetail.weapon);
            }
            else
            {
                Reference.mess.Send(GameEvent.NOT_ENOUGH_BIOMASS);
            }
        }
    }

    /// <summary>
    /// Only plays the click sound; the purchase itself runs through the Button onClick wired in
    /// OnEnable.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }
}
