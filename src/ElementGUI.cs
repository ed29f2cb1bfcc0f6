/*
 * Wraps one MovieClip as a GUI element, optionally owned by a ContainerGUI. FIND uses that
 * container to resolve child clips relative to this clip. The class converts between the clip's
 * local position, its summed position up the display tree, and Unity world space, using the
 * reference camera and the GUI scale.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;

public class ElementGUI : IDisposable
{
    public string name;
    public object userData;

    protected MovieClip _mc;
    protected ContainerGUI _container;

    public ElementGUI()
    {

    }

    public ElementGUI(MovieClip mc) : this(mc, null)
    {
    }

    public ElementGUI(MovieClip mc, ContainerGUI container)
    {
        _mc = mc;
        _container = container;

        // Every element turns buttonMode on for its clip; the multi-button wrappers switch it back
        // off.
        _mc.buttonMode = true;
    }

    public T FIND<T>(string path) where T : DisplayObject
    {
        // This needs a container, which the one-argument constructor leaves null.
        return _container.GET<T>(mc, path);
    }

    public Vector2 position
    {
        get
        {            
            return new Vector2((_mc).x, (_mc).y);
        }
        set
        {            
            mc.x = value.x;
            mc.y = value.y;
        }
    }

    public Vector2 positionWorld
    {
        // Multiplying by the GUI scale gives pixels, and y is flipped because Unity screen
        // coordinates grow upward.
        get
        {
            // ** converte pra map
            Vector2 pos = LocalToGlobal(mc);

            // ** converte pra world
            Vector3 posWorld = Reference.camera.ScreenToWorldPoint(new Vector2(pos.x *  Reference.gui.scale, Screen.height - pos.y * Reference.gui.scale));

            return posWorld;
        }
        set
        {
            // offset is the summed position of all ancestors, so subtracting it turns the wanted
            // global point back into a local one. With ancestors at (100,50), scale 2 and screen
            // height 600, a world point landing at screen (400,300) becomes global (200,150), and
            // position becomes (100,100).
            Vector2 offset = LocalToGlobal(mc) - position;
            Vector3 posScreen = Reference.camera.WorldToScreenPoint(value);
            position = new Vector2(posScreen.x / Reference.gui.scale, (Screen.height - posScreen.y) / Reference.gui.scale) - offset;
        }
    }

    public void PlaySound(string name)
    {
        GUIManager.PlaySound(name, AudioOption.NONE);
    }

    public Vector2 LocalToGlobal(DisplayObject dobj)
    {
        Vector2 pos = Vector2.zero;

        DisplayObject dispObj = dobj;
        // Adds up x and y of the clip and of every ancestor; the parents' scale and rotation are
        // not applied.
        while (dispObj != null)
        {
            pos += new Vector2(dispObj.x, dispObj.y);
            dispObj = dispObj.parent;
        }

        return pos;
    }

    public MovieClip mc
    {
        get
        {
            return _mc;
        }
    }

    public virtual void Dispose()
    {
        // Only detaches the clip from its parent.
        if (mc.parent != null) mc.parent.removeChild(mc);
    }

    public virtual void Update()
    {

    }
}
