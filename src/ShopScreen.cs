/*
 * Builds a shop page whose panels sit in one container that the player drags sideways, each panel
 * wired to a store product through its buy button. A drag moves a target x that the container
 * eases toward every frame, and releasing the drag adds a fling from the last cursor speed.
 * Purchase and consume results arrive as StorePlugin events while the page is enabled, and a
 * successful consume credits biomassa unless a ShopEventsHandler exists in the scene. Leaving the
 * page, by button or Escape, reactivates the caller page on a later gap and then runs the stored
 * callback.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using Hashtable = System.Collections.Hashtable;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;
using ArrayList = System.Collections.ArrayList;
using ZenmeNix;

public class ShopScreen : PageGUI
{
    /// <summary>
    /// Width of the visible drag area; the container can scroll left by at most its own width minus
    /// this value.
    /// </summary>
    private const float AREA_DRAGDROP_WIDTH = 1990;
    /// <summary>
    /// Horizontal cursor travel, in stage pixels, below which a release over a buy button still
    /// counts as a click.
    /// </summary>
    private const float CLICK_THRESHOLD = 20f;
    /// <summary>
    /// Shift of the hit rectangle used in _Leave_Event relative to the container's position.
    /// </summary>
    readonly Vector2 OFFSET_DRAGDROP_CONTENT_SIZE = new Vector2(20, 232);

    private MovieClip _shopScreen;
    private ButtonGUI _backButton;
    private ButtonLabelGUI _restoreButton;
    private TextField _bioLabel;
    private MovieClip _dragContainer;
    /// <summary>
    /// Position the container eases toward; drag and fling change only this, never the container's
    /// x directly.
    /// </summary>
    private Vector2 _dragContainerTarget;
    private Vector2 _dragContainerTargetVelocity;
    private float _helperSpeed;
    private float _helperTarget;
    private Vector2 _lastPosCursor;
    private Vector2 _deltaPosCursor;
    private bool _isButtonDown;
    /// <summary>
    /// Total absolute horizontal travel since the last mouse down, used to tell a tap from a drag.
    /// </summary>
    private float _buttonDownDelta;
    /// <summary>
    /// Page name reactivated when the shop closes; empty or null means no page is reactivated.
    /// </summary>
    private string _screenCall;

    private System.Action _btnCallbackShop;

    private static string LogPrefix { get { return "[ShopScreen] "; } }

    /// <summary>
    /// isGameScreenCall tells that the game screen opened the shop; tabIndex is the tab a shop
    /// window of the other generation (ShopScreenManager) opens on.
    /// </summary>
    public static void Create(string screenCall, System.Action btnCallbackShop = null, bool isGameScreenCall = false, int tabIndex = 0)
    {
		// Does nothing when the page is already active, so a second call while open keeps the
		// first caller name and callback; both are stored only after ActivatePage and GetPage
		// return the instance.
		if(Reference.gui != null)
		{
			string pageName = typeof(ShopScreen).Name;
			if(Reference.gui.IsActivatePage(pageName) == false)
			{
				Reference.gui.ActivatePage(pageName);
				Reference.gui.state = pageName;
				
				ShopScreen screen = Reference.gui.GetPage(pageName) as ShopScreen;
				screen._screenCall = screenCall;
				screen._btnCallbackShop = btnCallbackShop;
				ShopScreenManager manager = FindObjectOfType<ShopScreenManager>();
				// The tab index reaches a ShopScreenManager only when one exists in the scene;
				// otherwise it is ignored.
				if (manager != null) manager.OpenTab(tabIndex);
			}
		}   
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        SetPagePosition(Vector2.zero);
        SetPageSnap(Side.NONE);
		Init();
    }

	protected void OnStart()
	{
        // Hiding the loading screen and the show sound are deferred through GapInvoke rather than
        // run at once.
        Reference.gui.GapInvoke(GapInit);
	}

    private void GapInit()
    {
        LoadingScreen.Hide();
        GUIManager.PlaySoundNotChannel("GUI_" + name + "_Show");
    }

	void OnEnable()
	{
        Debug.Log(LogPrefix + "OnEnable");
        // subscribe on events
        StorePlugin.PurchaseSuccessfulEvent += OnPurchaseSuccessful;
        // Each handler added here is removed in OnDisable, so events reach this page only while it
        // is enabled and never twice.
        StorePlugin.PurchaseCanceledEvent += OnPurchaseCanceled;
        StorePlugin.PurchaseFailedEvent += OnPurchaseFailed;
        StorePlugin.PurchaseRestoredEvent += OnPurchaseRestored;
        StorePlugin.ConsumeSuccessfulEvent += OnConsumeSuccessful;
        StorePlugin.ConsumeFailedEvent += OnConsumeFailed;
    }

    void OnDisable()
    {
        Debug.Log(LogPrefix + "OnDisable");
        // unsubscribe from events
        StorePlugin.PurchaseSuccessfulEvent -= OnPurchaseSuccessful;
        StorePlugin.PurchaseCanceledEvent -= OnPurchaseCanceled;
        StorePlugin.PurchaseFailedEvent -= OnPurchaseFailed;
        StorePlugin.PurchaseRestoredEvent -= OnPurchaseRestored;
        StorePlugin.ConsumeSuccessfulEvent -= OnConsumeSuccessful;
        StorePlugin.ConsumeFailedEvent -= OnConsumeFailed;
    }

    private void OnPurchaseSuccessful(string productId)
    {
        Debug.Log(LogPrefix + "OnPurchaseSuccessful, productId = " + productId);
        // The shop events handler consumes (and checks) purchases when the scene has one.
        if (FindObjectOfType<ShopEventsHandler>() == null)
            StorePlugin.Instance.ConsumeProduct(productId);
    }

    private void OnPurchaseCanceled()
    {
        Debug.Log(LogPrefix + "OnPurchaseCanceled");
    }

    private void OnPurchaseFailed()
    {
        Debug.Log(LogPrefix + "OnPurchaseFailed");
    }

    private void OnPurchaseRestored(string productId)
    {
        Debug.Log(LogPrefix + "OnPurchaseRestored, productId = " + productId);
        // The shop events handler consumes (and checks) purchases when the scene has one.
        if (FindObjectOfType<ShopEventsHandler>() == null)
            StorePlugin.Instance.ConsumeProduct(productId);
    }

    private void OnConsumeSuccessful(string productId)
    {
        Debug.Log(LogPrefix + "OnConsumeSuccessful, productId = " + productId);
        // Credited here only when no shop events handler does it, so a purchase counts once.
        if (FindObjectOfType<ShopEventsHandler>() == null && !StorePlugin.Instance.IsPurchaseCompromised(productId))
        {
            // Adds the item's cost field to biomassa and saves, for example 1200 plus a cost of
            // 500 gives 1700.
            Reference.storage.biomassa += Reference.storage.GetShopItemDetail(productId).cost;
            Reference.storage.Save();
        }
        // The label is refreshed even when no credit was made here, so it shows whatever balance
        // storage holds.
        _RefreshStateElement();
    }

    private void OnConsumeFailed()
    {
        Debug.Log(LogPrefix + "OnConsumeFailed");
    }

    private void Init()
    {
        // Must run before any GET call, since those paths resolve inside this movie clip.
        _shopScreen = CreateMC("ShopScreen.swf", "ShopScreen");
        _shopScreen.stopAll();
        Reference.gui.PlayFromTo(_shopScreen, "fadeIn", "main");

        // A padding of -64 moves the clip 64 up and left and sizes it 128 larger than the screen,
        // for example a 1920 wide screen gives a target width of 2048.
        _ScaleXY(GET("*/background/backgroundContainer"), Reference.gui.uniswfScreen, Vector2.one * -64);
        _ScaleY(GET("*/background2/backgroundContainer"), Reference.gui.uniswfScreen.y, 0);

        _backButton = Add<ButtonGUI>(GET("*/head/backButton"));
        _restoreButton = Add<ButtonLabelGUI>(GET("*/head/restoreButton"));
        // The restore button is built and given a font but kept hidden.
        _restoreButton.mc.visible = false;
        _bioLabel = GET<TextField>("*/head/bioLabel");
        _backButton.click += _BackClick_Event;
        _dragContainer = GET("*/panels/dragContainer");
        _dragContainer.addEventListener(MouseEvent.MOUSE_DOWN, _Down_Event);
        _dragContainer.addEventListener(MouseEvent.MOUSE_UP, _Up_Event);
        _dragContainer.addEventListener(MouseEvent.MOUSE_MOVE, _Move_Event);
        _dragContainer.addEventListener(MouseEvent.MOUSE_LEAVE, _Leave_Event);
        // Starting the target at the current position keeps the first SmoothDamp frame from moving
        // the container.
        _dragContainerTarget = _dragContainer.GetPosition();

        FontManager.Set(_restoreButton.labelField, "restoreButton", "f28e0");
        FontManager.Set(GET<TextField>("*/head/shopBiomassLabel"), "shopBiomassLabel", "f72e0");
        FontManager.Set(_bioLabel, "f64e0");

		// Panels are counted by the names panel0, panel1 and so on until one is missing, so the
		// clip decides the count, not shopItems; panels past the end of shopItems show cost 0 and
		// get a null product.
		for(int i = 0; _dragContainer.getChildByName("panel" + i) != null; i++)
        {
            FontManager.Set(GET<TextField>(_dragContainer, "panel" + i + "/buyButton/desc/buyLabel"), "buyLabel", "f48e1");
            FontManager.Set(GET<TextField>(_dragContainer, "panel" + i + "/buyButton/desc/costLabel"), "costLabel", 0f, "f48e0");
            FontManager.Set(GET<TextField>(_dragContainer, "panel" + i + "/descLabel"), "descriptionLabel" + i, "f66e0");
            FontManager.Set(GET<TextField>(_dragContainer, "panel" + i + "/desc2/costLabel"), "f48e1");
            FontManager.Set(GET<TextField>(_dragContainer, "panel" + i + "/descDownLabel"), "descriptionDownLabel" + i, "f32me0");

            // Frames are one based, so panel i shows frame i plus one, and so does its icon.
            GET(_dragContainer, "panel" + i).setFrame(i + 1);
            MovieClip icon = CreateMC("ShopIcons.swf", "Icons", false);
            icon.setFrame(i + 1);
            icon.stop();
            GET(_dragContainer, "panel" + i + "/icon").addChild(icon);
			GET<TextField>(_dragContainer, "panel" + i + "/desc2/costLabel").text = i < Reference.storage.shopItems.Length ?
				Reference.storage.shopItems[i].cost.ToString() : "0";

            StoreProduct product = i < Reference.storage.shopItems.Length ?
                StorePlugin.Instance.GetProduct(Helpers.GetPurchaseItemFullKey(Reference.storage.shopItems[i].shopId)) : null;
            GET<TextField>(_dragContainer, "panel" + i + "/buyButton/desc/costLabel").text = product != null ? product.FormattedPrice : "0";

            ButtonGUI button = Add<ButtonGUI>(GET(_dragContainer, "panel" + i + "/buyButton"));
            // A null product is kept as userData; the click handler then logs and skips the
            // purchase.
            button.userData = product;
            button.click += _BuyButtonClick_Event;
		}

        _RefreshStateElement();
    }

    /// <summary>
    /// Places the clip at paddingUp and sets scaleY to the span height plus both paddings divided
    /// by the clip's current height.
    /// </summary>
    private void _ScaleYInParent(MovieClip mc, float height, float paddingUp, float paddingDown)
    {
        mc.y = paddingUp;
        mc.scaleY = (height - 0 + paddingUp + paddingDown) / mc.height;
    }
    
    private void OnUpdate()
    {
        Vector2 cursorPos = new Vector2(Reference.gui.stage.mouseX, Reference.gui.stage.mouseY);
        // The delta is taken every frame, even when no button is down, so the first drag frame
        // does not see a stale jump.
        _deltaPosCursor = cursorPos - _lastPosCursor;
        _lastPosCursor = cursorPos;
        
        // Eases x toward the target with a 0.1 second smooth time and no speed limit, using the
        // page's deltaTime.
        _dragContainer.x = Mathf.SmoothDamp(_dragContainer.x, _dragContainerTarget.x, ref _dragContainerTargetVelocity.x, 0.1f, float.PositiveInfinity, deltaTime);
        
        if (_isButtonDown)
        {
            _buttonDownDelta += Mathf.Abs(_deltaPosCursor.x);
            _dragContainerTarget.x += _deltaPosCursor.x;
            // Keeps the target between the width minus 1990, negated, and zero; a 3000 wide
            // container gives a range of -1010 to 0.
            _dragContainerTarget.x = Mathf.Clamp(_dragContainerTarget.x, -(_dragContainer.width - AREA_DRAGDROP_WIDTH), 0);
            // Stores 0.3 of the cursor speed for the fling on release, for example 10 pixels in
            // 0.016 seconds gives 187.5.
            _helperSpeed = _deltaPosCursor.x / deltaTime * 0.3f;
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Passes nulls, which _BackClick_Event accepts because it reads neither argument.
            _BackClick_Event(null, null);
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnloadMC("ShopScreen.swf");
        UnloadMC("ShopIcons.swf");
    }

    /// <summary>
    /// Shifts the clip by the padding and scales it so its size equals the given size minus twice
    /// the padding on each axis.
    /// </summary>
    private void _ScaleXY(MovieClip mc, Vector2 size, Vector2 padding)
    {
        mc.x += padding.x;
        mc.y += padding.y;
        mc.scaleX = (size.x - padding.x * 2) / mc.width;
        mc.scaleY = (size.y - padding.y * 2) / mc.height;
    }

    private void _ScaleY(MovieClip mc, float size, float padding)
    {
        mc.y += padding;
        mc.scaleY = (size - padding * 2) / mc.height;
    }
    
    private void _RefreshStateElement()
    {
        _bioLabel.text = Reference.storage.biomassa.ToString();
        // Keeps the icon to the left of the label as the number widens, for example a label 100
        // wide puts the icon at 1725.
        GET("*/head/iconBiomassa").x = 1825 - GET<TextField>("*/head/bioLabel").width;
    }
    
    private void _BackClick_Event(ButtonGUI btn, MouseEvent e)
    {
        LoadingScreen.Show();
        Reference.gui.DeactivatePage(name);
        // The caller page is reactivated on a later gap, after this page has been deactivated.
        Reference.gui.GapInvoke(() => { _LateCallActivate(_screenCall); });
    }

    private void _LateCallActivate(string name)
    {
        if (string.IsNullOrEmpty(name) == false)
        {
            Reference.gui.ActivatePage(name);
            Reference.gui.state = name;
        }

        // Runs even when no page was reactivated.
        if (_btnCallbackShop != null)
            _btnCallbackShop();
    }
    
    private void _BuyButtonClick_Event(ButtonGUI btn, MouseEvent e)
    {
        // A release after 20 or more pixels of drag is taken as the end of a scroll, not a
        // purchase.
        if(_buttonDownDelta < CLICK_THRESHOLD)
        {
            StoreProduct product = btn.userData as StoreProduct;
            if (product != null)
            {
                StorePlugin.Instance.PurchaseProduct(product.ProductId);
            }
            else
            {
                Debug.Log(LogPrefix + "No product data. Purchase skipped");
            }
        }
    }

    private void _Move_Event(CEvent ce)
    {
    }

    private void _Up_Event(CEvent e)
    {
        _isButtonDown = false;
        // Resyncing the last cursor position stops the next frame's delta from carrying the drag's
        // final motion.
        _lastPosCursor = new Vector2(Reference.gui.stage.mouseX, Reference.gui.stage.mouseY);
        _dragContainerTarget.x += _helperSpeed;
        // The fling is clamped to the same range as the drag in OnUpdate.
        _dragContainerTarget.x = Mathf.Clamp(_dragContainerTarget.x, -(_dragContainer.width - AREA_DRAGDROP_WIDTH), 0);
        _deltaPosCursor = Vector2.zero;
        _helperSpeed = 0f;
    }

    private void _Leave_Event(CEvent e)
    {
        Vector2 mouse = new Vector2(Reference.gui.stage.mouseX, Reference.gui.stage.mouseY);
        // The drag ends only when the cursor really lies outside the container's shifted
        // rectangle, so leaving onto a child inside it keeps the drag going.
        if(new Rect(_dragContainer.x + OFFSET_DRAGDROP_CONTENT_SIZE.x, 
            _dragContainer.y + OFFSET_DRAGDROP_CONTENT_SIZE.y, 
            _dragContainer.width, 
            _dragContainer.height).Contains(mouse) == false)
        {
            _isButtonDown = false;
        }
    }

    private void _Down_Event(CEvent e)
    {
        _lastPosCursor = new Vector2(Reference.gui.stage.mouseX, Reference.gui.stage.mouseY);
        _deltaPosCursor = Vector2.zero;
        _helperSpeed = 0f;
        // Resetting travel here lets the buy click test measure only the current press.
        _buttonDownDelta = 0;
        _isButtonDown = true;
    }
}
