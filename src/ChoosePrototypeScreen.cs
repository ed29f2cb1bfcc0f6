/*
 * Runs the prototype choice page. It spawns its own event system and GUI prefab and fills each
 * prototype's skill bars from the class details. On Done it stores the selected class and plays
 * the hide animations. Update then waits until every animation has stopped, deactivates the page,
 * and either opens the multiplayer co-op page or loads the game. The GUI container is static, so a
 * new instance destroys any container left by an earlier one before it spawns its own.
 */
using System.Linq;
using ValtaNor.GUIPackage;
using ZenmeNix;
using UnityEngine;
using UnityEngine.UI;

public class ChoosePrototypeScreen : PageGUI
{
	private static GameObject _guiContainer;
	private GameObject _eventSystem;
	private ChoosePrototypeScreen _guiManager;
	
	private GEAnim[] _anims;
	private ToggleGroup _toggleGroup;
	private bool _isClosing;

	public override void OnRemovePage() 
	{
		
	}

	protected override void OnAwake() 
	{
		base.OnAwake();
		
		// Animations on this page are driven by the explicit MoveIn and MoveOut calls below and in
		// _OnDoneClick.
		GUIAnimSystem.Instance.m_AutoAnimation = false;

		_eventSystem = Helpers.InstantiateFromResources( "EventSystem", "UGUI" );

		if ( _guiContainer != null ) 
		{
			Destroy( _guiContainer );
		}
		_guiContainer = Helpers.InstantiateFromResources( "GUI_ChoosePrototype", "UGUI" );
		_guiManager = _guiContainer.GetComponent<ChoosePrototypeScreen>();
		_anims = _guiContainer.GetComponentsInChildren<GEAnim>();

		foreach ( var anim in _anims ) 
		{
			anim.MoveIn();
		}
	}

	protected void OnStart() 
	{
		this.Init();

		Reference.gui.state = "ChoosePrototypeScreen";
		// Reaching this page clears both the first-start flag and the begin-screen skip flag.
		Reference.storage.isFirstStart = false;
		AppManager.isSkipBeginScreen = false;

		// The loading screen is hidden and the show sound played through GapInvoke, not at once.
		Reference.gui.GapInvoke( this.GapInit );
	}

	private void GapInit()
	{
		LoadingScreen.Hide();
		GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Show", AudioOption.NONE);
	}

	private void Init()
	{
		_toggleGroup = _guiContainer.transform.Find("SelectPrototypeOverlay/ScrollPanel/Buttons").GetComponent<ToggleGroup>();
		var doneButton = _guiContainer.transform.Find("SelectPrototypeOverlay/BottomPanel/ButtonDone").GetComponent<Button>();
		doneButton.onClick.AddListener( this._OnDoneClick );

		var toggles = _toggleGroup.GetComponentsInChildren<Toggle>();
		foreach ( var toggle in toggles ) 
		{
			toggle.onValueChanged.AddListener( this._OnToggleClick );
		}


		// Each class detail is matched to the child of the button group whose name, after the
		// first ':', equals its id. Details with no matching child are skipped. A matched child
		// must hold all three named sliders, because First throws when one is missing.
		foreach ( var classDetail in Reference.storage.classDetail ) 
		{
			var detail = classDetail;
			var toggle = _toggleGroup.transform.GetChilds().FirstOrDefault( p => detail.id == _GetId( p ) );
			if ( toggle != null ) 
			{
				var sliders = toggle.Find("Content/SkillsPanel/Panel").GetComponentsInChildren<Slider>();
				var hb = sliders.First( p => p.gameObject.name == "HealthBar" );
				hb.value = detail.life;

				var fb = sliders.First( p => p.gameObject.name == "FortitudeBar" );
				fb.value = detail.stamina;

				var db = sliders.First( p => p.gameObject.name == "DexterityBar" );
				db.value = detail.agility;
			}
		}	
	}

	private void _OnToggleClick( bool isCheck)
	{
		if (isCheck) 
		{
			GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);
		}
	}

	private void _OnDoneClick()
	{
		GUIManager.PlaySoundNotChannel("GUI_ButtonClick", AudioOption.NONE);

		foreach ( var anim in _anims ) 
		{
			anim.MoveOut();
		}

		// The chosen class id is taken from the first active toggle's name, parsed the same way as
		// in Init.
		Reference.storage.selectClass = this._GetId( _toggleGroup.ActiveToggles().First().transform );
		Reference.storage.Save();

		// Closing continues in Update once the hide animations have stopped.
		_isClosing = true;
	}

	private string _GetId( Transform tr ) 
	{
		var goName = tr.gameObject.name;
		// Returns the text after the first ':'; for example, "Proto:scout" gives "scout". A name
		// without ':' gives an empty id.
		return new string( goName.SkipWhile( p => p != ':' ).Skip( 1 ).ToArray() );
	}

	protected override void OnDestroy() 
	{
		base.OnDestroy();

		Destroy( _guiContainer );
		Destroy( _eventSystem );
	}

	protected void Update() 
	{
		if ( _isClosing ) 
		{
			// Checked every frame; the page changes only once every hide animation reports that it
			// is not animating.
			var isAllHide = _anims.All( p => !p.IsAnimating() );
			if ( isAllHide ) 
			{
				Reference.gui.DeactivatePage(this.name);
				// The network selection flag decides between the co-op page and loading the game.
				if(Reference.net.isSelectNetwork) {
					Reference.gui.ActivatePage("MultiplayerCoopScreen");
					Reference.gui.state = "MultiplayerCoopScreen";
				} else {
					Reference.app.LoadGame();
				}
			}
		}
	}

	private void OnUpdate() 
	{
	}
}
