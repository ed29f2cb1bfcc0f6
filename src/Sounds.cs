using UnityEngine;

/// <summary>
/// The named sounds of an object (clips, found by clip name), played through AudioManager.
/// Play plays in the SFX group unless another group is given, at this object; PlayCustom plays
/// with exactly the given options and transform. The ONLY_ONE channel is this object's.
/// </summary>
public class Sounds : MonoBehaviour
{
    public AudioClip[] clips = new AudioClip[0];

    public AudioClip GetSound(string name)
    {
        if (clips != null)
        {
            foreach (AudioClip clip in clips)
            {
                if (clip != null && clip.name == name)
                {
                    return clip;
                }
            }
        }
        return null;
    }

    public bool IsSound(string name)
    {
        return GetSound(name) != null;
    }

    public Track Play(string name, AudioOption option = AudioOption.NONE, Transform follow = null)
    {
        if ((option & (AudioOption.SFX | AudioOption.MUSIC | AudioOption.GUI)) == 0)
        {
            option |= AudioOption.SFX;
        }
        return PlayCustom(name, option, follow ?? transform);
    }

    public Track PlayCustom(string name, AudioOption option, Transform follow = null)
    {
        AudioClip clip = GetSound(name);
        AudioManager manager = Reference.sound;
        if (manager == null)
        {
            return new Track(null, clip, option, follow, this);
        }
        return manager.Play(clip, follow, option, this);
    }

    /// <summary>
    /// Adds the named sound to the stream (a new stream when null) and answers the stream.
    /// </summary>
    public TrackStreamAM Play(TrackStreamAM stream, string name, AudioOption option = AudioOption.NONE)
    {
        if (stream == null || stream.isStop)
        {
            stream = new TrackStreamAM(this, transform);
        }
        return stream.Add(GetSound(name), transform, option);
    }
}
