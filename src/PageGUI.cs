/*
 * A base Unity component for a screen page. In OnAwake it builds a root ContainerGUI over a fresh
 * clip named after the concrete class and registers itself with GUIManager; in OnDestroy it
 * unregisters and disposes that root. Subclasses create clips from swf files under
 * GUIManager.PATH_FLASH, wrap them as elements through Add, and look up children with the GET
 * wrappers, all of which go through the root. SetSnap and SetPageSnap place content against screen
 * edges in swf units, where the screen size is Screen size divided by Reference.gui.scale.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.swf;

public class PageGUI : MonoBehaviourExtension
{
    /// <summary>
    /// These are flag values that can be combined. For each axis the snap methods test LEFT before
    /// RIGHT before centre, and UP before DOWN before centre, so conflicting flags resolve to the
    /// earlier one. HORIZONTAL_CENTER is another name for CENTER_HORIZONTAL.
    /// </summary>
    public enum Side
    {
        NONE = 0,

        LEFT = 1,
        RIGHT = 2,
        UP = 4,
        DOWN = 8,
        CENTER_HORIZONTAL = 16,
        CENTER_VERTICAL = 32,
        HORIZONTAL_CENTER = CENTER_HORIZONTAL,
    }

    /// <summary>
    /// True while any of the animations is still running.
    /// </summary>
    public static bool IsAnimating(params GEAnim[] anims)
    {
        if (anims == null)
        {
            return false;
        }
        foreach (GEAnim anim in anims)
        {
            if (anim != null && anim.IsAnimating())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The back key (Escape) was pressed this frame and this page is the top active page.
    /// </summary>
    protected bool isPageCanBeClosed
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Escape) && Reference.gui != null && Reference.gui.TopActivePage == name;
        }
    }

    private Vector2 _position;
    private Vector2 _positionSnap;
    private string _name;
    private ContainerGUI _root;

    public PageGUI()
    {
    }

    public ContainerGUI root
    {
        get
        {
            return _root;
        }
    }

    protected virtual void OnAwake()
    {
        // The runtime type name becomes the page name, the root clip's name and the swf file used
        // by CreateMC(name, page).
        _name = GetType().Name;

        _root = new ContainerGUI(GUIManager.NewMC());
        _root.mc.name = _name;

        GUIManager.AddPage(this);
    }

    protected virtual void OnDestroy()
    {
        GUIManager.RemovePage(this);

        _root.Dispose();
    }

    public virtual void OnRemovePage()
    {
    }

    public virtual void OnFocus()
    {
    }

    public virtual void OnActivePage()
    {       
    }

    public virtual void OnDectivePage()
    {
    }    

    /// <summary>
    /// Moves mc so its bounds sit indentation units inside the chosen screen edge. With screen
    /// width 1920, scale 2, parent offset 100, bounds.right 50 and indentation 10, RIGHT gives x =
    /// -100 + 960 - 50 - 10 = 800, which puts the right edge at 950, ten units from 960. The centre
    /// modes place mc's origin, not its bounds, at the middle.
    /// </summary>
    public void SetSnap(MovieClip mc, Side side, float indentation)
    {
        Vector2 pos = LocalToGlobal(mc);

        if ((side & Side.LEFT) != 0)
            mc.x = -pos.x - mc.getBounds(mc).left + indentation;
        else if ((side & Side.RIGHT) != 0)
            mc.x = -pos.x + Screen.width / Reference.gui.scale - mc.getBounds(mc).right - indentation;
        else if ((side & Side.CENTER_HORIZONTAL) != 0)
            mc.x = -pos.x + Screen.width / Reference.gui.scale / 2f + indentation;

        if ((side & Side.UP) != 0)
            mc.y = -pos.y - mc.getBounds(mc).top + indentation;
        else if ((side & Side.DOWN) != 0)
            mc.y = -pos.y + Screen.height / Reference.gui.scale - mc.getBounds(mc).bottom - indentation;
        else if ((side & Side.CENTER_VERTICAL) != 0)
            mc.y = -pos.y + Screen.height / Reference.gui.scale / 2f + indentation;
    }

    public Vector2 LocalToGlobal(DisplayObject dobj)
    {
        Vector2 pos = Vector2.zero;

        // Unlike the ElementGUI version, this starts at the parent, so mc's own offset is left
        // out, and it stops before the topmost ancestor, whose position is left out too.
        DisplayObject dispObj = dobj.parent;
        while (dispObj != null && dispObj.parent != null)
        {
            pos += new Vector2(dispObj.x, dispObj.y);
            dispObj = dispObj.parent;
        }

        return pos;
    }

    public void SetPagePosition(Vector2 pos)
    {
        // Only _position moves the root clip; the snap offset is added in just the position
        // property.
        _position = pos;
        _root.mc.x = _position.x;
        _root.mc.y = _position.y;
    }
    public MovieClip GET(string path)
    {
        return _root.GET<MovieClip>(path);
    }

    public MovieClip GET(MovieClip mc, string path)
    {
        return _root.GET<MovieClip>(mc, path);
    }

    public T GET<T>(MovieClip mc, string path) where T : DisplayObject
    {
        return _root.GET<T>(mc, path);
    }

    public T GET<T>(string path) where T : DisplayObject
    {
        return _root.GET<T>(path);
    }

    /// <summary>
    /// Records how far a target-resolution layout must shift to sit at a screen edge. With
    /// Screen.width 1920, scale 1.5 and a target width of 1024, RIGHT gives 1280 - 1024 = 256 and
    /// CENTER_HORIZONTAL gives 128. An axis with none of its flags set keeps its previous value.
    /// </summary>
    public void SetPageSnap(Side side)
    {
        if ((side & Side.LEFT) != 0)
            _positionSnap.x = 0;
        else if ((side & Side.RIGHT) != 0)
            _positionSnap.x = Screen.width / Reference.gui.scale - GUIManager.TARGET_RESOLUTION_SWF.x;
        else if ((side & Side.CENTER_HORIZONTAL) != 0)
            _positionSnap.x = (Screen.width / Reference.gui.scale - GUIManager.TARGET_RESOLUTION_SWF.x) / 2f;

        if ((side & Side.UP) != 0)
            _positionSnap.y = 0;
        else if ((side & Side.DOWN) != 0)
            _positionSnap.y = Screen.height / Reference.gui.scale - GUIManager.TARGET_RESOLUTION_SWF.y;
        else if ((side & Side.CENTER_VERTICAL) != 0)
            _positionSnap.y = (Screen.height / Reference.gui.scale - GUIManager.TARGET_RESOLUTION_SWF.y) / 2f;
    }

    public void PlayFromTo(MovieClip mc, object from, object to, Action<MovieClip> completeDelegate = null)
    {
        Reference.gui.PlayFromTo(mc, from, to, completeDelegate);
    }

    public void BreakPlay(MovieClip mc)
    {
        Reference.gui.BreakPlay(mc);
    }

    public bool IsPlay(MovieClip mc)
    {
        return Reference.gui.IsPlay(mc);
    }

    public MovieClip CreateBehaviourMC(string path, string name, bool addToRoot = false)
    {
        // Awake is called directly once the swf and symbol are set, before movieClip is read and
        // returned.
        MovieClipBehaviour movieClipBehaviour = gameObject.AddComponent<MovieClipBehaviour>();
        movieClipBehaviour.drawScale = Vector2.one;
        movieClipBehaviour.swf = GUIManager.PATH_FLASH + path;
        movieClipBehaviour.symbolName = name;
        movieClipBehaviour.Awake();
        
        if (addToRoot)
            _root.mc.addChild(movieClipBehaviour.movieClip);

        return movieClipBehaviour.movieClip;
    }

    /// <summary>
    /// isSupportingUISoftMask marks a clip drawn under a uGUI soft mask; it changes nothing here.
    /// </summary>
    public MovieClip CreateMC(string path, string name, bool addToRoot = true, bool isSupportingUISoftMask = false)
    {
        MovieClip mc = new MovieClip(GUIManager.PATH_FLASH + path, name);
        if (addToRoot)
            _root.mc.addChild(mc);

        return mc;
    }

    public void UnloadMC(string path)
    {
        MovieClipPlayer.unloadSwf(GUIManager.PATH_FLASH + path);
    }

    /// <summary>
    /// Loads the named symbol from the page's own swf, PATH_FLASH plus the class name plus ".swf",
    /// on page 0.
    /// </summary>
    public MovieClip CreateMC(string name, bool addToRoot = true)
    {
        return CreateMC(name, 0, addToRoot);
    }

    public MovieClip CreateMC(string name, int page, bool addToRoot = false)
    {
        MovieClip mc = new MovieClip(GUIManager.PATH_FLASH + _name + ".swf", name);
        // When the root is paged, the child is added while the root shows the requested frame, and
        // the old frame is restored afterwards. In this branch addToRoot is ignored, and the clip
        // is always added.
        if (_root.isPages)
        {
            int oldPage = _root.page;
            _root.page = page;
            _root.mc.addChild(mc);
            _root.page = oldPage;
        }
        else if (addToRoot)
            _root.mc.addChild(mc);

        return mc;
    }

    public T Add<T>(MovieClip mc) where T : ElementGUI
    {
        return _root.Add<T>(mc);
    }

    public void Add<T>(string path, Action<ElementGUI> completeDelegate = null) where T : ElementGUI
    {
        _root.Add<T>(path, completeDelegate);
    }

    public void Remove(ElementGUI gui)
    {
        _root.Remove(gui);
    }

    public Vector2 position
    {
        get
        {
            return _position + _positionSnap;
        }
    }

    public string name
    {
        get
        {
            return _name;
        }
    }
}
