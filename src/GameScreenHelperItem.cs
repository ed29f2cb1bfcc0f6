/*
 * Shows one usable booster in the in-game list with its icon, its price and a lock. The lock stays
 * up while biomass is below the item's full cost. A click on the game screen asks the level to use
 * the item; on success it locks for the item's time until ResetToggle restores it. Update
 * repopulates from storage whenever biomass changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameScreenHelperItem : MonoBehaviour, IPointerClickHandler
{
	//=========================================
	// Public: Member variable
	//=========================================

	public Image icon;
	public GameObject locker;
	public Text priceLabel;
    public bool isAvailable { get { return Reference.storage != null && _data != null ? Reference.storage.biomassa >= _data.fullCost : false; } }

    //=========================================
    // Private: Member variable
    //=========================================

	private StorageProperty.ItemDetail _data;
	private Toggle _toggle;
    /// <summary>
    /// Starting at -1 forces a refresh on the first Update, because it differs from any
    /// non-negative biomass.
    /// </summary>
    private int _tempBiomass = -1;

	//=========================================
	// Public: Common Method
	//=========================================

	public void Populate(StorageProperty.ItemDetail data)
	{
		_data = data;
		icon.sprite = data.icoSprite;
		priceLabel.text = data.fullCost + string.Empty;
        locker.SetActive(!isAvailable);
        _toggle.interactable = isAvailable;
	}

	//=========================================
	// Private: Main Method
	//=========================================

	private void SetToggle()
	{
		if (!_data.isBuyWithoutTimer)
		{
			locker.SetActive(true);
			_toggle.interactable = false;
		}
		// A time of 0 or less falls back to 0.3 s. Items bought without a timer stay unlocked
		// during the wait.
		Invoke("ResetToggle", _data.time > 0 ? _data.time : 0.3f);
	}
	
	private void ResetToggle()
	{
        locker.SetActive(!isAvailable);
        _toggle.interactable = isAvailable;
        _toggle.isOn = false;
	}

	//=========================================
	// Private: Common Method
	//=========================================
	
	void Awake()
	{
		_toggle = GetComponent<Toggle>();
	}
	
	void Update()
	{
        if (_tempBiomass != Reference.storage.biomassa)
        {
            // The refresh waits while ResetToggle is pending, so a biomass change cannot lift the
            // lock early. _tempBiomass stays stale, so the refresh runs on the first frame after
            // the reset.
            if (!IsInvoking("ResetToggle"))
            {
                _tempBiomass = Reference.storage.biomassa;
                var itemDetail = Reference.storage.GetGameItemDetail(_data.name);
                Populate(itemDetail);
            }
        }
    }
	
	//=========================================
	// Event Handling Methods:
	//=========================================

	private void OnValueChanged(bool valueChanged)
	{
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (Reference.gui.TopActivePage == "GameScreen")
		{
            GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

            if (_toggle.interactable)
			{
                if (Reference.level.TryUseManualItem(_data.name))
                {
                    SetToggle();
                }
			}
		}
		else
		{
			// Off the game screen a click only flips the toggle and never uses the item.
			if (_toggle.interactable)
			{
				_toggle.isOn = !_toggle.isOn;
			}
		}
	}
}
