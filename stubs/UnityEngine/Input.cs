// Stand-in for Unity's Input, Touch and KeyCode (no device here): the host feeds keys and touches with Input.PressKey / Input.SetTouches.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_next = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
		static Touch[] s_nextTouches, s_touches = new Touch[0];
		static Vector3 s_mouse;
		static readonly bool[] s_mouseDown = new bool[3], s_mouseHeld = new bool[3], s_mouseUp = new bool[3];

		public static void PressKey(KeyCode key) { lock (s_next) s_next.Add(key); }
		public static void SetTouches(params Touch[] touches) { s_nextTouches = touches ?? new Touch[0]; }
		static int s_nextMouse = -1; static Vector3 s_nextMousePos; static int s_releaseMouse = -1;
		// A mouse click: the button is down (and held) in the next frame and up in the frame after.

		internal static void BeginFrame()
		{
			s_up.Clear(); foreach (var k in s_held) s_up.Add(k);
			s_held.Clear(); s_down.Clear();
			lock (s_next) { foreach (var k in s_next) { s_down.Add(k); s_held.Add(k); s_up.Remove(k); } s_next.Clear(); }
			var t = s_nextTouches ?? new Touch[0]; s_nextTouches = null;
			for (int i = 0; i < 3; i++) { s_mouseDown[i] = false; s_mouseUp[i] = false; }
			s_touches = t;
			if (t.Length > 0)
			{
				var f = t[0]; s_mouse = f.position;
				s_mouseDown[0] = f.phase == TouchPhase.Began;
				s_mouseUp[0] = f.phase == TouchPhase.Ended || f.phase == TouchPhase.Canceled;
				s_mouseHeld[0] = !s_mouseUp[0];
			}
			else s_mouseHeld[0] = false;
			if (s_releaseMouse >= 0) { s_mouseHeld[s_releaseMouse] = false; s_mouseUp[s_releaseMouse] = true; s_releaseMouse = -1; }
			if (s_nextMouse >= 0 && s_nextMouse < 3) { s_mouse = s_nextMousePos; s_mouseDown[s_nextMouse] = true; s_mouseHeld[s_nextMouse] = true; s_releaseMouse = s_nextMouse; s_nextMouse = -1; }
		}
		/// <summary>
		/// The body is empty: release happens at the start of the next BeginFrame, which copies
		/// last frame's held keys into the up set. So a key sent with PressKey reads as down for
		/// exactly one frame.
		/// </summary>
		internal static void EndFrame()
		{
			// keys pressed this frame are released next frame (GetKeyUp true then)
		}
		internal static void ResetAll()
		{
			s_next.Clear(); s_down.Clear(); s_held.Clear(); s_up.Clear(); s_nextTouches = null; s_nextMouse = -1; s_releaseMouse = -1; s_touches = new Touch[0]; s_mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) s_mouseDown[i] = s_mouseHeld[i] = s_mouseUp[i] = false;
		}

		/// <summary>
		/// Only GetKeyDown reads key state in this stub; Unity also offers GetKey, GetKeyUp and the
		/// mouse queries.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
		public static Touch[] touches => (Touch[])s_touches.Clone();
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Delete = 127, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightApple = 309, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
	}
}
