/*
 * Holds inspector references for one HUD ammo slot. It pairs an ammunition index with the icon and
 * count text that show it, and has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreenAmmoIndicator : MonoBehaviour
{
	//=========================================
	// Public Members:
	//=========================================

    [Tooltip("Индекс патронов, соответствующий данному элементу интерфейса")]
	public int ammunitionIndex;
    [Tooltip("Объект, отвечающий за отображение иконки патронов")]
    public Image ammoIcon;
    [Tooltip("Объект, отвечающий за отображение количества патронов")]
    public Text ammo;
}
