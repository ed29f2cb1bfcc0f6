// Stand-in only (no uniSWF counterpart): the host's hook to click display objects by path.
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace pumpkin.display
{
	public static class MovieClipInput
	{
		/// <summary>Finds a display object by a '/'-separated path of names from the stage roots. Unnamed containers
		/// (like the GUI root clip) are passed through, "*" takes the first child and "#n" the n-th. Existing objects are
		/// preferred; failing that, a name under a clip from missing art gives its blank placeholder child.</summary>
		public static DisplayObject Find(string path)
		{
			if (path == null) return null;
			string[] segs = path.Trim().Trim('/').Split('/');
			List<Stage> stages = Stage.Live();
			for (int pass = 0; pass < 2; pass++)
				foreach (Stage s in stages)
				{
					DisplayObject d = Resolve(s, segs, 0, pass == 1);
					if (d != null) return d;
				}
			return null;
		}

		static DisplayObject Resolve(DisplayObject node, string[] segs, int i, bool create)
		{
			if (i == segs.Length) return node;
			DisplayObjectContainer c = node as DisplayObjectContainer;
			if (c == null) return null;
			string seg = segs[i];
			List<DisplayObject> kids = c.childrenSnapshot();
			int index = 0;
			if (seg == "*" || (seg.StartsWith("#") && int.TryParse(seg.Substring(1), out index)))
			{
				DisplayObject k = seg == "*" ? (kids.Count > 0 ? kids[0] : null) : (index >= 0 && index < kids.Count ? kids[index] : null);
				return k == null ? null : Resolve(k, segs, i + 1, create);
			}
			foreach (DisplayObject k in kids)
				if (k.name == seg) { DisplayObject r = Resolve(k, segs, i + 1, create); if (r != null) return r; }
			if (create && c.isPlaceholder) return Resolve(c.getChildByName(seg), segs, i + 1, create);
			foreach (DisplayObject k in kids)
				if (string.IsNullOrEmpty(k.name)) { DisplayObject r = Resolve(k, segs, i, create); if (r != null) return r; }
			return null;
		}

		/// <summary>Where the pointer is, in stage units (what Stage.mouseX/mouseY answer).</summary>
		static void MoveMouse(float stageX, float stageY)
		{
			foreach (Stage s in Stage.Live()) { s.pointerX = stageX; s.pointerY = stageY; }
		}

		/// <summary>Presses and releases the pointer on the object at path: MOUSE_DOWN, MOUSE_UP and CLICK, each bubbling to
		/// the parents as in Flash. False when there is no such object or it (or a parent) is hidden.</summary>
		public static bool Click(string path)
		{
			return Click(path, float.NaN, float.NaN);
		}

		/// <summary>As Click(path), with the pointer at (gx, gy) in stage units (NaN: the middle of the object's bounds).</summary>
		public static bool Click(string path, float gx, float gy)
		{
			DisplayObject target = Find(path);
			if (target == null) return false;
			for (DisplayObject d = target; d != null; d = d.parent) if (!d.visible) return false;
			Stage stage = target.stage;
			pumpkin.geom.Rectangle b = target.getBounds(null);
			if (float.IsNaN(gx)) gx = b.x + b.width / 2f;
			if (float.IsNaN(gy)) gy = b.y + b.height / 2f;
			MoveMouse(gx, gy);
			foreach (string type in new[] { MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK })
			{
				MouseEvent e = new MouseEvent(type)
				{
					stageX = gx * (stage != null ? stage.scaleX : 1f),
					stageY = gy * (stage != null ? stage.scaleY : 1f),
				};
				target.dispatchEvent(e);
			}
			return true;
		}
	}
}
