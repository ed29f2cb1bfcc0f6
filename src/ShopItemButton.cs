/*
 * Fills one shop entry from the catalog data for itemShopId and binds its button to buy the
 * matching store product. Populate reads the name and cost from storage, chooses the icon and
 * damage text from the id's pattern, and takes the formatted price from the store plugin. It can
 * run again, because it replaces the click listener each time. The product is captured when
 * Populate runs, so a click buys the product found at that moment.
 */
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemButton : MonoBehaviour
{
    [Tooltip("Идентификатор, ассоциированный с товаром")]
    [Header("Общие ↴")]
    public string itemShopId;

    [Tooltip("Объект, показывающий иконку товара")]
    public Image itemIco;

    [Tooltip("Объект, показывающий название покупки по умолчанию")]
    public Text itemNameLabel;

    [Tooltip("Объект, показывающий стоимость данного товара")]
    public Text itemPriceLabel;

    [Header("Для оружия ↴")]
    [Tooltip("Объект, показывающий урон для оружия, когда товар - оружие")]
    public Text itemDamage;

    [Header("Для биомассы ↴")]
    [Tooltip("Объект, показывающий кол-во биомассы, которое игрок получит после покупки товара, когда товар - биомасса")]
    public Text itemValueLabel;

    /// <summary>
    /// Fetched from the same GameObject in Awake, so a Button component must be present.
    /// </summary>
    private Button itemButton;
    
    private static string LogPrefix
    {
        get { return "[ShopItemButton] "; }
    }

    void Awake()
    {
        itemButton = GetComponent<Button>();
    }

    void Start()
    {
        Populate();
    }

    public void Populate()
    {
        StorageProperty.ShopItemDetail shopItemCatalogItem = Reference.storage.GetShopItemDetail(itemShopId);

        itemNameLabel.text = shopItemCatalogItem.name;
        if (itemValueLabel != null) itemValueLabel.text = shopItemCatalogItem.cost.ToString();

        if (itemIco != null)
        {
            // Biomass ids use a sprite named after the id, premium weapon ids use the weapon's
            // icon, and any other id leaves the icon unchanged.
            if (itemShopId.Contains("biomass_"))
            {
                itemIco.sprite = Reference.sprites.GetSprite("ico_" + itemShopId);
            }
            else if (itemShopId.Contains("premium_weapon_"))
            {
                itemIco.sprite = Reference.storage.GetWeaponDetailByShopId(shopItemCatalogItem.shopId).icoSprite;
            }
        }
        if (itemDamage != null && itemShopId.Contains("premium_weapon_"))
        {
            itemDamage.text = Reference.storage.GetWeaponDetailByShopId(shopItemCatalogItem.shopId).displayDamage.ToString();
        }
        
        StoreProduct product = StorePlugin.Instance.GetProduct(Helpers.GetPurchaseItemFullKey(shopItemCatalogItem.shopId));
        // Without store data the price shows "0", and a click only writes a log entry.
        itemPriceLabel.text = product != null ? product.FormattedPrice : "0";
        
        // Clearing old listeners keeps repeated Populate calls from stacking purchase handlers.
        itemButton.onClick.RemoveAllListeners();
        itemButton.onClick.AddListener(() => OnButtonClick(product));
	}

    private void OnButtonClick(StoreProduct product)
    {
        GUIManager.PlaySound("GUI_ButtonClick");
        if (product != null)
        {
            StorePlugin.Instance.PurchaseProduct(product.ProductId);
        }
        else
        {
            D.Log(LogPrefix + "No product data. Purchase skipped");
        }
    }

}
