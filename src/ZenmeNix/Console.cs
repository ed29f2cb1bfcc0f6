using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace ZenmeNix
{
	/// <summary>
	/// The in-game command console. It makes a CommandConsoleControl for itself, runs each typed
	/// line through it (the first word is the command, the rest its parameters); the commands write
	/// their output with DebugConsole.LogConsole. Its options (virtual keyboard size,
	/// start on load, pause while open) are kept in PlayerPrefs under "Console/". The host types a
	/// line with Console.Type.
	/// </summary>
	public class Console : MonoBehaviour
	{
		public enum VirtualKeyboardState
		{
			Mini,
			Max,
		}

		private const string PREFS_KEY = "Console/";

		private static Console _inst;

		private CommandConsoleControl _control;
		private bool _isOpen;
		private float _timeScaleBeforeOpen = 1f;

		/// <summary>
		/// The console of the running game, made (and kept across scenes) when there is none.
		/// </summary>
		public static Console instance
		{
			get
			{
				if (_inst == null)
				{
					_inst = FindObjectOfType(typeof(Console)) as Console;
				}
				if (_inst == null)
				{
					GameObject go = new GameObject("Console");
					DontDestroyOnLoad(go);
					_inst = go.AddComponent<Console>();
				}
				return _inst;
			}
		}

		/// <summary>
		/// Opens the console and runs the line, as if typed into it. The line and the console's
		/// answer go to the game's log.
		/// </summary>
		public static void Type(string line)
		{
			Console console = instance;
			console.Open();
			Debug.Log("[Console] > " + line);
			console.Run(line);
		}

		private void Awake()
		{
			_inst = this;
			_control = new CommandConsoleControl(this);
			if (GetOptKey("StartOnLoad"))
			{
				Open();
			}
		}

		public CommandConsoleControl control
		{
			get
			{
				if (_control == null)
				{
					_control = new CommandConsoleControl(this);
				}
				return _control;
			}
		}

		public void Open()
		{
			if (_isOpen)
			{
				return;
			}
			_isOpen = true;
			if (GetOptKey("IsPaused"))
			{
				_timeScaleBeforeOpen = Time.timeScale;
				Time.timeScale = 0f;
			}
		}

		public void Close()
		{
			if (!_isOpen)
			{
				return;
			}
			_isOpen = false;
			if (GetOptKey("IsPaused"))
			{
				Time.timeScale = _timeScaleBeforeOpen;
			}
		}

		/// <summary>
		/// Runs one line. An unknown command or a failing one answers with its error.
		/// </summary>
		public void Run(string line)
		{
			string[] words = (line ?? string.Empty).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			try
			{
				control.DoCommand(words);
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException ?? e;
				DebugConsole.LogConsole("[Console] " + words[0] + ": " + inner.GetType().Name + ": " + inner.Message);
			}
			catch (Exception e)
			{
				DebugConsole.LogConsole("[Console] " + words[0] + ": " + e.Message);
			}
		}

		public VirtualKeyboardState GetKeyBoardState()
		{
			return PlayerPrefs.GetInt(PREFS_KEY + "VirtualKeyboard", (int)VirtualKeyboardState.Mini) == (int)VirtualKeyboardState.Max ? VirtualKeyboardState.Max : VirtualKeyboardState.Mini;
		}

		public void SetKeyBoardState(VirtualKeyboardState state)
		{
			PlayerPrefs.SetInt(PREFS_KEY + "VirtualKeyboard", (int)state);
			PlayerPrefs.Save();
		}

		public bool GetOptKey(string key)
		{
			return PlayerPrefs.GetInt(PREFS_KEY + key, 0) != 0;
		}

		public void SetOptKey(string key, bool value)
		{
			PlayerPrefs.SetInt(PREFS_KEY + key, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
