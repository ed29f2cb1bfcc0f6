/*
 * Keeps the begin screen's settings panel in step with the stored audio flags and the rating
 * state, and shows or hides the panel from its toggle. Awake subscribes to both begin-screen init
 * messages and OnDestroy removes them. The UI listeners and the rating event are added in OnEnable
 * and dropped in OnDisable. Each init message or rating attempt runs RefreshSettings, which copies
 * the stored flags back onto the toggles.
 */
using ValtaNor.GUIPackage;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BeginScreenSettingsPanel : MonoBehaviour 
{
	private GEAnim[] _anims;

	public Toggle settingsButton;
	public Toggle musicButton;
	public Toggle soundButton;
	public Button feedbackButton;

	/// <summary>
	/// Because the init messages are subscribed here and not in OnEnable, they still reach
	/// RefreshSettings while the panel is disabled, until the object is destroyed.
	/// </summary>
	private void Awake() 
	{
		if (Reference.mess != null) 
		{
			Reference.mess.Listen(GameEvent.BEGIN_SCREEN_INIT, OnBeginScreenInit);
			Reference.mess.Listen(GameEvent.BEGIN_MULTI_SCREEN_INIT, OnBeginScreenInit);
		}

		_anims = GetComponentsInChildren<GEAnim>();
	}

	private void OnEnable() 
	{
		// Uses PointerDown rather than onValueChanged; OnDisable leaves it, so each enable replaces
		// the earlier one.
		settingsButton.GetComponent<EventTrigger>().AddEventTrigger(OnSettingsButtonClick, EventTriggerType.PointerDown, true);
		musicButton.onValueChanged.AddListener(OnMusicButtonClick);
		soundButton.onValueChanged.AddListener(OnSoundButtonClick);
		feedbackButton.onClick.AddListener(OnFeedbackButtonClick);

		if (Reference.unirate != null) 
		{
			Reference.unirate.OnUserAttemptToRate += OnUserAttemptToRate;
		}
	}

	private void OnDisable() 
	{
		musicButton.onValueChanged.RemoveAllListeners();
		soundButton.onValueChanged.RemoveAllListeners();
		feedbackButton.onClick.RemoveAllListeners();	

		if (Reference.unirate != null) 
		{
			Reference.unirate.OnUserAttemptToRate -= OnUserAttemptToRate;
		}
	}

	private void OnDestroy() 
	{
		if (Reference.mess != null) 
		{
			Reference.mess.Remove(GameEvent.BEGIN_SCREEN_INIT, OnBeginScreenInit);
			Reference.mess.Remove(GameEvent.BEGIN_MULTI_SCREEN_INIT, OnBeginScreenInit);
		}
	}


	private void OnSettingsButtonClick() 
	{
		// Read first so that the refused-click branch can set the toggle against this value.
		var isSettingsPanelActive = settingsButton.isOn;

		var isAnimating = PageGUI.IsAnimating(_anims);
		// While any of the panel's animations is still running, the click is refused: isOn is set
		// to the opposite of the value read, and no sound or movement starts.
		if (isAnimating) 
		{
			settingsButton.isOn = !isSettingsPanelActive;
			return;
		}

		foreach (var anim in _anims) 
		{
			anim.Reset();
		}

		// A toggle that is on shows the panel with the show sound and MoveIn; a toggle that is off
		// hides it with the hide sound and MoveOut.
		if (isSettingsPanelActive) 
		{
			GUIManager.PlaySoundNotChannel("GUI_BeginScreen_Setting_Show", AudioOption.NONE);
			GUIAnimSystem.Instance.MoveIn(transform, true);
		} else 
		{
			GUIManager.PlaySoundNotChannel("GUI_BeginScreen_Setting_Hide", AudioOption.NONE);
			GUIAnimSystem.Instance.MoveOut(transform, true);
		}
	}

	private void OnMusicButtonClick(bool isOn) 
	{
		var music = Reference.sound.GetLocal(AudioOption.MUSIC);
		// The toggle shows "muted" when on, so a set from RefreshSettings keeps the stored flag.
		music.active = !isOn; // inversion
		Reference.sound.Save();
	}

	/// <summary>
	/// One toggle drives both SFX and GUI audio: on mutes both, off enables both, and a single Save
	/// then stores both flags.
	/// </summary>
	private void OnSoundButtonClick(bool isOn) 
	{
		var sfx = Reference.sound.GetLocal(AudioOption.SFX);
		sfx.active = !isOn; // inversion
		var gui = Reference.sound.GetLocal(AudioOption.GUI);
		gui.active = sfx.active; // put off gui audio as sfx
		Reference.sound.Save();
	}

	private void OnFeedbackButtonClick() 
	{
		Reference.unirate.PromptIfNetworkAvailable();
	}

	/// <summary>
	/// Re-runs RefreshSettings so that the feedback button picks up ratedThisVersion after a rating
	/// attempt.
	/// </summary>
	private void OnUserAttemptToRate() 
	{
		RefreshSettings();
	}

	private void OnBeginScreenInit(MessageEvent e) 
	{
		RefreshSettings();
	}

	/// <summary>
	/// Each toggle shows the muted state, so it is set to the negation of the stored active flag,
	/// and GUI audio is not read back. Feedback stays clickable until ratedThisVersion is set, and
	/// it is left as it was when there is no rating service.
	/// </summary>
	private void RefreshSettings() 
	{
		musicButton.isOn = !Reference.sound.GetLocal(AudioOption.MUSIC).active;
		soundButton.isOn = !Reference.sound.GetLocal(AudioOption.SFX).active;

		if (Reference.unirate != null) 
		{
			feedbackButton.interactable = !Reference.unirate.ratedThisVersion;
		}
	}
}
