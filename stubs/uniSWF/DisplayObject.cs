// Stand-in for uniSWF's pumpkin.display.DisplayObject / DisplayObjectContainer / Stage: a Flash-like display tree (no drawing); clips from missing art answer lookups with blank placeholder children.
using System;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.geom;
using UnityEngine;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name = "";
		public float x, y, rotation;
		public float scaleX = 1f, scaleY = 1f, alpha = 1f;
		public bool visible = true;
		public bool hasClipRect;
		public Rect clipRect;
		public Color colorTransform = Color.white;
		/// <summary>Stand-in only: blank content made for art that is not here (a clip from a .swf symbol, or a child looked up on one).</summary>
		public bool isPlaceholder;

		internal float baseWidth, baseHeight;
		internal DisplayObjectContainer _parent;

		public DisplayObjectContainer parent { get { return _parent; } }
		protected override EventDispatcher bubbleParent { get { return _parent; } }

		public DisplayObject root
		{
			get { DisplayObject d = this; while (d._parent != null) d = d._parent; return d; }
		}

		public virtual Stage stage { get { return root as Stage; } }

		public virtual DisplayObject getChildByName(string name) { return null; }
		public T getChildByName<T>(string name) where T : DisplayObject { return getChildByName(name) as T; }
		public virtual DisplayObject getChildAt(int index) { return null; }

		/// <summary>Own box (0,0,baseWidth,baseHeight) united with the visible children's boxes, in own units.</summary>
		internal virtual Rectangle localBounds()
		{
			return baseWidth > 0 || baseHeight > 0 ? new Rectangle(0, 0, baseWidth, baseHeight) : new Rectangle();
		}

		public virtual float width
		{
			get { return localBounds().width * Math.Abs(scaleX); }
			set
			{
				float w = localBounds().width;
				if (w > 0) scaleX = value / w; else baseWidth = value / (scaleX != 0 ? Math.Abs(scaleX) : 1f);
			}
		}

		public virtual float height
		{
			get { return localBounds().height * Math.Abs(scaleY); }
			set
			{
				float h = localBounds().height;
				if (h > 0) scaleY = value / h; else baseHeight = value / (scaleY != 0 ? Math.Abs(scaleY) : 1f);
			}
		}

		// Stage coordinates: translation and scale of every ancestor below the stage (rotation is ignored).
		internal Vector2 toGlobal(float lx, float ly)
		{
			for (DisplayObject d = this; d != null && !(d is Stage); d = d._parent)
			{
				lx = d.x + lx * d.scaleX;
				ly = d.y + ly * d.scaleY;
			}
			return new Vector2(lx, ly);
		}

		internal Vector2 toLocal(float gx, float gy)
		{
			var chain = new List<DisplayObject>();
			for (DisplayObject d = this; d != null && !(d is Stage); d = d._parent) chain.Add(d);
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				DisplayObject d = chain[i];
				gx = d.scaleX != 0 ? (gx - d.x) / d.scaleX : 0;
				gy = d.scaleY != 0 ? (gy - d.y) / d.scaleY : 0;
			}
			return new Vector2(gx, gy);
		}

		/// <summary>Bounding box of this object in the units of targetCoordinateSpace (stage units when null).</summary>
		public Rectangle getBounds(DisplayObject targetCoordinateSpace)
		{
			Rectangle r = localBounds();
			Vector2 a = toGlobal(r.x, r.y), b = toGlobal(r.x + r.width, r.y + r.height);
			if (targetCoordinateSpace != null)
			{
				a = targetCoordinateSpace.toLocal(a.x, a.y);
				b = targetCoordinateSpace.toLocal(b.x, b.y);
			}
			return new Rectangle(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
		}

		/// <summary>The pointer (last position the host gave) in this object's units.</summary>
		public virtual float mouseX { get { Stage s = stage; return s == null ? 0 : toLocal(s.pointerX, s.pointerY).x; } }
		public virtual float mouseY { get { Stage s = stage; return s == null ? 0 : toLocal(s.pointerX, s.pointerY).y; } }

		public override string ToString() { return "[" + GetType().Name + " " + name + "]"; }
	}

	public class DisplayObjectContainer : DisplayObject
	{
		internal readonly List<DisplayObject> _children = new List<DisplayObject>();
		public bool buttonMode;

		public int numChildren { get { return _children.Count; } }

		public DisplayObject addChild(DisplayObject child) { return addChildAt(child, _children.Count); }

		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child == null) throw new ArgumentNullException("child");
			if (child == this || (child is DisplayObjectContainer && ((DisplayObjectContainer)child).contains(this)))
				throw new ArgumentException("A display object cannot be added to itself or to one of its children.");
			if (child._parent != null) child._parent.removeChild(child);
			index = Math.Max(0, Math.Min(index, _children.Count));
			_children.Insert(index, child);
			child._parent = this;
			return child;
		}

		public DisplayObject removeChild(DisplayObject child)
		{
			if (child != null && child._parent == this)
			{
				_children.Remove(child);
				child._parent = null;
			}
			return child;
		}

		public bool contains(DisplayObject child)
		{
			for (DisplayObject d = child; d != null; d = d._parent) if (d == this) return true;
			return false;
		}

		public void setChildIndex(DisplayObject child, int index)
		{
			if (child == null || child._parent != this) return;
			_children.Remove(child);
			_children.Insert(Math.Max(0, Math.Min(index, _children.Count)), child);
		}

		/// <summary>The first child with that name. On a clip from missing art a missing name gets a blank placeholder child.</summary>
		public override DisplayObject getChildByName(string name)
		{
			foreach (DisplayObject c in _children) if (c.name == name) return c;
			return isPlaceholder && name != null && !BeyondBlankSeries(name) ? addChild(NewPlaceholder(name)) : null;
		}

		// Missing art has no real count of numbered children ("panel0", "panel1", ...): a blank clip makes the
		// first ten of a series (0-9) and no more, so code that looks them up until one is missing comes to an end.
		static bool BeyondBlankSeries(string name)
		{
			int n = name.Length;
			while (n > 0 && char.IsDigit(name[n - 1])) n--;
			return n > 0 && name.Length - n >= 2 && name[n] != '0';
		}

		/// <summary>The child at that index, or null. On a clip from missing art missing indices are filled with blank placeholders.</summary>
		public override DisplayObject getChildAt(int index)
		{
			if (index >= 0 && index < _children.Count) return _children[index];
			if (!isPlaceholder || index < 0) return null;
			while (_children.Count <= index) addChild(NewPlaceholder(""));
			return _children[index];
		}

		// A placeholder has to pass any cast the caller makes (MovieClip or TextField), hence a TextField (which is a MovieClip here).
		internal static DisplayObject NewPlaceholder(string name)
		{
			return new pumpkin.text.TextField { name = name, isPlaceholder = true };
		}

		internal override Rectangle localBounds()
		{
			Rectangle r = base.localBounds();
			foreach (DisplayObject c in _children)
			{
				if (!c.visible) continue;
				Rectangle cr = c.localBounds();
				if (cr.isEmpty()) continue;
				float x0 = c.x + cr.x * c.scaleX, x1 = c.x + cr.right * c.scaleX;
				float y0 = c.y + cr.y * c.scaleY, y1 = c.y + cr.bottom * c.scaleY;
				r = r.union(new Rectangle(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0)));
			}
			return r;
		}

		internal List<DisplayObject> childrenSnapshot() { return new List<DisplayObject>(_children); }
	}

	/// <summary>The root of a display tree, owned by a MovieClipOverlayCameraBehaviour or MovieClipBehaviour.</summary>
	public class Stage : DisplayObjectContainer
	{
		static readonly List<Stage> _live = new List<Stage>();
		internal MonoBehaviour owner;
		// The pointer in stage units, set by the host through MovieClipInput.
		internal float pointerX, pointerY;

		public Stage() { name = "stage"; }

		public override Stage stage { get { return this; } }
		public override float mouseX { get { return pointerX; } }
		public override float mouseY { get { return pointerY; } }

		/// <summary>Width and height of the screen in stage units.</summary>
		public override float width { get { return Screen.width / (scaleX != 0 ? scaleX : 1f); } set { } }
		public override float height { get { return Screen.height / (scaleY != 0 ? scaleY : 1f); } set { } }

		internal static void Register(Stage s, MonoBehaviour owner)
		{
			s.owner = owner;
			if (!_live.Contains(s)) _live.Add(s);
		}

		internal static void Unregister(Stage s) { _live.Remove(s); }

		/// <summary>Stages whose owning behaviour still lives, overlay stage first.</summary>
		internal static List<Stage> Live()
		{
			_live.RemoveAll(s => s.owner == null);
			var list = new List<Stage>(_live);
			list.Sort((a, b) => (b.owner is MovieClipOverlayCameraBehaviour ? 1 : 0) - (a.owner is MovieClipOverlayCameraBehaviour ? 1 : 0));
			return list;
		}

		/// <summary>One frame: every playing clip on the stage advances a frame, then ENTER_FRAME is dispatched to listeners.</summary>
		internal void Tick()
		{
			TickNode(this);
		}

		static void TickNode(DisplayObject d)
		{
			pumpkin.swf.MovieClipPlayer p = d as pumpkin.swf.MovieClipPlayer;
			if (p != null) p.step();
			if (d.hasEventListener(CEvent.ENTER_FRAME)) d.dispatchEvent(new CEvent(CEvent.ENTER_FRAME));
			DisplayObjectContainer c = d as DisplayObjectContainer;
			if (c == null) return;
			foreach (DisplayObject child in c.childrenSnapshot())
				if (child._parent == c) TickNode(child);
		}
	}
}
