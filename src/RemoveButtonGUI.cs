/*
 * A check group with an extra "removeButton" child; a click on that child is raised again as
 * clickRemove with this object as sender.
 */
using System;

using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using pumpkin.geom;

public class RemoveButtonGUI : MultiCheckGUI
{
    public Action<RemoveButtonGUI, MouseEvent> clickRemove;
    public string nameID;

    private ButtonGUI _removeButton;

    public RemoveButtonGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {
        _removeButton = new ButtonGUI(mc.getChildByName<MovieClip>("removeButton"), _container);
        _removeButton.click += _Click;
        // Starts with every check inactive. The remove button is a separate ButtonGUI and is not
        // touched by active.
        active = false;
        mc.stopAll();
    }

    private void _Click(ButtonGUI btn, MouseEvent e)
    {
        if (clickRemove != null)
            clickRemove(this, e);
    }
}
