/*
 * Animated popup that reacts to POPUP_MESSAGE_SHOWN. It fills its texts and icon from the
 * PopupMessageData when the data names this object, moves in, waits ttl seconds, moves out and
 * sends POPUP_MESSAGE_HIDDEN with the same data. PopupMessagesManager activates a popup before
 * broadcasting and deactivates it when the hidden event arrives.
 */
using System.Collections;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;

public class PopupMessage : MonoBehaviour
{
    public Text header;
    public Text title;
    public Image icon;

    [Header("Основные свойства ↴")]
    public float ttl = 3.0f;

    [Header("Звуки ↴")]
    [Tooltip("Псевдоим аудиофайла, который будет проигрываться при появлении сообщения")]
    [SerializeField]
    string audioOnShow;
    [Tooltip("Псевдоим аудиофайла, который будет проигрываться при изчезновении сообщения")]
    [SerializeField]
    string audioOnHide;

    PopupMessageData _data;
    GameObject _gameObject;
    Transform _transform;

    GEAnim[] _anims;

    void Setup()
    {
        _gameObject = gameObject;
        _transform = transform;

        // Cached once in Awake; GEAnim children added later are not tracked.
        _anims = _gameObject.GetComponentsInChildren<GEAnim>();
    }

    void Awake()
    {
        Setup();
    }

    void OnEnable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.POPUP_MESSAGE_SHOWN, OnPopupMessageShown);
        }
    }

    void OnDisable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Remove(GameEvent.POPUP_MESSAGE_SHOWN, OnPopupMessageShown);
        }
    }

    void OnPopupMessageShown(MessageEvent e)
    {
        // The show sound and the coroutine run for every received event; only the text update
        // checks the name.
        GUIManager.PlaySoundNotChannel(audioOnShow);
        _data = e.GetData<PopupMessageData>();
        if (_data != null)
        {
            if (_gameObject.name.Equals(_data.name))
            {
                // Null fields leave the prefab's existing text or sprite in place.
                if (_data.header != null) header.text = _data.header;
                if (_data.title != null) title.text = _data.title;
                if (_data.sprite != null) icon.sprite = _data.sprite;
            }
        }
        StartCoroutine(ShowAndThenCloseWithDelay());
    }

    /// <summary>
    /// Returns true while any GEAnim is still animating; an empty array gives false.
    /// </summary>
    bool IsAnimating(GEAnim[] anims)
    {
        foreach (var anim in anims)
        {
            if (anim.IsAnimating())
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator ShowAndThenCloseWithDelay()
    {
        GUIAnimSystem.Instance.MoveIn(_transform);
        while (IsAnimating(_anims))
        {
            yield return null;
        }

        D.Log("[PopupMessage] Shown: " + _data);
        // The ttl, 3 seconds by default, is counted only after the move-in finishes.
        yield return StartCoroutine(Helpers.PauseForSeconds(ttl));
        GUIManager.PlaySoundNotChannel(audioOnHide);

        GUIAnimSystem.Instance.MoveOut(_transform);
        while (IsAnimating(_anims))
        {
            yield return null;
        }

        D.Log("[PopupMessage] Hidden: " + _data);
        // The manager listens for this event to deactivate the popup and let the next queued one
        // show.
        Reference.mess.Send(GameEvent.POPUP_MESSAGE_HIDDEN, new MessageEvent(_data));
    }
}
