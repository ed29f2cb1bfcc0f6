/*
 * Hides the bar at val 1 or above. Otherwise it clips val times the height off the top and shifts
 * the bar up by the same amount.
 */
using UnityEngine;

using pumpkin.display;

public class InvVerticalBarGUI : BarGUI
{
    public InvVerticalBarGUI(MovieClip mc, ContainerGUI container) : base(mc, container)
    {
    }

    protected override void _Refresh(float val)
    {
        _bar.visible = val < 1;
        _bar.clipRect = new Rect(0, _bar.height * val, _bar.width, _bar.height);
        _bar.SetPosition(_startPosition + new Vector2(0f, -_bar.height * val));
    }
}
