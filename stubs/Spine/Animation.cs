// Stand-in for the Spine runtime's Spine.Animation and its timelines (Timeline, CurveTimeline, TranslateTimeline): keyframed values applied to a skeleton's bones.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class Animation
	{
		public string name;
		public List<Timeline> timelines;
		public float duration;

		public Animation(string name, List<Timeline> timelines, float duration)
		{
			if (name == null) throw new ArgumentNullException("name");
			this.name = name;
			this.timelines = timelines ?? new List<Timeline>();
			this.duration = duration;
		}

		public string Name { get { return name; } }

		public void Mix(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events, float alpha)
		{
			if (skeleton == null) throw new ArgumentNullException("skeleton");
			if (loop && duration > 0f)
			{
				time %= duration;
				if (lastTime > 0f) lastTime %= duration;
			}
			foreach (Timeline timeline in timelines) timeline.Apply(skeleton, lastTime, time, events, alpha);
		}

		/// <summary>
		/// In a flat array of frames of <paramref name="step"/> values each (the frame's time first),
		/// the index of the first frame whose time is after <paramref name="target"/>.
		/// </summary>
		public static int binarySearch(float[] values, float target, int step)
		{
			int high = values.Length / step - 1;
			if (high < 1) return step;
			// First frame index in [1, high] with values[i * step] > target.
			int lo = 1;
			while (lo < high)
			{
				int mid = (lo + high) / 2;
				if (values[mid * step] > target) high = mid; else lo = mid + 1;
			}
			return lo * step;
		}

		public override string ToString() { return name; }
	}

	public interface Timeline
	{
		/// <summary>Sets the values of the timeline at <paramref name="time"/>, mixed by <paramref name="alpha"/>; events between lastTime and time go to <paramref name="firedEvents"/>.</summary>
		void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
	}

	/// <summary>A timeline whose frames are joined by linear, stepped or Bezier curves.</summary>
	public abstract class CurveTimeline : Timeline
	{
		const int LINEAR = 0, STEPPED = 1;
		// Per segment between frame i and i+1: the kind, then the two control points.
		readonly float[] curves;

		protected CurveTimeline(int frameCount)
		{
			if (frameCount < 1) throw new ArgumentOutOfRangeException("frameCount");
			curves = new float[Math.Max(0, frameCount - 1) * 5];
		}

		public abstract void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);

		/// <summary>The eased fraction (0..1) of the segment after frame <paramref name="frameIndex"/> at linear fraction <paramref name="percent"/>.</summary>
		public float GetCurvePercent(int frameIndex, float percent)
		{
			if (percent < 0f) percent = 0f; else if (percent > 1f) percent = 1f;
			int i = frameIndex * 5;
			if (i < 0 || i >= curves.Length) return percent;
			float kind = curves[i];
			if (kind == LINEAR) return percent;
			if (kind == STEPPED) return 0f;
			float cx1 = curves[i + 1], cy1 = curves[i + 2], cx2 = curves[i + 3], cy2 = curves[i + 4];
			// Solve x(t) = percent by bisection (x is increasing for control x in [0,1]), then give y(t).
			float lo = 0f, hi = 1f, t = percent;
			for (int n = 0; n < 30; n++)
			{
				t = (lo + hi) * 0.5f;
				if (Bezier(t, cx1, cx2) < percent) lo = t; else hi = t;
			}
			return Bezier(t, cy1, cy2);
		}

		static float Bezier(float t, float p1, float p2)
		{
			float u = 1f - t;
			return 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t;
		}
	}

	/// <summary>Moves a bone: frames of (time, x, y), offsets from the bone's setup position.</summary>
	public class TranslateTimeline : CurveTimeline
	{
		protected static int LAST_FRAME_TIME = -3;
		protected static int FRAME_X = 1;
		protected static int FRAME_Y = 2;
		public int boneIndex;
		public float[] frames;

		public TranslateTimeline(int frameCount) : base(frameCount)
		{
			frames = new float[frameCount * 3];
		}

		public override void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha)
		{
			if (frames.Length < 3 || time < frames[0]) return;
			Bone bone = skeleton.bones[boneIndex];
			float fx, fy;
			if (time >= frames[frames.Length - 3])
			{
				fx = frames[frames.Length - 2];
				fy = frames[frames.Length - 1];
			}
			else
			{
				int next = Animation.binarySearch(frames, time, 3);
				float prevTime = frames[next + LAST_FRAME_TIME];
				float nextTime = frames[next];
				float percent = (time - prevTime) / (nextTime - prevTime);
				percent = GetCurvePercent(next / 3 - 1, percent);
				float px = frames[next - 2], py = frames[next - 1];
				fx = px + (frames[next + FRAME_X] - px) * percent;
				fy = py + (frames[next + FRAME_Y] - py) * percent;
			}
			bone.x += (bone.data.x + fx - bone.x) * alpha;
			bone.y += (bone.data.y + fy - bone.y) * alpha;
		}
	}
}
