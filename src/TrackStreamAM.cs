using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds of AudioManager played one after another (for example a start sound, then a work loop):
/// Add queues a clip, which starts when the ones before it have ended. Stop ends the stream.
/// </summary>
public class TrackStreamAM
{
    private class Item
    {
        public AudioClip clip;
        public Transform follow;
        public AudioOption option;
    }

    private Queue<Item> _queue = new Queue<Item>();
    private Track _current;
    private bool _isStop;
    private object _owner;
    private Transform _follow;

    /// <summary>
    /// owner is the sounds' ONLY_ONE channel owner; follow is the transform used by Add without one.
    /// </summary>
    public TrackStreamAM(object owner, Transform follow = null)
    {
        _owner = owner;
        _follow = follow;
    }

    public Track current
    {
        get { return _current; }
    }

    public bool isStop
    {
        get { return _isStop; }
    }

    public TrackStreamAM Add(AudioClip clip, AudioOption option)
    {
        return Add(clip, _follow, option);
    }

    public TrackStreamAM Add(AudioClip clip, Transform follow, AudioOption option)
    {
        _queue.Enqueue(new Item { clip = clip, follow = follow, option = option });
        if (!_isStop)
        {
            AudioManager.AddStream(this);
            Update();
        }
        return this;
    }

    public void Stop()
    {
        _isStop = true;
        _queue.Clear();
        if (_current != null)
        {
            _current.Stop();
        }
    }

    /// <summary>
    /// Starts the next clip when the current one has ended; answers whether the stream goes on.
    /// </summary>
    internal bool Update()
    {
        if (_isStop)
        {
            return false;
        }
        while ((_current == null || _current.isStop) && _queue.Count > 0)
        {
            Item item = _queue.Dequeue();
            if (Reference.sound == null)
            {
                continue;
            }
            _current = Reference.sound.Play(item.clip, item.follow, item.option & ~AudioOption.ONLY_ONE, _owner);
        }
        return _queue.Count > 0 || (_current != null && !_current.isStop);
    }
}
