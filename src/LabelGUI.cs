/*
 * An element that exposes the TextField named "label" under its clip: its text, the field itself
 * and its scale.
 */
using UnityEngine;

using pumpkin.events;
using pumpkin.display;
using pumpkin.text;

public class LabelGUI : ElementGUI
{
    private TextField _label;

    public LabelGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {
        // The field is found through FIND, so the element needs a container, and the child must be
        // named exactly "label".
        _label = FIND<TextField>("label");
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

    public Vector2 labelScale
    {
        get
        {
            return new Vector2(labelField.scaleX, labelField.scaleY);
        }
        set
        {
            labelField.scaleX = value.x;
            labelField.scaleY = value.y;
        }
    }
}
