using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds (Reference.sound). Each sound gets a Track on its own AudioSource under
/// this object; tracks are kept at their followed transform and at their group's volume every
/// frame, and dropped when they end. The groups' on/off switches are kept in PlayerPrefs by Save
/// and read back when the manager wakes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const string PREFS_KEY = "Audio/";

    private static AudioManager _inst;

    private Dictionary<AudioOption, AudioGroupDetail> _groups = new Dictionary<AudioOption, AudioGroupDetail>();
    private List<Track> _tracks = new List<Track>();
    private List<TrackStreamAM> _streams = new List<TrackStreamAM>();
    // The ONLY_ONE channel of each owner (a Sounds component or this manager).
    private Dictionary<object, Track> _channels = new Dictionary<object, Track>();
    private Stack<AudioSource> _freeSources = new Stack<AudioSource>();

    private void Awake()
    {
        _inst = this;
        foreach (AudioOption group in new[] { AudioOption.SFX, AudioOption.MUSIC, AudioOption.GUI })
        {
            AudioGroupDetail detail = new AudioGroupDetail(group);
            detail.active = PlayerPrefs.GetInt(PREFS_KEY + group, 1) != 0;
            _groups[group] = detail;
        }
    }

    /// <summary>
    /// The group named by the option's group flag (SFX when it has none).
    /// </summary>
    public AudioGroupDetail GetLocal(AudioOption option)
    {
        if (_groups.Count == 0)
        {
            Awake();
        }
        return _groups[_GroupOf(option)];
    }

    public AudioGroupDetail this[AudioOption option]
    {
        get { return GetLocal(option); }
    }

    /// <summary>
    /// Keeps the groups' on/off switches.
    /// </summary>
    public void Save()
    {
        foreach (var pair in _groups)
        {
            PlayerPrefs.SetInt(PREFS_KEY + pair.Key, pair.Value.active ? 1 : 0);
        }
        PlayerPrefs.Save();
    }

    public Track Play(AudioClip clip, AudioOption option)
    {
        return Play(clip, null, option, this);
    }

    public Track Play(AudioClip clip, Transform follow, AudioOption option)
    {
        return Play(clip, follow, option, this);
    }

    public Track Play(AudioClip clip, Transform follow, AudioOption option, object owner)
    {
        bool isOnlyOne = (option & AudioOption.ONLY_ONE) != 0;
        Track channel;
        if (isOnlyOne && owner != null && _channels.TryGetValue(owner, out channel) && !channel.isStop)
        {
            if (channel.clip == clip && clip != null && (option & AudioOption.OVERRIDE) == 0)
            {
                return channel;
            }
            channel.Stop();
        }

        Track track = new Track(clip != null ? _GetSource() : null, clip, option, follow, owner);
        track.Apply(GetLocal(option));
        track.Play();
        if (clip != null)
        {
            _tracks.Add(track);
        }
        if (isOnlyOne && owner != null)
        {
            _channels[owner] = track;
        }
        return track;
    }

    internal static void AddStream(TrackStreamAM stream)
    {
        if (_inst != null && !_inst._streams.Contains(stream))
        {
            _inst._streams.Add(stream);
        }
    }

    private void Update()
    {
        _streams.RemoveAll(s => !s.Update());

        for (int i = _tracks.Count - 1; i >= 0; i--)
        {
            Track track = _tracks[i];
            if ((track.option & AudioOption.FOLLOW_STOP) != 0 && (track.follow == null || !track.follow.gameObject.activeInHierarchy))
            {
                track.Stop();
            }
            if (track.isStop)
            {
                _tracks.RemoveAt(i);
                if (track.source != null)
                {
                    track.source.clip = null;
                    _freeSources.Push(track.source);
                }
                continue;
            }
            track.Apply(GetLocal(track.option));
        }
    }

    private AudioSource _GetSource()
    {
        while (_freeSources.Count > 0)
        {
            AudioSource source = _freeSources.Pop();
            if (source != null)
            {
                return source;
            }
        }
        GameObject go = new GameObject("Track");
        go.transform.parent = transform;
        return go.AddComponent<AudioSource>();
    }

    private static AudioOption _GroupOf(AudioOption option)
    {
        if ((option & AudioOption.MUSIC) != 0)
        {
            return AudioOption.MUSIC;
        }
        if ((option & AudioOption.GUI) != 0)
        {
            return AudioOption.GUI;
        }
        return AudioOption.SFX;
    }
}
