/*
 * Holds a set of ElementGUI wrappers built over child clips of one root MovieClip, and finds
 * children by slash-separated paths. Elements are created by reflection and kept in a list, so
 * Dispose can tear them down along with the container. A path that cannot be resolved yet is
 * queued and retried on every Update until its clip appears; the element is then built and its
 * callback fires. When isPages is set, the frames of the root clip act as pages.
 */
using System;
using System.Collections.Generic;

using pumpkin.events;

public class ContainerGUI : ElementGUI
{
    public bool isPages;

    protected List<ElementGUI> _elements = new List<ElementGUI>();
    protected List<LateAddDetail> _listToAdd = new List<LateAddDetail>();

    public bool isActive = true;

    public ContainerGUI(pumpkin.display.MovieClip mc)
    {
        _mc = mc;
        // The container registers itself with GUIManager here and is removed from it again in
        // Dispose.
        GUIManager.Add(this);
    }

    public override void Dispose()
    {
        base.Dispose();

        foreach (ElementGUI obj in _elements)
            obj.Dispose();

        GUIManager.Remove(this);
    }

    public T Add<T>(pumpkin.display.MovieClip mc) where T : ElementGUI
    {
        return (T)CreateGUI(typeof(T), mc);
    }

    public void Add<T>(string path, Action<ElementGUI> completeDelegate) where T : ElementGUI
    {
        pumpkin.display.MovieClip mc = GET<pumpkin.display.MovieClip>(path);
        // A failed lookup queues the request instead of failing, so completeDelegate may run on a
        // later Update rather than during this call.
        if (mc == null)
            _listToAdd.Add(new LateAddDetail() { path = path, type = typeof(T), completeDelegate = completeDelegate });
        else
        {
            ElementGUI elemGUI = CreateGUI(typeof(T), mc);
            if (completeDelegate != null)
                completeDelegate(elemGUI);
        }
    }

    public void Remove(ElementGUI gui)
    {
        gui.Dispose();
        _elements.Remove(gui);
    }

    public ElementGUI CreateGUI(Type type, pumpkin.display.MovieClip mc)
    {
        // The type needs a public constructor taking (MovieClip, ContainerGUI);
        // Activator.CreateInstance throws if there is none.
        ElementGUI elemGUI = (ElementGUI)Activator.CreateInstance(type, mc, this);
        _elements.Add(elemGUI);
        return elemGUI;
    }

    public List<ElementGUI> GetElements()
    {
        return _elements;
    }

    public T GET<T>(string path) where T : pumpkin.display.DisplayObject
    {
        return (T)_GET(mc, path);
    }

    public T GET<T>(pumpkin.display.DisplayObject dob, string path) where T : pumpkin.display.DisplayObject
    {
        return (T)_GET(dob, path);
    }

    private pumpkin.display.DisplayObject _GET(pumpkin.display.DisplayObject dob, string name)
    {
        string[] path = name.Split("/".ToCharArray());
        pumpkin.display.DisplayObject curDob = dob;
        for (int idx = 0; idx < path.Length; idx++)
            if (curDob != null)
            {
                if (path[idx] != "*")
                    curDob = curDob.getChildByName(path[idx]);
                else
                    curDob = curDob.getChildAt(0);
            }

        return curDob;
    }

    public override void Update()
    {
        for (int idx = 0; idx < _listToAdd.Count; idx++)
        {
            pumpkin.display.MovieClip mc = GET<pumpkin.display.MovieClip>(_listToAdd[idx].path);
            if (mc != null)
            {
                ElementGUI elemGUI = CreateGUI(_listToAdd[idx].type, mc);

                if (_listToAdd[idx].completeDelegate != null)
                    _listToAdd[idx].completeDelegate(elemGUI);

                // Decrementing idx after RemoveAt stops the loop from skipping the entry that
                // shifts into this slot.
                _listToAdd.RemoveAt(idx--);
            }
        }
    }

    public int page
    {
        get
        {
            // Pages are frames of the root clip, so page is its current frame. Without isPages,
            // page and pageTotal both read 0 and setting page does nothing.
            return isPages ? ((pumpkin.swf.MovieClipPlayer)mc).currentFrame : 0;
        }
        set
        {
            if(isPages)
                ((pumpkin.swf.MovieClipPlayer)mc).setFrame(value);
        }
    }
    public int pageTotal
    {
        get
        {
            return isPages ? ((pumpkin.swf.MovieClipPlayer)mc).totalFrames : 0;
        }
    }

    protected struct LateAddDetail
    {
        public string path;
        public Type type;
        public Action<ElementGUI> completeDelegate;
    }
}
