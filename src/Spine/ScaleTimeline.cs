/*
 * Animates one bone's scale from time, x, y triples. A key sets a target of setup scale minus 1
 * plus the key, so setup 2 with key 1.5 aims at 2.5. The last key's values hold after it; between
 * keys, x and y interpolate through the curve, and alpha moves the bone that fraction of the way.
 */
using System.Collections.Generic;

namespace Spine
{
  public class ScaleTimeline : TranslateTimeline
  {
    public ScaleTimeline(int frameCount)
      : base(frameCount)
    {
    }

    public override void Apply(Skeleton skeleton, float lastTime, float time, List<Spine.Event> firedEvents, float alpha)
    {
      float[] frames = this.frames;
      if (time < frames[0])
        return;
      Bone bone = skeleton.bones[this.boneIndex];
      if (time >= frames[frames.Length - 3])
      {
        bone.scaleX += (bone.data.scaleX - 1f + frames[frames.Length - 2] - bone.scaleX) * alpha;
        bone.scaleY += (bone.data.scaleY - 1f + frames[frames.Length - 1] - bone.scaleY) * alpha;
      }
      else
      {
        int frameIndex = Animation.binarySearch(frames, time, 3);
        float prevFrameX = frames[frameIndex - 2];
        float prevFrameY = frames[frameIndex - 1];
        float frameTime = frames[frameIndex];
        float percent = 1f - (time - frameTime) / (frames[frameIndex + TranslateTimeline.LAST_FRAME_TIME] - frameTime);
        percent = this.GetCurvePercent(frameIndex / 3 - 1, percent < 0f ? 0f : (percent > 1f ? 1f : percent));
        bone.scaleX += (bone.data.scaleX - 1f + prevFrameX + (frames[frameIndex + TranslateTimeline.FRAME_X] - prevFrameX) * percent - bone.scaleX) * alpha;
        bone.scaleY += (bone.data.scaleY - 1f + prevFrameY + (frames[frameIndex + TranslateTimeline.FRAME_Y] - prevFrameY) * percent - bone.scaleY) * alpha;
      }
    }
  }
}
