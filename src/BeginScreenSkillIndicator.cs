/*
 * Shows one stored player stat, picked by the id field, on a slider that runs from 0 to skillMax,
 * and opens a help message for that stat on pointer down.
 */
using System;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BeginScreenSkillIndicator : MonoBehaviour
{
	public string id;
	public Text label;
	public Slider value;

	private void Awake() 
	{
		var storage = Reference.storage;
		// The id is matched case-insensitively. "health" and "power" both read life, and an id
		// outside the four names leaves the slider value untouched.
		var stringId = id.ToLower();

		value.minValue = 0;
		value.maxValue = storage.skillMax;
		
		if (stringId == "health" || stringId == "power") 
		{
			value.value = storage.life;
		} else if (stringId == "stamina") 
		{
			value.value = storage.stamina;
		} else if (stringId == "agility") 
		{
			value.value = storage.agility;
		}

		// The stat is read only once, here, so later changes to storage are not shown by this
		// slider.
		GetComponent<EventTrigger>().AddEventTrigger(OnIndicatorClick, EventTriggerType.PointerDown, false);
	}

	private void OnIndicatorClick() 
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		// Uses the same id mapping as Awake; an unknown id only plays the click sound.
		var stringId = id.ToLower();
		if (stringId == "health" || stringId == "power")
		{
			HelpersMessageScreen.Create("BeginScreen", "powerLabel", "powerDescription", Reference.sprites.GetSprite("ico_health"));
		} else if (stringId == "stamina") 
		{
			HelpersMessageScreen.Create("BeginScreen", "staminaLabel", "staminaDescription", Reference.sprites.GetSprite("ico_stamina"));
		} else if (stringId == "agility") 
		{
			HelpersMessageScreen.Create("BeginScreen", "agilityLabel", "agilityDescription", Reference.sprites.GetSprite("ico_agility"));
		}
	}
}
