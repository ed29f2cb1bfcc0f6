/*
 * Switches shop tabs: OpenTab shows the tab at the given index and hides the rest, and an
 * out-of-range index hides all of them.
 */
using UnityEngine;

public class ShopScreenManager : MonoBehaviour
{
    public Transform background;
    public Transform invitationPanel;
    public ShopScreenTab[] tabs;

    public void OpenTab(int index)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == index);
        }
    }
}
