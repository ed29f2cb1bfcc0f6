/*
 * Keeps one music source alive across scene loads and picks its clips from game events and the app
 * state. _Init runs at start and after each scene load; it subscribes to the finish and
 * menu-switch messages and starts the track for the current state. Clip names join a track id and
 * a part, so a track plays its "Start" clip and then its "Loop" clip. Update polls the music group
 * every frame to follow its volume and on/off switch, and to move on when a clip ends.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviourExtension
{
    string              _backgroundMusicId;
    string              _backgroundMusicName;
    Sounds              _sounds;
    bool                _isPlayNext = true;
    bool                _wasPlaying;

    private void Awake()
    {
        // A player that arrives with a newly loaded scene destroys itself, so the persistent
        // player stays the only one.
        if(FindObjectsOfType(typeof(MusicPlayer)).Length > 1)
        {
            DestroyImmediate(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }
    
    private void Start()
    {
        _Init();
	}

    private void _Init()
    {
        if(Reference.mess != null && Reference.sound != null)
        {
            Reference.mess.Listen(GameEvent.GAME_FINISH, _Game_Finish_Event);
            Reference.mess.Listen(GameEvent.GAME_MENU_SWITCH, _Game_Menu_Switch_Event);

            var m = Reference.sound.GetLocal(AudioOption.MUSIC);
            m.volume = 0.33f;

            var s = Reference.sound.GetLocal(AudioOption.SFX);
            s.volume = 0.5f;

            _Game_Menu_Switch_Event(null);
        }
        else
        {
            D.Log("[MusicPlayer] _Init() skipped");
        }
    }

    private void Update()
    {
        var group = Reference.sound[AudioOption.MUSIC];
        if (audio.isPlaying)
        {
            _wasPlaying = true;
            if (_isPlayNext && audio.time >= audio.clip.length)
            {
                _NextBackgrondMusic();
            }
            audio.volume = group.volume;
            // Clearing _wasPlaying means that, once the group is on again, this clip resumes with
            // Play instead of skipping to the next one.
            if (!group.active)
            {
                audio.Pause();
                _wasPlaying = false;
            }
        }
        else
        {
            if (group.active)
            {
                // Being stopped after playing means the clip ended between frames, so the next
                // clip follows.
                if (_wasPlaying && _isPlayNext)
                {
                    _NextBackgrondMusic();
                }
                else
                {
                    audio.Play();
                }
            }
        }
    }
    
    private void OnLevelWasLoaded(int level)
    {
        _Init();        
    }
    
    #region Sounds

    private void _Game_Menu_Switch_Event(MessageEvent e)
    {
        _isPlayNext = true;
        _StartBackgrondMusic();

    }

    private void _Game_Finish_Event(MessageEvent e)
    {
        _isPlayNext = true;
        _PlayBackgrondMusic("OverMusic", string.Empty);
    }

    private void _NextBackgrondMusic()
    {
        // After the finish music, the menu track starts from its intro. Other tracks continue with
        // their loop, e.g. "GameMusicStart" is followed by "GameMusicLoop".
        if (_backgroundMusicName == "OverMusic")
        {
            _PlayBackgrondMusic("MenuMusic", "Start");
        }
        else
        {
            _PlayBackgrondMusic(_backgroundMusicId, "Loop");
        }


    }

    private void _StartBackgrondMusic(Track track=null)
    {
        string trackName;
        switch (Reference.app.stateGame)
        {
            case AppManager.StateGame.GAME:
                trackName = "GameMusic";
                break;
            default:
                trackName = "MenuMusic";
                break;
        }
        // The track restarts only on a new id, so the music keeps going while the player moves
        // between menu screens.
        if (string.IsNullOrEmpty(_backgroundMusicName) || trackName != _backgroundMusicId)
        {
            _PlayBackgrondMusic(trackName, "Start");
        }

    }

    private void _PlayBackgrondMusic(string id, string type)
    {

        _backgroundMusicName = id + type;
        _backgroundMusicId = id;

        audio.clip = sounds.GetSound(_backgroundMusicName);
        // A new clip has not played yet, so Update must not take its stopped state for an ended
        // track.
        _wasPlaying = false;
        if (Reference.sound[AudioOption.MUSIC].active)
        {
            audio.Play();
        }
    }
    #endregion

    
    public Sounds sounds
    {
        get
        {
            if(_sounds == null)
            {
                _sounds = GetComponent<Sounds>();
            }
            return _sounds;
        }
    }
}
