/*
 * Queues popup messages and shows them one after another. Static Create loads the GUI_Messages
 * container once and enqueues the child whose name matches the message name. While no manager has
 * been found yet, it also hides every child except Camera and then fetches the manager component
 * from the container. Each frame when nothing is showing, Update dequeues the next item, activates
 * it and broadcasts POPUP_MESSAGE_SHOWN with data built for that popup kind. POPUP_MESSAGE_HIDDEN
 * deactivates the popup and frees the slot.
 */
using System.Collections.Generic;
using ZenmeNix;
using UnityEngine;

#pragma warning disable 618

public class PopupMessagesManager : MonoBehaviour
{
    /// <summary>
    /// True from dequeue until the popup reports hidden; it gates Update.
    /// </summary>
    bool _showingMessage;

    QueueItem _currentMessage;

    static PopupMessagesManager _instance;

    /// <summary>
    /// Static, so all Create calls share one queue no matter which instance runs Update.
    /// </summary>
    static Queue<QueueItem> _msgQueue;

    /// <summary>
    /// Once the container object is destroyed this compares equal to null in Unity, and the next
    /// Create loads it again.
    /// </summary>
    static GameObject _guiContainer;

    public static void Create<T>(string messageName, T data)
    {
        Create(messageName, (object)data);
    }

    public static void Create(string messageName, object data = null)
    {
        GUIAnimSystem.Instance.m_AutoAnimation = false;
        if (_guiContainer == null)
        {
            Helpers.InstantiateFromResources("EventSystem");
            _guiContainer = Helpers.InstantiateFromResources("GUI_Messages");
        }

        if (_msgQueue == null)
        {
            _msgQueue = new Queue<QueueItem>();
        }

        Transform[] childs = _guiContainer.transform.GetChilds();
        foreach (Transform child in childs)
        {
            // Every "Message" is stripped from the name and one is appended, so "Reward" and
            // "RewardMessage" both match "RewardMessage", while "MessageBox" becomes "BoxMessage".
            if (child.name.Equals(messageName.Replace("Message", string.Empty) + "Message"))
            {
                _msgQueue.Enqueue(new QueueItem(child.gameObject, data));
            }

            // Hiding happens only while _instance is null, normally the first Create, so a popup
            // already showing is not hidden by later calls.
            if (_instance == null && !child.name.Equals("Camera"))
            {
                child.gameObject.SetActive(false);
            }
        }

        if (_instance == null)
        {
            // The manager is the component on the container itself, so its Update starts draining
            // the queue.
            _instance = _guiContainer.GetComponent<PopupMessagesManager>();
        }
    }

    void Setup()
    {
        _showingMessage = false;
    }
        
    void Awake()
    {
        Setup();
    }

    void OnEnable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.POPUP_MESSAGE_HIDDEN, OnPopupMessageHidden);
        }
    }

    void OnDisable()
    {
        if (Reference.mess != null)
        {
            Reference.mess.Remove(GameEvent.POPUP_MESSAGE_HIDDEN, OnPopupMessageHidden);
        }
    }

    void OnPopupMessageHidden(MessageEvent e)
    {
        _currentMessage.gameObject.SetActive(false);
        _showingMessage = false;
    }

    void Update () {
        if (_msgQueue != null && _msgQueue.Count > 0 && _showingMessage == false)
        {
            _showingMessage = true;
            DequeueAndShowMessage();
        }
    }

    void DequeueAndShowMessage()
    {
        _currentMessage = _msgQueue.Dequeue();
        // A destroyed popup is skipped, and clearing the flag lets the next Update take the
        // following item.
        if (_currentMessage.gameObject == null)
        {
            D.LogWarning("[PopupMessagesManager] Skip showing popup, because popup GO already destroyed");
            _showingMessage = false;
            return;
        }

        _currentMessage.gameObject.SetActive(true);

        PopupMessageData popupData = null;
        // Each popup name expects its own data type. For example, a RewardMessage with data 250
        // gets the header "250". Null data falls through to the default branch, which carries only
        // the name.
        if (_currentMessage.gameObject.name.Equals("NewBoosterMessage") && _currentMessage.data != null)
        {
            var data = _currentMessage.data as StorageProperty.ItemDetail;
            popupData = new PopupMessageData(_currentMessage.gameObject.name, null, Localization.Get(data.name), data.icoSprite);
        }
        else if (_currentMessage.gameObject.name.Equals("NewLocationMessage") && _currentMessage.data != null)
        {
            var data = _currentMessage.data as StorageProperty.LocationDetail;
            popupData = new PopupMessageData(_currentMessage.gameObject.name, null, Localization.Get(data.name), data.icoSprite);
        }
        else if (_currentMessage.gameObject.name.Equals("NewWeaponMessage") && _currentMessage.data != null)
        {
            var data = _currentMessage.data as StorageProperty.WeaponDetail;
            popupData = new PopupMessageData(_currentMessage.gameObject.name, null, null, data.icoSprite);
        }
        else if (_currentMessage.gameObject.name.Equals("RewardMessage") && _currentMessage.data != null)
        {
            // Unboxing requires the data to be a boxed int.
            var data = (int)_currentMessage.data;
            popupData = new PopupMessageData(_currentMessage.gameObject.name, data.ToString(), null, null);
        }

        else
        {
            popupData = new PopupMessageData(_currentMessage.gameObject.name);
        }

        // Sent after SetActive(true), so the listener the popup registers in OnEnable is already
        // in place.
        Reference.mess.Send(GameEvent.POPUP_MESSAGE_SHOWN, new MessageEvent(popupData));
    }

    class QueueItem {
        public GameObject gameObject;
        public object data;

        public QueueItem(GameObject gameObject, object data) {
            this.gameObject = gameObject;
            this.data = data;
        }
    }
}
