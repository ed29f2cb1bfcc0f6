// Stand-in for iTween (ShakePosition): shakes a GameObject's position by a random offset that fades out over the given time with the loop (Time.deltaTime), then takes the offset away.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
	sealed class Shake
	{
		public GameObject target;
		public Vector3 amount;
		public float time, elapsed;
		public Vector3 applied;   // offset added at the last frame
		public bool done;
	}

	static readonly List<Shake> shakes = new List<Shake>();
	static int lastSeenFrame;

	// EngineHost.Reset() starts the frame count again: shakes of objects from before it are dropped.
	static void DropIfEngineReset()
	{
		int frame = Time.frameCount;
		if (frame < lastSeenFrame) shakes.Clear();
		lastSeenFrame = frame;
	}

	/// <summary>Shakes the position by up to <paramref name="amount"/> on each axis, less and less, for <paramref name="time"/> seconds.</summary>
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		if (target == null) return;
		EngineHost.OnFrame -= Tick;
		EngineHost.OnFrame += Tick;
		DropIfEngineReset();
		shakes.Add(new Shake { target = target, amount = amount, time = time });
	}

	static void End(Shake s)
	{
		shakes.Remove(s);
		if (s.done) return;
		s.done = true;
		if (s.target != null) s.target.transform.position = Sub(s.target.transform.position, s.applied);
		s.applied = Vector3.zero;
	}

	static void Tick()
	{
		DropIfEngineReset();
		foreach (Shake s in shakes.ToArray())
		{
			if (s.target == null) { shakes.Remove(s); continue; }
			s.elapsed += Time.deltaTime;
			if (s.elapsed >= s.time) { End(s); continue; }
			float k = 1f - s.elapsed / s.time;
			Vector3 offset = new Vector3(
				UnityEngine.Random.Range(-s.amount.x, s.amount.x) * k,
				UnityEngine.Random.Range(-s.amount.y, s.amount.y) * k,
				UnityEngine.Random.Range(-s.amount.z, s.amount.z) * k);
			Transform tr = s.target.transform;
			// Offset on top of whatever else moved the object this frame.
			tr.position = new Vector3(tr.position.x - s.applied.x + offset.x, tr.position.y - s.applied.y + offset.y, tr.position.z - s.applied.z + offset.z);
			s.applied = offset;
		}
	}

	static Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
}
