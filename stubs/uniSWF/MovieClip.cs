// Stand-in for uniSWF's pumpkin.swf.MovieClipPlayer and pumpkin.display.MovieClip: a timeline of frames and labels that advances one frame per engine frame; the .swf art is missing, so a clip from a symbol is blank.
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;

namespace pumpkin.swf
{
	public class MovieClipPlayer : DisplayObjectContainer
	{
		/// <summary>Frames a blank clip gives to each label the code asks for.</summary>
		public const int PLACEHOLDER_LABEL_FRAMES = 10;

		static readonly HashSet<string> _loaded = new HashSet<string>();

		int _current = 1, _total = 1;
		readonly List<KeyValuePair<string, int>> _labels = new List<KeyValuePair<string, int>>();
		bool _isState; // stopped by the code on a label: a blank clip gets no more labels

		/// <summary>0 stopped, 1 playing forward, 2 playing backward.</summary>
		public int playState = 1;
		/// <summary>A clip playing forward past its last frame starts again at frame 1 (Flash's default); otherwise it stops there.</summary>
		public bool looping = true;

		public static void preloadSWF(string swf) { if (swf != null) _loaded.Add(swf); }
		public static void unloadSwf(string swf) { if (swf != null) _loaded.Remove(swf); }

		public int currentFrame { get { return _current; } }
		public int totalFrames { get { return _total; } }
		public int getTotalFrames() { return _total; }
		public bool isPlaying { get { return playState != 0; } }

		/// <summary>The label at or before the current frame, or null.</summary>
		public string currentLabel
		{
			get
			{
				string label = null; int best = 0;
				foreach (var kv in _labels) if (kv.Value <= _current && kv.Value >= best) { best = kv.Value; label = kv.Key; }
				return label;
			}
		}

		/// <summary>Stand-in only: gives the clip a label at a frame (extends totalFrames if needed).</summary>
		public void addFrameLabel(string label, int frame)
		{
			_labels.RemoveAll(kv => kv.Key == label);
			_labels.Add(new KeyValuePair<string, int>(label, Math.Max(1, frame)));
			if (frame > _total) _total = frame;
		}

		/// <summary>Frame of the label, 0 when the clip has none. A blank clip (missing art) has every label asked for: each new one gets the next PLACEHOLDER_LABEL_FRAMES frames;
		/// once the code has stopped it on a label (gotoAndStop), a clip that shows a state, it has only the labels it has by then.</summary>
		public int getFrameLabel(string label)
		{
			if (string.IsNullOrEmpty(label)) return 0;
			foreach (var kv in _labels) if (kv.Key == label) return kv.Value;
			if (!isPlaceholder || _isState) return 0;
			int frame = _labels.Count * PLACEHOLDER_LABEL_FRAMES + 1;
			addFrameLabel(label, frame);
			if (_total < frame + PLACEHOLDER_LABEL_FRAMES - 1) _total = frame + PLACEHOLDER_LABEL_FRAMES - 1;
			return frame;
		}

		/// <summary>Shows the label's frame without changing whether the clip plays (nothing when the clip has no such label yet).</summary>
		public void setFrameLabel(string label)
		{
			foreach (var kv in _labels) if (kv.Key == label) { setFrame(kv.Value); return; }
		}

		/// <summary>Shows the frame (clamped to 1..totalFrames) without changing whether the clip plays.</summary>
		public void setFrame(int frame) { _current = Math.Max(1, Math.Min(frame, _total)); }

		public void gotoAndStop(int frame) { setFrame(frame); playState = 0; }
		public void gotoAndStop(string label) { int f = getFrameLabel(label); if (f > 0) setFrame(f); playState = 0; _isState = true; }
		public void gotoAndPlay(int frame) { setFrame(frame); playState = 1; }
		public void play() { playState = 1; }
		public void stop() { playState = 0; }
		public void playBackwards() { playState = 2; }

		/// <summary>Stops this clip and every clip below it.</summary>
		public void stopAll() { SetAll(this, 0); }

		static void SetAll(DisplayObject d, int state)
		{
			MovieClipPlayer p = d as MovieClipPlayer;
			if (p != null) p.playState = state;
			DisplayObjectContainer c = d as DisplayObjectContainer;
			if (c != null) foreach (DisplayObject child in c.childrenSnapshot()) SetAll(child, state);
		}

		/// <summary>Advances the timeline one frame (the per-frame step; also callable by code). A clip that stops at its end
		/// (not looping forward, or backward at frame 1) dispatches CEvent.COMPLETE.</summary>
		public void updateFrame(CEvent e) { step(); }

		internal void step()
		{
			bool ended = false;
			if (playState == 1)
			{
				if (_current < _total) _current++;
				else if (looping) _current = 1;
				else { playState = 0; ended = true; }
			}
			else if (playState == 2)
			{
				if (_current > 1) _current--;
				else { playState = 0; ended = true; }
			}
			if (ended && hasEventListener(CEvent.COMPLETE)) dispatchEvent(new CEvent(CEvent.COMPLETE));
		}
	}
}

namespace pumpkin.display
{
	public class MovieClip : pumpkin.swf.MovieClipPlayer
	{
		public string swf;
		public string symbolName;

		public MovieClip() { }

		/// <summary>A clip of a symbol from a .swf; the art is not here, so it is blank (isPlaceholder) and named after the symbol.</summary>
		public MovieClip(string swf, string symbolName)
		{
			this.swf = swf;
			this.symbolName = symbolName;
			name = symbolName ?? "";
			isPlaceholder = true;
		}
	}
}
