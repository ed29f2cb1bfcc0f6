/*
 * Wraps one AudioSource with a stored volume and its own pause and stop flags. The constructor
 * binds the clip and the loop flag to the source. Play, Pause and Stop set those flags along with
 * the source calls. The volume setter only stores the value; the source's volume changes only when
 * Apply runs with the track's group.
 */
using UnityEngine;

/// <summary>
/// One playing sound of AudioManager, on its own AudioSource. volume is the track's own level,
/// multiplied by its group's volume (0 while the group is switched off).
/// </summary>
public class Track
{
    public AudioClip clip;
    public AudioOption option;
    public Transform follow;
    public object owner;

    private AudioSource _source;
    private float _volume = 1f;
    private bool _isPause;
    private bool _isStop;

    public Track(AudioSource source, AudioClip clip, AudioOption option, Transform follow, object owner)
    {
        _source = source;
        this.clip = clip;
        this.option = option;
        this.follow = follow;
        this.owner = owner;
        if (_source != null)
        {
            _source.clip = clip;
            _source.loop = (option & AudioOption.LOOP) != 0;
        }
        // The track starts stopped, so isPlay stays false and isStop stays true until Play
        // succeeds.
        _isStop = true;
    }

    public float volume
    {
        get { return _volume; }
        set { _volume = value; }
    }

    public AudioSource source
    {
        get { return _source; }
    }

    public bool isPlay
    {
        get { return !_isStop && !_isPause && _source != null && _source.isPlaying; }
    }

    public bool isPause
    {
        get { return _isPause; }
    }

    /// <summary>
    /// True once stopped or played to the end.
    /// </summary>
    public bool isStop
    {
        // This is also true when the clip has ended by itself. A paused track does not count as
        // stopped, even though a paused AudioSource reports isPlaying as false.
        get { return _isStop || (!_isPause && (_source == null || !_source.isPlaying)); }
    }

    public void Play()
    {
        if (_source == null || clip == null)
        {
            return;
        }
        // A paused track resumes where it was. Otherwise only a source that is not already playing
        // is started, so calling Play twice does not restart the clip.
        if (_isPause)
        {
            _source.UnPause();
        }
        else if (!_source.isPlaying)
        {
            _source.Play();
        }
        _isPause = false;
        _isStop = false;
    }

    public void Pause()
    {
        // Pausing a stopped track does nothing, so isPause can only become true after a Play.
        if (_source != null && !_isStop)
        {
            _source.Pause();
            _isPause = true;
        }
    }

    public void Stop()
    {
        if (_source != null)
        {
            _source.Stop();
        }
        _isPause = false;
        _isStop = true;
    }

    internal void Apply(AudioGroupDetail group)
    {
        if (_source == null)
        {
            return;
        }
        // For example, a track volume of 0.5 in a group at 0.8 gives 0.4. An inactive group gives
        // 0 but keeps the stored volume for later.
        _source.volume = group.active ? _volume * group.volume : 0f;
        if (follow != null && (option & AudioOption.FOLLOW) != 0)
        {
            _source.transform.position = follow.position;
        }
    }
}
