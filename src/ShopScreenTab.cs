/*
 * Makes shop tabs mutually exclusive. Clicking a tab shows its items and broadcasts a tab-clicked
 * message, and every other subscribed tab hides its own items when it receives that message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopScreenTab : MonoBehaviour
{
    public Transform tabBody;

    private ShopItemButton[] tabItems;
    private Button tabButton;

    void Awake()
    {
        // Includes inactive items, because SetActive(false) deactivates them and later calls must
        // still reach them.
        tabItems = tabBody.GetComponentsInChildren<ShopItemButton>(true);
        tabButton = GetComponent<Button>();
    }

    void OnEnable()
    {
        tabButton.onClick.AddListener(OnTabButtonClick);
        // If the messenger does not exist yet, the subscription is skipped and this tab does not
        // hide when other tabs are clicked.
        if (Reference.mess != null)
        {
            Reference.mess.Listen(GameEvent.SHOP_SCREEN_TAB_CLICKED, OnOtherTabButtonClick);
        }
    }

    void OnDisable()
    {
        tabButton.onClick.RemoveAllListeners();
        if (Reference.mess != null)
        {
            Reference.mess.TryRemove(GameEvent.SHOP_SCREEN_TAB_CLICKED, OnOtherTabButtonClick);
        }
    }

    private void OnTabButtonClick()
    {
        SetActive(true);
        Reference.mess.Send(GameEvent.SHOP_SCREEN_TAB_CLICKED, new MessageEvent(this));
    }

    private void OnOtherTabButtonClick(MessageEvent e)
    {
        ShopScreenTab tab = e["data"] as ShopScreenTab;
        if (tab != this)
        {
            SetActive(false);
        }
    }

    public void SetActive(bool value)
    {
        if (value == true)
        {
            // As the last sibling, this body draws above the other tab bodies.
            tabBody.SetAsLastSibling();
        }
        foreach (var item in tabItems)
        {
            item.gameObject.SetActive(value);
        }
    }
}
