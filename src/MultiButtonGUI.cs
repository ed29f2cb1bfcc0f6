/*
 * Treats each frame of its own clip as holding a different button. It wraps each frame's "button"
 * child in a ButtonGUI and raises their click, up, down and leave events again with itself as
 * sender. numButton selects the frame, and button returns the wrapper for the current frame.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;

public class MultiButtonGUI : ElementGUI
{
    public Action<MultiButtonGUI, MouseEvent> click, up, down, leave;
    
    private ButtonGUI[] _buttons;
    private MovieClip _multiButton;

    public MultiButtonGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {
        _multiButton = mc;
        if (_multiButton != null)
        {
            _buttons = new ButtonGUI[_multiButton.totalFrames];
            for (int idx = 0; idx < _buttons.Length; idx++)
            {
                // Frames are 1-based while the array is 0-based, so frame idx+1 fills slot idx. A
                // frame without a "button" child leaves its slot null.
                _multiButton.setFrame(idx + 1);
                MovieClip mcB = _multiButton.getChildByName<MovieClip>("button");
                if (mcB != null)
                {
                    // These ButtonGUI objects are built directly rather than through the
                    // container, so they are not in its element list.
                    _buttons[idx] = new ButtonGUI(mcB, _container);
                    _buttons[idx].click += _Click_Event;
                    _buttons[idx].up += _Up_Event;
                    _buttons[idx].down += _Down_Event;
                    _buttons[idx].leave += _Leave_Event;
                }
            }
        }
        _multiButton.stopAll();
        // buttonMode is switched off on the outer clip, so only the inner buttons act as buttons.
        mc.buttonMode = false;
    }

    private void _Leave_Event(ButtonGUI btn, MouseEvent e)
    {
        if (leave != null)
            leave(this, e);
    }

    private void _Down_Event(ButtonGUI btn, MouseEvent e)
    {
        if (down != null)
            down(this, e);
    }

    private void _Up_Event(ButtonGUI btn, MouseEvent e)
    {
        if (up != null)
            up(this, e);
    }

    private void _Click_Event(ButtonGUI btn, MouseEvent e)
    {
        if (click != null)
            click(this, e);
    }

    public ButtonGUI button
    {
        get
        {
            return _buttons[_multiButton.currentFrame - 1];
        }
    }

    public int numButton
    {
        get
        {
            return _multiButton.currentFrame;
        }
        set
        {
            _multiButton.setFrame(value);
        }
    }

    public bool active
    {
        get
        {
            // Reads only the first slot, while the setter updates every non-null slot.
            return _buttons[0].active;
        }
        set
        {
            for (int i = 0; i < _buttons.Length; i++)
                if (_buttons[i] != null)
                    _buttons[i].active = value;
        }
    }
}
