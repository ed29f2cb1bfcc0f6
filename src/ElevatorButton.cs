/*
 * A toggle for one elevator destination, driven by broadcasts from the elevator panel. Awake reads
 * the level's required persona level from storage and subscribes to ELEVATOR_PANEL_INIT. When that
 * event arrives, the button sets itself up as the current floor, as a locked destination or as an
 * open one. Being the current floor at init, or being switched on later, sends
 * ELEVATOR_BUTTON_CHOSEN with the button itself as data.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ElevatorButton : MonoBehaviour
{
    public string levelToGo = string.Empty;
    public GameObject youAreHere;
    public GameObject levelRequired;
    public Text levelFloorNumber;

    private Toggle toggle;
    private int requiredPersonaLevel;
    private Text levelRequiredLabel;

    void Awake()
    {
        // Returning here leaves toggle unset and registers no listeners, so the button never
        // reacts to the panel or to clicks.
        if (youAreHere == null || levelRequired == null)
        {
            Debug.LogWarning("[ElevatorButton] incorrect setup. 'youAreHere' or 'levelRequired' GameObjects fields or both are null");
            return;
        }

        // If storage is missing or has no detail for levelToGo, requiredPersonaLevel stays 0 and
        // the button is never locked.
        if (Reference.storage != null)
        {
            StorageProperty.LocationDetail location = Reference.storage.GetLocationDetail(levelToGo);
            if (location != null)
                requiredPersonaLevel = location.requiredPersonaLevel;
        }

        toggle = GetComponent<Toggle>();
        levelRequiredLabel = levelRequired.GetComponentInChildren<Text>();

        if (Reference.mess != null)
            Reference.mess.Listen(GameEvent.ELEVATOR_PANEL_INIT, OnElevatorPanelInit);

        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnElevatorPanelInit(MessageEvent e)
    {
        // The loaded scene is this button's target, so it is shown as the current floor and
        // announced at once.
        if (Application.loadedLevelName == levelToGo)
        {
            toggle.interactable = true;
            toggle.isOn = true;
            youAreHere.SetActive(true);
            levelRequired.SetActive(false);
            Reference.mess.Send(GameEvent.ELEVATOR_BUTTON_CHOSEN, new MessageEvent(this));
        }
        else
        {
            // For example, with storage level 3 and a required level of 5, the toggle is disabled
            // and the required-level badge is shown.
            toggle.interactable = Reference.storage.level >= requiredPersonaLevel;
            toggle.isOn = false;
            youAreHere.SetActive(false);
            levelRequired.SetActive(Reference.storage.level < requiredPersonaLevel);
            // Every digit is stripped from the current label before the number is appended, so
            // repeated inits don't pile up numbers: "X 4" becomes "X 7" when the required level is
            // 7.
            levelRequiredLabel.text = string.Format("{0} {1}", Regex.Replace(levelRequiredLabel.text, "[0-9]", string.Empty).Trim(), requiredPersonaLevel);
        }
    }

    private void OnValueChanged(bool valueChanged)
    {
        // onValueChanged fires when the toggle switches off too, and only the switch-on announces
        // a choice.
        if (toggle.isOn)
        {
            GUIManager.PlaySound("GUI_ButtonClick");
            Reference.mess.Send(GameEvent.ELEVATOR_BUTTON_CHOSEN, new MessageEvent(this));
        }
    }
}
