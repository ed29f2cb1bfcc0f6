/*
 * Builds a full-screen loading overlay once when awoken; the static Show and Hide switch the
 * "LoadingScreen" page on and off.
 */
using UnityEngine;
using pumpkin.display;

public class LoadingScreen : PageGUI {
	private MovieClip _loadingScreen;

	protected override void OnAwake () {
		base.OnAwake ();

		SetPagePosition (Vector2.zero);
		SetPageSnap (Side.NONE);

		_loadingScreen = CreateMC ("LoadingScreen.swf", "LoadingScreen");

		var background = _loadingScreen.getChildByName ("background") as MovieClip;
		var icon = _loadingScreen.getChildByName ("icon") as MovieClip;

		icon.SetPosition (Reference.gui.uniswfScreen / 2);

		_ScaleXY (background, Reference.gui.uniswfScreen, Vector2.one * -64);

		_loadingScreen.stopAll ();
	}

	/// <summary>
	/// With padding -64, a clip at scale 1 moves 64 up and left and is stretched to size + 128,
	/// e.g. 1152 wide on a 1024-wide screen.
	/// </summary>
	private void _ScaleXY (MovieClip mc, Vector2 size, Vector2 padding) {
		mc.x += padding.x;
		mc.y += padding.y;
		mc.scaleX = (size.x - padding.x * 2) / mc.width;
		mc.scaleY = (size.y - padding.y * 2) / mc.height;
	}

	public static void Show () {
		Reference.gui.ActivatePage ("LoadingScreen");
	}

	public static void Hide () {
		Reference.gui.DeactivatePage ("LoadingScreen");
	}
}
