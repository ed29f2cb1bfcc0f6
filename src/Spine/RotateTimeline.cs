/*
 * Animates one bone's rotation from time/angle pairs stored by SetFrame. Before the first key
 * nothing changes, and after the last key the final angle holds. In between, the angle is
 * interpolated through the base curve. Keyed angles are offsets from the setup rotation, and alpha
 * moves the bone that fraction of the way.
 */
using System.Collections.Generic;

namespace Spine
{
  public class RotateTimeline : CurveTimeline
  {
    protected static int LAST_FRAME_TIME = -2;
    protected static int FRAME_VALUE = 1;
    internal int boneIndex;
    internal float[] frames;

    public int BoneIndex
    {
      get
      {
        return this.boneIndex;
      }
      set
      {
        this.boneIndex = value;
      }
    }

    public float[] Frames
    {
      get
      {
        return this.frames;
      }
      set
      {
        this.frames = value;
      }
    }

    public RotateTimeline(int frameCount)
      : base(frameCount)
    {
      this.frames = new float[frameCount * 2];
    }

    public void SetFrame(int frameIndex, float time, float angle)
    {
      frameIndex *= 2;
      this.frames[frameIndex] = time;
      this.frames[frameIndex + 1] = angle;
    }

    public override void Apply(Skeleton skeleton, float lastTime, float time, List<Spine.Event> firedEvents, float alpha)
    {
      float[] frames = this.frames;
      if (time < frames[0])
        return;
      Bone bone = skeleton.bones[this.boneIndex];
      float amount;
      if (time >= frames[frames.Length - 2])
      {
        amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
        while (amount > 180f)
          amount -= 360f;
        while (amount < -180f)
          amount += 360f;
        bone.rotation += amount * alpha;
      }
      else
      {
        int frameIndex = Animation.binarySearch(frames, time, 2);
        float prevFrameValue = frames[frameIndex - 1];
        float frameTime = frames[frameIndex];
        // percent is the fraction of time elapsed since the previous key: with keys at 1 and 2 and
        // time 1.2, it is 1 - (-0.8 / -1) = 0.2, clamped to 0..1 before the curve reshapes it.
        float percent = 1f - (time - frameTime) / (frames[frameIndex + RotateTimeline.LAST_FRAME_TIME] - frameTime);
        percent = this.GetCurvePercent(frameIndex / 2 - 1, percent < 0f ? 0f : (percent > 1f ? 1f : percent));
        amount = frames[frameIndex + RotateTimeline.FRAME_VALUE] - prevFrameValue;
        // Wrapping makes the turn take the short way: going from 170 to -170 gives -340, which
        // wraps to 20, so the bone turns through 180 instead of back through 0.
        while (amount > 180f)
          amount -= 360f;
        while (amount < -180f)
          amount += 360f;
        amount = bone.data.rotation + (prevFrameValue + amount * percent) - bone.rotation;
        while (amount > 180f)
          amount -= 360f;
        while (amount < -180f)
          amount += 360f;
        bone.rotation += amount * alpha;
      }
    }
  }
}
