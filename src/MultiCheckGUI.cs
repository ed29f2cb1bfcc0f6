/*
 * A frame-per-option group of CheckGUI toggles inside a child clip named "multiButton", with a
 * "label" TextField beside it. Each frame's "button" child becomes a CheckGUI, and its change, up,
 * down and leave events are raised again with this group as sender. Handlers can therefore tell
 * which option fired only through numButton or check.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;

public class MultiCheckGUI : ElementGUI
{
    public Action<MultiCheckGUI, MouseEvent> change, up, down, leave;
    
    private TextField _label;
    private CheckGUI[] _buttons;
    private MovieClip _multiButton;

    public MultiCheckGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {
        _label = mc.getChildByName<TextField>("label");
        _multiButton = mc.getChildByName<MovieClip>("multiButton");
        if (_multiButton != null)
        {
            _buttons = new CheckGUI[_multiButton.totalFrames];
            for (int idx = 0; idx < _buttons.Length; idx++)
            {
                _multiButton.setFrame(idx + 1);
                MovieClip mcB = _multiButton.getChildByName<MovieClip>("button");
                if (mcB != null)
                {
                    // Slot idx holds the check found on frame idx+1; frames with no such child
                    // leave null slots.
                    _buttons[idx] = new CheckGUI(mcB, _container);
                    _buttons[idx].change += _Change_Event;
                    _buttons[idx].up += _Up_Event;
                    _buttons[idx].down += _Down_Event;
                    _buttons[idx].leave += _Leave_Event;
                }
            }
        }
        _multiButton.stopAll();
        mc.buttonMode = false;        
    }

    private void _Leave_Event(CheckGUI btn, MouseEvent e)
    {
        if (leave != null)
            leave(this, e);
    }

    private void _Down_Event(CheckGUI btn, MouseEvent e)
    {
        if (down != null)
            down(this, e);
    }

    private void _Up_Event(CheckGUI btn, MouseEvent e)
    {
        if (up != null)
            up(this, e);
    }

    private void _Change_Event(CheckGUI btn, MouseEvent e)
    {
        if (change != null)
            change(this, e);
    }

    public CheckGUI check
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
            // Every frame switch clears the newly shown check, so a selected option always starts
            // unchecked.
            check.Uncheck();
        }
    }

    public string label
    {
        get
        {
            return _label.text;
        }
        set
        {
            _label.text = value;
        }
    }

    public bool active
    {
        get
        {
            // Reflects only the first check, while setting writes every non-null one.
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
