/*
 * Runs a UniSWF menu layer: named pages are added as components, registered under a shared root
 * clip, and reached by scrolling that root toward the active page's position. Setting state fires
 * page callbacks and a PAGE_ACTIVATED event; the camera then eases over later updates and calls
 * OnFocus once it arrives. PlayFromTo tracks frame-range plays per clip, and each update ends the
 * finished ones and calls their delegates. The static helpers go through _inst, which OnAwake
 * sets, so OnAwake must run first.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.display.flash;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.swf;
using UnityEngine;

/// <summary>
/// One tracked frame-range play of a clip; _UpdateUniSwf handles only type 0, which ends at
/// endFrame.
/// </summary>
public class ListPlayDetail
{
    public int type = 0;
    public MovieClip mc;
    public int startFrame;
    public int endFrame;
    public float step;
    public float complete;
    public Action<MovieClip> completeDelegate;

    public ListPlayDetail(MovieClip mc, int startFrame, int endFrame, Action<MovieClip> completeDelegate)
    {
        this.mc = mc;
        this.startFrame = startFrame;
        this.endFrame = endFrame;
        this.completeDelegate = completeDelegate;
    }
    /// <summary>
    /// Equality and the hash rest only on mc, matching the one-entry-per-clip keying of _listPlay.
    /// </summary>
    public override bool Equals (object ob)
    {
        ListPlayDetail lpo = ob as ListPlayDetail;
        return lpo.mc == this.mc;
    }
    public override int GetHashCode ()
    {
        return mc.GetHashCode();
    }
}

public class GUIManager : MonoBehaviourExtension
{

    public float timeScrollPage;

    public string[] pages;
    public string[] preloadMovies;

    /// <summary>
    /// Checked in order; the first path that exists becomes the overlay camera name.
    /// </summary>
    public static readonly string[] CAMERA_PATHS = new string[] { "___System/CameraUniSWF", "___MenuSystem/CameraUniSWF", "___MenuSystem2/CameraUniSWF" };
    public static readonly Vector2 TARGET_RESOLUTION_SWF = new Vector2(2048f, 1536f);
    public static readonly string PATH_FLASH = "Flash/";

    protected Dictionary<string, PageGUI> _pages = new Dictionary<string, PageGUI>();
    protected List<ElementGUI> _updateElement = new List<ElementGUI>();
    /// <summary>
    /// _state is the active page name, _statePrev the one before it, and _stateTemp the last state
    /// whose page received OnFocus.
    /// </summary>
    protected string _state = string.Empty;
    protected string _stateTemp = string.Empty;
    protected string _statePrev = string.Empty;
    /// <summary>
    /// Holds at most one tracked play per clip; an entry is removed when it ends or is broken.
    /// </summary>
    protected Dictionary<MovieClip, ListPlayDetail> _listPlay = new Dictionary<MovieClip, ListPlayDetail>();
    protected static GUIManager _inst;
    protected Stage _stage;
    protected MovieClip _root;
    protected float _scale;

    protected Vector2 _velocity;
    protected Vector2 _position;

    private Sounds _sounds;

    /// <summary>
    /// Static, so localization and fonts load once per run even if the manager is created again.
    /// </summary>
    private static bool _isNeedLoadLocalization = true;

    void OnAwake()
    {
        _inst = this;

        _LocalizationLoad();

        foreach (var path in CAMERA_PATHS)
        {
            if (GameObject.Find(path) != null)
            {
                MovieClipOverlayCameraBehaviour.overlayCameraName = path;
                break;
            }
        }
        if (MovieClipOverlayCameraBehaviour.instance != null)
        {
            MovieClipOverlayCameraBehaviour.instance.stageScale = new Vector2(scale, scale);
        }
        // The scale setter also pushes the value to the overlay camera; a screen 1024 pixels wide
        // gives 1024 / 2048 = 0.5.
        scale = Screen.width / TARGET_RESOLUTION_SWF.x;

        _stage = MovieClipOverlayCameraBehaviour.instance.stage;
        // All pages hang under this root clip, so moving it through position scrolls every page at
        // once.
        _root = new MovieClip();
        _root.setFrame(1);
        _stage.addChild(_root);

        foreach (var mName in preloadMovies)
        {
            MovieClipPlayer.preloadSWF(PATH_FLASH + mName);
        }
        foreach (var name in pages)
        {
            ActivatePage(name);
        }
        _sounds = GetComponent<Sounds>();
    }

    private void _LocalizationLoad()
    {
        if (_isNeedLoadLocalization)
        {
            Localization.LoadAll("Localization/");
            Localization.SetActiveLanguage("English");

            FontManager.LoadFile("Flash/", "Latin");
            _isNeedLoadLocalization = false;
        }
    }

    void OnUpdate()
    {
        for (int i = 0; i < _updateElement.Count; i++)
        {
            _updateElement[i].Update();
        }

        // timeScrollPage is the SmoothDamp smooth time used when scrolling to the active page.
        _SetPositionCamera(timeScrollPage);

        _UpdateUniSwf();
    }

    void _UpdateUniSwf()
    {
        // Finished entries are gathered first because _EndAnim removes them from _listPlay, and
        // removing from a Dictionary while enumerating it throws.
        List<ListPlayDetail> list = new List<ListPlayDetail>();
        foreach (var kvp in _listPlay)
        {
            MovieClip mc = kvp.Value.mc;
            switch (kvp.Value.type)
            {
                case 0:
                    {
                        int endFrame = kvp.Value.endFrame;
                        // A clip that has stopped or left the stage counts as finished; this also
                        // completes plays that were started off stage.
                        if (!mc.isPlaying || mc.stage == null)
                        {
                            list.Add(kvp.Value);
                            continue;
                        }
                        // playState 1 ends once currentFrame reaches or passes endFrame, and
                        // playState 2 ends once it reaches or drops below it.
                        if ((mc.playState == 1 && mc.currentFrame >= endFrame) ||
                            (mc.playState == 2 && mc.currentFrame <= endFrame))
                            list.Add(kvp.Value);
                        continue;
                    }
            }
        }
        if (list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                _EndAnim(list[i]);
            }
        }
    }
    void _EndAnim(ListPlayDetail lpo)
    {
        // The clip is untracked before the delegate runs, so the delegate can start a new
        // PlayFromTo on the same clip.
        BreakPlay(lpo.mc);

        if (lpo.completeDelegate != null)
            lpo.completeDelegate(lpo.mc);
    }
    public void CancelActivatePage()
    {
        // Only empties the names that OnAwake would activate; pages already added stay.
        pages = new string[]{};
    }

    public bool IsActivatePage(string name)
    {
        // True only for pages registered through AddPage, not for pages merely added as
        // components.
        return _inst._pages.ContainsKey(name);
    }

    public PageGUI ActivatePage(string name)
    {
        // name is a component type name; the added component is cast to PageGUI.
        return (PageGUI)gameObject.AddComponent(name);
    }

    public void DeactivatePage(string name)
    {
        // Does nothing if no such component exists. Otherwise the page is told first, then
        // unregistered with its clip detached, then destroyed.
        PageGUI page = gameObject.GetComponent(name) as PageGUI;
        if (page != null)
        {
            page.OnRemovePage();
            RemovePage(page);
            UnityEngine.Object.Destroy(page);
        }
    }

    public PageGUI GetPage(string name)
    {
        return gameObject.GetComponent(name) as PageGUI;
    }

    public void PlayFromTo(MovieClip mc, object from, object to, Action<MovieClip> completeDelegate = null)
    {
        // A clip that is already tracked is ignored, so a running play cannot be replaced without
        // calling BreakPlay first.
        if (!_listPlay.ContainsKey(mc))
        {
            int begin = 0;
            int end = 0;

            // from may be "_START" (frame 1), "_CURRENT", a frame label or an int frame; anything
            // else, null included, throws ArgumentException.
            if (from is string)
            {
                string frame = from as string;
                switch (frame)
                {
                    case "_START":
                        begin = 1;
                        break;
                    case "_CURRENT":
                        begin = mc.currentFrame;
                        break;
                    default:
                        begin = mc.getFrameLabel(frame);
                        break;
                }
            }
            else if (from is int)
            {
                begin = (int)from;
            }
            else
            {
                throw new ArgumentException();
            }

            if (to is string)
            {
                string frame = to as string;
                switch (frame)
                {
                    case "_END":
                        end = mc.getTotalFrames();
                        break;
                    case "_CURRENT":
                        end = mc.currentFrame;
                        break;
                    default:
                        // A label prefixed with '_' means the frame just before that label:
                        // "_loop", with label loop on frame 20, gives 19.
                        if (frame[0] == '_')
                        {
                            end = mc.getFrameLabel(frame.TrimStart(new char[] { '_' })) - 1;
                        }
                        else
                        {
                            end = mc.getFrameLabel(frame);
                        }
                        break;
                }
            }
            else if (to is int)
            {
                end = (int)to;
            }
            else
            {
                throw new ArgumentException();
            }

            // Equal frames stop at once and call the delegate without tracking. An off-stage clip
            // jumps to end and is tracked, so an update that still finds it off stage completes
            // it. Otherwise the clip plays forward or backward from begin.
            if (begin == end)
            {
                mc.gotoAndStop(begin);
                if (completeDelegate != null)
                    completeDelegate(mc);
            }
            else if (mc.stage == null)
            {
                mc.gotoAndStop(end);
                _listPlay.Add(mc, new ListPlayDetail(mc, begin, end, completeDelegate));
            }
            else if (begin < end)
            {
                _listPlay.Add(mc, new ListPlayDetail(mc, begin, end, completeDelegate));
                mc.gotoAndPlay(begin);
            }
            else
            {
                _listPlay.Add(mc, new ListPlayDetail(mc, begin, end, completeDelegate));
                mc.gotoAndStop(begin);
                mc.playBackwards();
            }
        }
    }

    public void BreakPlay(MovieClip mc)
    {
        // Stops only tracked clips and, unlike _EndAnim, does not call the completion delegate.
        if (_listPlay.ContainsKey(mc))
        {
            _listPlay.Remove(mc);
            mc.stop();
        }
    }

    public bool IsPlay(MovieClip mc)
    {
        return _listPlay.ContainsKey(mc);
    }

    private void _SetPositionCamera(float factor)
    {
        PageGUI ppg;
        if (_pages.TryGetValue(_state, out ppg))
        {
            Vector2 pos = position;

            // SmoothDamp eases each axis toward the page with no speed cap; the 2-unit snap below
            // lets it land exactly, so the equality check can pass.
            pos.x = Mathf.SmoothDamp(pos.x, ppg.position.x, ref _velocity.x, factor, float.PositiveInfinity, Time.deltaTime);
            pos.y = Mathf.SmoothDamp(pos.y, ppg.position.y, ref _velocity.y, factor, float.PositiveInfinity, Time.deltaTime);

            if (Mathf.Abs(pos.x - ppg.position.x) <= 2f)
            {
                pos.x = ppg.position.x;
            }
            if (Mathf.Abs(pos.y - ppg.position.y) <= 2f)
            {
                pos.y = ppg.position.y;
            }
            position = pos;

            // OnFocus fires once per state change, and only after the scroll has arrived.
            if (_stateTemp != _state && position == ppg.position)
            {
                _InFocusPage();
                _stateTemp = _state;
            }
        }
    }
    private void _InFocusPage()
    {
        if (!String.IsNullOrEmpty(_state))
        {
            _pages[_state].OnFocus();
        }
    }
    private void _ChangePage()
    {
        // The new page is activated before the previous one is deactivated; names not in _pages
        // are skipped.
        if (!String.IsNullOrEmpty(_state) && _pages.ContainsKey(_state))
        {
            _pages[_state].OnActivePage();
        }
        if (!String.IsNullOrEmpty(_statePrev) && _pages.ContainsKey(_statePrev))
        {
            _pages[_statePrev].OnDectivePage();
        }
    }

    public static MovieClip NewMC()
    {
        MovieClip mc = new MovieClip();
        mc.setFrame(1);
        return mc;
    }

    public static void AddPage(PageGUI gui)
    {
        _inst._root.addChild(gui.root.mc);
        // Dictionary.Add throws on a name that is already registered; the name is also pushed on
        // top of the active page stack.
        _inst._pages.Add(gui.name, gui); 
        _inst._activePages.Add(gui.name);
    }

    public static void RemovePage(PageGUI gui)
    {
        // Pages that were never registered are ignored; PAGE_REMOVED is sent only when a messenger
        // exists.
        if (_inst._pages.ContainsKey(gui.name))
        {
            _inst._root.removeChild(gui.root.mc);
	        _inst._pages.Remove(gui.name);
            _inst._activePages.Remove(gui.name);
            if (Reference.mess != null)
            {
                Reference.mess.Send(GameEvent.PAGE_REMOVED, new MessageEvent(gui.name));
            }
	    }
    }

    protected List<string> _activePages = new List<string>();

    /// <summary>
    /// Names of the active pages in the order they were activated; the last is on top.
    /// </summary>
    public List<string> ActivePagesStack
    {
        get
        {
            // Returns the live list, not a copy, so changes made by callers alter the stack.
            return _activePages;
        }
    }

    /// <summary>
    /// The page activated last that is still active, or an empty string.
    /// </summary>
    public string TopActivePage
    {
        get
        {
            return _activePages.Count > 0 ? _activePages[_activePages.Count - 1] : string.Empty;
        }
    }

    /// <summary>
    /// Switches the texts to the language, keeps it as the saved choice and tells the listeners
    /// (the event carries the language's detail).
    /// </summary>
    public static void ChangeLanguage(string name)
    {
        // An empty or unknown name falls back to the active language, then to the basic one; if
        // that is still empty, nothing changes.
        if (string.IsNullOrEmpty(name) || !Localization.ContainsLanguage(name))
        {
            name = Localization.activeLanguageName ?? Localization.basicLanguageName;
        }
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        Localization.SetActiveLanguage(name);
        StorageProperty.LanguageDetail detail = null;
        if (Reference.storage != null)
        {
            Reference.storage.activeLanguage = name;
            Reference.storage.Save();
            detail = Reference.storage.GetLanguageDetail(name);
        }
        if (Reference.mess != null)
        {
            // Without storage or a stored detail, the event carries a new detail that uses the
            // name as both id and local name.
            Reference.mess.Send(GameEvent.LANGUAGE_CHANGED, new MessageEvent(detail ?? new StorageProperty.LanguageDetail { id = name, localName = name }));
        }
    }

    public Vector2 uniswfScreen
    {
        get
        {
            // Screen size in SWF units: 1024 x 768 at scale 0.5 gives 2048 x 1536.
            return new Vector2(Screen.width / scale, Screen.height / scale);
        }
    }

    public float scale
    {
        get
        {
            return _scale;
        }
        set
        {
            _scale = value;
            if (MovieClipOverlayCameraBehaviour.instance != null)
            {
                MovieClipOverlayCameraBehaviour.instance.stageScale = new Vector2(_scale, _scale);
            }
        }
    }

    public float factorTk2dCameraToWorld
    {
        get
        {
            // Takes the larger of the width and height ratios of App.TARGET_SCREEN to the screen.
            return Mathf.Max(App.TARGET_SCREEN.x / Screen.width, App.TARGET_SCREEN.y / Screen.height);
        }
    }

    public string state
    {
        get
        {
            return _state;
        }
        set
        {
            // Only a real change records the previous state, runs the page callbacks and sends
            // PAGE_ACTIVATED; the scroll and OnFocus follow in later updates.
            if (_state != value)
            {
                _statePrev = _state;
                _state = value;
                _ChangePage();
                if (Reference.mess != null)
                {
                    Reference.mess.Send(GameEvent.PAGE_ACTIVATED, new MessageEvent(value));
                }
            }
        }
    }
    public static Track PlaySound(string name, AudioOption opt = AudioOption.NONE)
    {
        // Adds GUI, ONLY_ONE and OVERRIDE to the caller's options and plays on the manager's
        // transform; PlaySoundNotChannel adds only GUI.
        return _inst._sounds.PlayCustom(name, AudioOption.GUI | AudioOption.ONLY_ONE | AudioOption.OVERRIDE | opt, _inst.transform);
    }

    public static Track PlaySoundNotChannel(string name, AudioOption opt = AudioOption.NONE)
    {
        return _inst._sounds.PlayCustom(name, AudioOption.GUI | opt, _inst.transform);
    }

    public static void Add(ElementGUI gui)
    {
        // Registered elements have Update called on every OnUpdate until they are removed.
        _inst._updateElement.Add(gui);
    }

    public static void Remove(ElementGUI gui)
    {
        _inst._updateElement.Remove(gui);
    }

    public Stage stage
    {
        get
        {
            return _stage;
        }
    }

    public Vector2 position
    {
        get
        {
            // Position is the negated root offset: a position of (100, 50) puts the root at (-100,
            // -50).
            return new Vector2(-_root.x, -_root.y);
        }
        set
        {
            _root.x = -value.x;
            _root.y = -value.y;
        }
    }
}
