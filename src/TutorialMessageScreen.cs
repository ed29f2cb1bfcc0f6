/*
 * Shows a tutorial message page whose frame comes from the index given to Create. Clicking its
 * image or pressing Escape closes it, returns the GUI state to the calling page if that page is
 * still active, and calls Play on the level.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using ArrayList = System.Collections.ArrayList;
using System.Collections;

public class TutorialMessageScreen : PageGUI
{
    private MovieClip _messageScreen;
    private ButtonLabelGUI _shopButton;
    private string _screenCall;

    private int _index;

    public static void Create(string screenCall, int index)
    {
        if (Reference.gui != null)
        {
            string pageName = typeof(TutorialMessageScreen).Name;
            // Does nothing when the page is already active, so the caller name and index of the
            // first call are kept.
            if (Reference.gui.IsActivatePage(pageName) == false)
            {
                Reference.gui.ActivatePage(pageName);
                Reference.gui.state = pageName;

                TutorialMessageScreen screen = Reference.gui.GetPage(pageName) as TutorialMessageScreen;
                screen._screenCall = screenCall;
                screen._index = index;
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected void OnStart()
    {
        Reference.gui.state = name;
        SetPagePosition(Vector2.zero);
        SetPageSnap(Side.NONE);
        _messageScreen = CreateMC("TutorialScreen.swf", "TutorialScreen");
        _messageScreen.stopAll();
        // Centres the message on the screen by placing it at half the screen size.
        _messageScreen.SetPosition(Reference.gui.uniswfScreen / 2);
        Init();
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
        // The stored index is used directly as the frame number.
        _messageScreen.setFrame(_index);
        _messageScreen.getChildByName("image").addEventListener(MouseEvent.CLICK, _Click_Event);
    }

    private void OnUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _Click_Event(null);
        }
    }

    private void _Click_Event(CEvent e)
    {
        _Close();
    }

    private void _Close()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Hide");
        Reference.gui.DeactivatePage(name);
        // State goes back to the caller only when that page is still active; otherwise it is left
        // as set.
        if (string.IsNullOrEmpty(_screenCall) == false && Reference.gui.IsActivatePage(_screenCall))
        {
            Reference.gui.state = _screenCall;
        }
        // Called on every close, whatever the caller was.
        Reference.level.Play();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnloadMC("TutorialScreen.swf");
    }
}
