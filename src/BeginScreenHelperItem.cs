/*
 * Represents one selectable helper in the begin-screen list, backed by a Toggle on the same
 * object. Populate fills the labels and locks the entry when the storage level is below the item's
 * required level. OnPointerClick turns the toggle's current state into a HELPER_ITEM_CHOSEN or
 * REMOVE_HELPER_ITEM message. The item switches its toggle off when a HELPER_ITEM_REMOVED or
 * NOT_ENOUGH_BIOMASS message names the same item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BeginScreenHelperItem : MonoBehaviour, IPointerClickHandler
{
	public Image icon;
	public GameObject locker;
	public Text priceLabel;
	public Text nameLabel;
	public Text requiredLevelLabel;
	public Button infoButton;
	
	private StorageProperty.ItemDetail _data;
	private Toggle _toggle;

	/// <summary>
	/// Returns false when storage or data is missing, so an unpopulated item reads as locked. For
	/// example, storage level 4 against requireLevel 5 gives false, while level 5 gives true.
	/// </summary>
	public bool isAvailable
	{
		get
		{
			if (Reference.storage != null && _data != null)
			{
				return Reference.storage.level >= _data.requireLevel;
			}

			return false;
		}
	}

	public void Populate (StorageProperty.ItemDetail data)
	{
		_data = data;
		
		icon.sprite = data.icoSprite;
		// Concatenating string.Empty turns the numeric cost into its text form.
		priceLabel.text = data.costEnable + string.Empty;
		priceLabel.gameObject.SetActive(isAvailable);
		
		requiredLevelLabel.text = Localization.Get("requiredXpLevel", data.requireLevel);
		requiredLevelLabel.gameObject.SetActive(!isAvailable);
	
		nameLabel.text = Localization.Get(data.name);
		locker.SetActive(!isAvailable);
		
		// _toggle is cached in Awake, so Populate needs this object to have been awakened first.
		_toggle.interactable = isAvailable;
	}
	
	#region Mono methods
	
	void Awake ()
	{
		// Requires a Toggle on this object; Populate, the click handler and both message handlers
		// dereference it.
		_toggle = GetComponent<Toggle>();
		infoButton.onClick.AddListener (OnInfoButtonClick);
	}

	void OnEnable ()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Listen (GameEvent.HELPER_ITEM_REMOVED, OnHelperItemRemoved);
			Reference.mess.Listen (GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);
		}
	}

	void OnDisable ()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Remove (GameEvent.HELPER_ITEM_REMOVED, OnHelperItemRemoved);
			Reference.mess.Remove (GameEvent.NOT_ENOUGH_BIOMASS, OnNotEnoughBiomass);
		}
	}
	
	#endregion
	
	#region Event handling

	void OnHelperItemRemoved (MessageEvent e)
	{
		StorageProperty.ItemDetail data = e.GetData<StorageProperty.ItemDetail>();

		if (data.name == _data.name)
		{
			_toggle.isOn = false;
		}
	}

	void OnNotEnoughBiomass (MessageEvent e)
	{
		// Reads the payload by the "data" key instead of GetData, and ignores payloads that are
		// not item details.
		StorageProperty.ItemDetail data = e["data"] as StorageProperty.ItemDetail;
		
		if (data != null && data.name == _data.name)
		{
			_toggle.isOn = false;
		}
	}
	
	#endregion

	#region UI event handling
	
	void OnInfoButtonClick ()
	{
		if (_data != null)
		{
			HelpersMessageScreen.Create("BeginScreen", _data);
		}
		else
		{
			Debug.LogWarning ("[BeginScreenHelperItem] UI element isn't associated with data --> Show info skipped.");
		}
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

		bool isLevelEnough;
		// Если нужный для вооружения уровень недостаточен, то не даем его выбрать
		if (Reference.storage.level < _data.requireLevel)
		{
			isLevelEnough = false;
		}
		else
		{
			isLevelEnough = true;
		}

		// отправляем сообщение о том, что выбран (или снят выбор) с ML в зависимости
		// от состояния тоггла
		if (Reference.mess != null && _data != null && isLevelEnough)
		{
			if (_toggle.isOn)
			{
				Reference.mess.Send(GameEvent.HELPER_ITEM_CHOSEN, new MessageEvent(_data));
			}
			else
			{
				Reference.mess.Send(GameEvent.REMOVE_HELPER_ITEM, new MessageEvent(_data));
			}
		}
	}
	
	#endregion
}
