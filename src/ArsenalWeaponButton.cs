/*
 * Display-only weapon slot that shows the weapon's icon, the ammunition stored for it and a
 * checkmark when it is the level's selected weapon. It redraws on arsenal init, on any ammo
 * purchase and on weapon change, and listens for these events only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ArsenalWeaponButton : MonoBehaviour, IPointerClickHandler
{
    public StorageProperty.WeaponDetail.Weapon weaponType;
    public Image weaponIcon;
    public Image ammoIcon;
    public Text ammoValue;
    public GameObject checkmark;

    void Setup()
    {
        StorageProperty.WeaponDetail weaponDetail = Reference.storage.GetWeaponDetail(weaponType);
        if (weaponDetail != null)
        {
            weaponIcon.sprite = weaponDetail.icoSprite;
            ammoIcon.sprite = weaponDetail.ammunitionIcoSprite;
            // The count is read from storage on each redraw, so a purchase broadcast shows the new
            // total.
            ammoValue.text = Reference.storage.GetWeaponAmmunition(weaponType) + string.Empty;
            // The checkmark follows Reference.level.selectedWeapon, which is why WEAPON_CHANGE
            // also triggers a redraw.
            checkmark.SetActive(Reference.level.selectedWeapon == weaponType);
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.ARSENAL_PANEL_INIT, OnArsenalPanelInit);
            Reference.mess.Listen(GameEvent.ARSENAL_AMMO_PURCHASED, OnArsenalAmmoPurchased);
            Reference.mess.Listen(GameEvent.WEAPON_CHANGE, OnWeaponChanged);
        }
    }

    void OnDisable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Remove(GameEvent.ARSENAL_PANEL_INIT, OnArsenalPanelInit);
            Reference.mess.Remove(GameEvent.ARSENAL_AMMO_PURCHASED, OnArsenalAmmoPurchased);
            Reference.mess.Remove(GameEvent.WEAPON_CHANGE, OnWeaponChanged);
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

    void OnWeaponChanged(MessageEvent e)
    {
        Setup();
    }

    /// <summary>
    /// Only plays the click sound; this button has no other click action.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }
}
