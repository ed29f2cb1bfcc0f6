/*
 * Runs the start menu page: it plays the intro, polls each frame for the logo clip and plays its
 * animation once, and starts the music and social service. A tap anywhere loads the main menu once
 * the saved level passes 1, otherwise the story, and a tap on the right half also selects network
 * play when multiplayer is on. When the page may be closed, a quit alert is shown, and choosing
 * yes quits the app.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.utils;
using ZenmeNix;

public class StartScreen : PageGUI
{
    private MovieClip _startScreen;
    private bool _isFindLogo = true;
    /// <summary>
    /// Tracks whether the alert handler is subscribed, so it is added once and removed in
    /// OnDisable.
    /// </summary>
    private bool _isEscDialog;
    private ButtonGUI _aboutButton;
	
	public StartScreen()
	{
	}

    protected override void OnAwake()
    {
        base.OnAwake();
        SetPagePosition(Vector2.zero);
        SetPageSnap(Side.NONE);
    }
    
    private void OnStart()
	{
        Init();
        // Init runs before LoadStartMenu, so the page's clip and listeners exist first.
        Reference.app.LoadStartMenu();
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        _startScreen = CreateMC("StartScreen.swf", "StartScreen");
		Reference.gui.PlayFromTo(_startScreen, "_START", "_END");

		_aboutButton = Add<ButtonGUI>(GET("*/aboutButton"));
		_aboutButton.click += _AboutButton_Click_Event;

		FontManager.Set(GET<TextField>("*/singleplayerButton/label/label/label"), "singlePlayer", "f84e0");
		SetSnap(GET("*/singleplayerButton/label"), Side.DOWN, 94);
        if (Labels.isMultiplayer)
        {
			FontManager.Set(GET<TextField>("*/multiplayerButton/label/label/label"), "multiPlayer", "f84e0");
            SetSnap(GET("*/multiplayerButton/label"), Side.DOWN, 94);
        }
        else
        {
			GET("*/multiplayerButton").visible = false;
        }

		_startScreen.addEventListener(MouseEvent.CLICK, _Click_Event);
        GetComponent<Sounds>().PlayCustom("Music", AudioOption.SFX);

        SocialPlugin.Instance.StartService();
    }

    protected void Update()
    {
        // The logo may not exist on the first frames, so its lookup repeats each frame until
        // found, and the animation then starts only once.
        if (_isFindLogo)
        {
            MovieClip logo = GET("*/logo");
            if (logo != null)
            {
                Reference.gui.PlayFromTo(GET("*/logo"), "_START", "_END", _CompleteAnimLogo);
                _isFindLogo = false;
            }
        }

        if (isPageCanBeClosed)
        {
            // The alert is shown on every frame this flag is true, while the handler is subscribed
            // only once.
            _BackButton();
        }
    }

    private void _CompleteAnimLogo(MovieClip mc)
    {
        GET("*/logo").stop();
    }

    private void _BackButton()
    {
        if (_isEscDialog == false)
        {
            EtceteraAndroidManager.alertButtonClickedEvent += _AlertButtonClickedEvent;
            _isEscDialog = true;
        }
        EtceteraPlugin.ShowAlert(Localization.Get("quitHead"), Localization.Get("quitText"), Localization.Get("yes"), Localization.Get("no"));
    }
    
    private void _AlertButtonClickedEvent(string button)
    {
        // The clicked label is compared against the localized yes text, so any other label leaves
        // the app running.
        if (Localization.Get("yes") == button)
        {
            Application.Quit();
        }
    }
    
    private void _Click_Event(CEvent e)
    {
        // Network play is chosen when the tap lies right of half the scaled stage width, for
        // example past 960 on a 1280 wide stage at scale 1.5, and only when multiplayer is
        // enabled.
        Reference.network.isSelectNetwork = (e as MouseEvent).stageX > Reference.gui.stage.width * Reference.gui.scale / 2 && Labels.isMultiplayer;
        LoadingScreen.Show();
        
        if (Reference.storage.level > 1)
        {
            Reference.gui.GapInvoke(() => { Reference.app.LoadMenu(); });
        }
        else
        {
            Reference.gui.GapInvoke(()=> { Reference.app.LoadStory(); });
        }
    }
    
    private void _AboutButton_Click_Event(ButtonGUI btn, MouseEvent e)
    {
        e.cancel();
        Reference.app.LoadAbout();
    }
    
    protected void OnDisable()
    {
        if (_isEscDialog == true)
        {
            EtceteraAndroidManager.alertButtonClickedEvent -= _AlertButtonClickedEvent;
            _isEscDialog = false;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnloadMC("StartScreen.swf");
    }
}
