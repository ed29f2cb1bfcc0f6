/*
 * On Awake, sets the slider range to 0..skillMax and its value from storage by lower-cased id.
 * Health or power use life; unknown ids leave the value as it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeScreenSkillIndicator : MonoBehaviour
{
	public string id;
	public Slider sliderValue;
	public Text textValue;
	public Button upgradeButton;

	void Awake()
	{
		StorageProperty storage = Reference.storage;
		string _id = id.ToLower();

		sliderValue.minValue = 0;
		sliderValue.maxValue = storage.skillMax;

		if(_id == "health" || _id == "power")
			sliderValue.value = storage.life;
		else if(_id == "stamina")
			sliderValue.value = storage.stamina;
		else if(_id == "agility")
			sliderValue.value = storage.agility;
	}

}
