/*
 * Uses the same frame-per-button layout as a multi-button, but the frames belong to a child clip
 * named "multiButton" that sits beside a "label" TextField. Each frame's "button" child becomes a
 * ButtonGUI whose events are forwarded with this object as sender. numButton switches frames and
 * stops playback, and label reads or writes the text.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;

public class MultiButtonLabelGUI : ElementGUI
{
    public Action<MultiButtonLabelGUI, MouseEvent> click, up, down, leave;

    private TextField _label;
    private ButtonGUI[] _buttons;
    private MovieClip _multiButton;

    public MultiButtonLabelGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {

        _label = mc.getChildByName<TextField>("label");
        _multiButton = mc.getChildByName<MovieClip>("multiButton");
        if (_multiButton != null)
        {
            _buttons = new ButtonGUI[_multiButton.totalFrames];
            for (int idx = 0; idx < _buttons.Length; idx++)
            {
                // setFrame takes 1-based frame numbers. After the loop the clip sits on its last
                // frame until stopAll runs, or until a later numButton set moves it.
                _multiButton.setFrame(idx + 1);
                MovieClip mcB = _multiButton.getChildByName<MovieClip>("button");
                if (mcB != null)
                {
                    _buttons[idx] = new ButtonGUI(mcB, _container);
                    _buttons[idx].click += _Click_Event;
                    _buttons[idx].up += _Up_Event;
                    _buttons[idx].down += _Down_Event;
                    _buttons[idx].leave += _Leave_Event;
                }
            }
        }
        _multiButton.stopAll();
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
            // The index is currentFrame - 1, so frame 3 returns the button stored in slot 2.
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
            // Stopping after the frame change keeps the clip on the chosen button instead of
            // letting it play on.
            _multiButton.stopAll();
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

    public TextField labelField
    {
        get
        {
            return _label;
        }
    }

    public bool active
    {
        get
        {
            // Only slot 0 is read, so the first frame must hold a button.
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
