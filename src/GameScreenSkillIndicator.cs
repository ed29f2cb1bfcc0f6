/*
 * Sets a skill bar once in Awake from storage, on a scale from 0 to skillMax. The id is compared
 * in lower case, and health and power both show life.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreenSkillIndicator : MonoBehaviour
{
    //=========================================
    // Public Members:
    //=========================================

    public string id;

    public Slider value;
    
    //=========================================
    // Common Methods:
    //=========================================

    void Awake ()
    {
        var storage = Reference.storage;
        var ID = id.ToLower();

        value.minValue = 0;
        value.maxValue = storage.skillMax;
		 
        // An id that matches no case leaves the slider value untouched.
        if (ID == "health" || ID == "power")
        {
            value.value = storage.life;
        }
        else if (ID == "stamina")
        {
            value.value = storage.stamina;
        }
        else if (ID == "agility")
        {
            value.value = storage.agility;
        }
	}
	
    void Start()
    {

    }
}
