/*
 * Shows one chosen-helper slot on the begin screen. Populate stores the item and sets its icon.
 * Either the close button or a REMOVE_HELPER_ITEM message with the same item name hides the icon
 * and broadcasts HELPER_ITEM_REMOVED for the stored item. Icon visibility doubles as the slot's
 * occupied flag, and BeginScreenManager.ChooseHelper reads it through GetIconVisibility to find a
 * free slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BeginScreenChosenHelperItem : MonoBehaviour, IPointerClickHandler
{
	public Transform iconHolder;
	public Image icon;
	public Button closeButton;

	private StorageProperty.ItemDetail _data;

	public void Populate (StorageProperty.ItemDetail data)
	{
		_data = data;
		icon.sprite = data.icoSprite;
	}
	
	public void SetIconVisibility (bool isVisible)
	{
		iconHolder.gameObject.SetActive(isVisible);
	}
	
	public bool GetIconVisibility ()
	{
		// Uses activeInHierarchy, so an inactive parent also makes the slot read as free.
		return iconHolder.gameObject.activeInHierarchy;
	}

	#region Mono methods
	
	void Awake ()
	{
		closeButton.onClick.AddListener (OnCloseButtonClick);
	}

	void OnEnable ()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Listen (GameEvent.REMOVE_HELPER_ITEM, OnRemoveHelperItem);
		}
	}

	void OnDisable ()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Remove (GameEvent.REMOVE_HELPER_ITEM, OnRemoveHelperItem);
		}
	}
	
	#endregion
	
	#region Event handling
	
	void OnRemoveHelperItem (MessageEvent e)
	{
		StorageProperty.ItemDetail data = e.GetData<StorageProperty.ItemDetail>();
		
		// Compares by name only, so any item detail with the same name closes this slot.
		if (_data != null && _data.name == data.name)
		{
			OnCloseButtonClick();
		}
	}
	
	#endregion

	#region UI event handling
	
	void OnCloseButtonClick ()
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick");

		if (Reference.mess != null && _data != null)
		{
			Reference.mess.Send(GameEvent.HELPER_ITEM_REMOVED, new MessageEvent(_data));
			
			// Hiding the icon after the send frees this slot for the next ChooseHelper call.
			SetIconVisibility(false);
		}
		else
		{
			Debug.LogWarning ("[BeginScreenChosenHelperItem] UI element isn't associated with data --> Remove item skipped.");
		}
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
	}
	
	#endregion
}
