// Stand-in for uniSWF's pumpkin.geom (Rectangle): plain value holders with Flash's names.
using System;

namespace pumpkin.geom
{
	public class Rectangle
	{
		public float x, y, width, height;
		public Rectangle() { }
		public Rectangle(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public float left { get { return x; } }
		public float top { get { return y; } }
		public float right { get { return x + width; } }
		public float bottom { get { return y + height; } }
		public bool isEmpty() { return width <= 0 || height <= 0; }
		public bool contains(float px, float py) { return px >= x && px < x + width && py >= y && py < y + height; }

		public Rectangle union(Rectangle r)
		{
			if (r == null || r.isEmpty()) return new Rectangle(x, y, width, height);
			if (isEmpty()) return new Rectangle(r.x, r.y, r.width, r.height);
			float l = Math.Min(x, r.x), t = Math.Min(y, r.y);
			return new Rectangle(l, t, Math.Max(right, r.right) - l, Math.Max(bottom, r.bottom) - t);
		}

		public override string ToString() { return "(x=" + x + ", y=" + y + ", w=" + width + ", h=" + height + ")"; }
	}
}
