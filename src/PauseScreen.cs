/*
 * Pause overlay for the game. On awake it builds the pause clip and a settings panel snapped to
 * the right and top edges, lowers music, mutes effects, and hides the loading screen on a later
 * GUI gap. When the panel's fade-in reaches fadeIn2, the restart, play, sound and music controls
 * are wired up and synced with the sound groups. Play, or the play button, fades the panel out,
 * then deactivates the page, sets GUI state back to GameScreen and resumes the level. OnDisable
 * restores music to 0.33 and effects to 0.5.
 */
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

public class PauseScreen : PageGUI {
	MovieClip _pauseScreen;
	MovieClip _settingPanelScreen;

	ButtonGUI _homeButton;
	CheckGUI _soundCheck;
	CheckGUI _musicCheck;
	ButtonGUI _replayButton;
	ButtonGUI _playButton;
    /// <summary>
    /// Edge margin for the settings panel; the snap offsets in Init work out to 50 - 75 + 45 = 20
    /// from the right and 50 - 75 + 50 = 25 from the top.
    /// </summary>
    Vector2 BORDER = new Vector2 (50, 50); 


	public PauseScreen () : base () {
	}



	protected override void OnAwake () {
		base.OnAwake ();
		SetPagePosition (Vector2.zero);
		SetPageSnap (PageGUI.Side.NONE);

		Init ();
		// The loading screen is hidden through GapInvoke rather than at once.
		Reference.gui.GapInvoke (GapInit);
	}

	void GapInit () {
		LoadingScreen.Hide ();
	}

    protected void OnDisable () {
        Reference.sound.GetLocal (AudioOption.MUSIC).volume = 0.33f;
        Reference.sound.GetLocal(AudioOption.SFX).volume = 0.5f;
    }

	void Init () {
		_pauseScreen = CreateMC ("GameScreen.swf", "PauseScreen", true);
		_pauseScreen.stopAll ();
		SetSnap (_pauseScreen, PageGUI.Side.CENTER_HORIZONTAL, 0);
        _pauseScreen.stopAll ();

		_settingPanelScreen = CreateMC ("GameScreen.swf", "PlayButton", true);
		SetSnap (_settingPanelScreen, PageGUI.Side.RIGHT, BORDER.x - 75 + 45);
		SetSnap (_settingPanelScreen, PageGUI.Side.UP, BORDER.y - 75 + 50);
		PlayFromTo (_settingPanelScreen, "fadeIn", "fadeIn2", _AnimFadeIn);
		GET (_settingPanelScreen, "pauseButton").stopAll ();
        FontManager.Set (this.GET<TextField> ("*/pauseLabel/pauseLabel"), "pauseLabel", "f96e1");
        // Music drops to 0.15 and effects to silence while paused; OnDisable sets them back.
        Reference.sound.GetLocal (AudioOption.MUSIC).volume = 0.15f;
        Reference.sound.GetLocal(AudioOption.SFX).volume = 0f;
    }

	/// <summary>
	/// The controls exist only after this runs, so _Refresh and the button handlers depend on the
	/// fade-in having reached fadeIn2.
	/// </summary>
	void _AnimFadeIn (MovieClip mc) {
		PlayFromTo (_settingPanelScreen, "fadeIn2", "main", null);
		_replayButton = this.Add<ButtonGUI> (GET (_settingPanelScreen, "restartButton"));
		_playButton = this.Add<ButtonGUI> (GET (_settingPanelScreen, "playButton"));
		_soundCheck = this.Add<CheckGUI> (GET (_settingPanelScreen, "soundButton"));
		_musicCheck = this.Add<CheckGUI> (GET (_settingPanelScreen, "musicButton"));

		_replayButton.click += _replayButton_Click_Event;
		_playButton.click += _playButton_Click_Event;
		_soundCheck.change += _soundButton_Change_Event;
		_musicCheck.change += _musicButton_Change_Event;	
		_Refresh ();
	}

	public void Play () {
        _playButton_Click_Event(null, null);
	}

	void OnUpdate () {
		// The page takes input only while GUI state names it, so it goes idle while a dialog such
		// as RestartMessageScreen holds the state.
		root.isActive = Reference.gui.state == name;
        if (Input.GetKeyDown (KeyCode.Escape)) {
            _replayButton_Click_Event (null, null);
        }
	}

	void _Refresh () {
		_soundCheck.isCheck = Reference.sound.GetLocal (AudioOption.SFX).active;
		_musicCheck.isCheck = Reference.sound.GetLocal (AudioOption.MUSIC).active;
	}

	/// <summary>
	/// Flips effects on or off, makes GUI sounds follow the same setting, saves the sound settings
	/// and re-syncs both checkboxes.
	/// </summary>
	void _soundButton_Change_Event (CheckGUI btn, pumpkin.events.MouseEvent e) {
		var group = Reference.sound.GetLocal (AudioOption.SFX);
		group.active = !group.active;
		Reference.sound.GetLocal (AudioOption.GUI).active = group.active;
		Reference.sound.Save ();
		_Refresh ();
	}

	void _musicButton_Change_Event (CheckGUI btn, pumpkin.events.MouseEvent e) {
		var group = Reference.sound.GetLocal (AudioOption.MUSIC);
		group.active = !group.active;
		Reference.sound.Save ();
		_Refresh ();
	}

	void _replayButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
		    // Opens at most one restart dialog, passing this page's name so state returns here on
		    // cancel.
		    if (!Reference.gui.IsActivatePage ("RestartMessageScreen")) {
                    RestartMessageScreen.Create(name);
			}
	}

	void _playButton_Click_Event (ButtonGUI btn, pumpkin.events.MouseEvent e) {
		BreakPlay (_settingPanelScreen);
		// Closing and resuming the level wait until the fadeOut animation finishes.
		PlayFromTo (_settingPanelScreen, "main", "fadeOut", x=> _Close () );
    }

    void _Close () {
        Reference.gui.DeactivatePage ("PauseScreen");
        Reference.gui.state = "GameScreen";
        Reference.level.Play ();
    }
}
