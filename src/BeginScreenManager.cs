/*
 * Sets up the begin screen on Awake. In each container it keeps the first helper item as a hidden
 * template and destroys every other child, then clones MAX_CHOSEN_HELPERS empty chosen-helper
 * slots from the chosen template. It also sets the character's skin, clears three attachments and
 * tints it, and advances its animation with unscaled time while the game is slowed. ChooseHelper
 * fills the first slot whose icon is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using System.Collections.Generic;
using Spine.Unity;

public class BeginScreenManager : MonoBehaviour
{
	/// <summary>
	/// Number of chosen-helper slots built in Setup; ChooseHelper has no effect once all of them
	/// show an icon.
	/// </summary>
	public const int MAX_CHOSEN_HELPERS = 3;

	#region Variables
	
	public SkeletonAnimation personaAnimation;
	public ParticleSystem bubbleParticles;
	public Button mainMenuButton;
	public Button upgradeLabButton;
	public Button shopButton;
	public Button runButton;
	public Toggle settingsButton;
	public BeginScreenSettingsPanel settingsMenu;
	public BeginScreenExpaIndicator expaIndicator;
	public Text biomassLabel;
	public Text levelLabel;
	
	[Tooltip("Объект интерфейса, в котором хранится список всех доступных бустеров")]
	public Transform helpersContainer;

	[Tooltip ("Объект интерфейса, в котором хранится список выбираемых бустеров")]
	public Transform chosenHelpersContainer;
	
	private BeginScreenHelperItem _helperItemSample;
	private BeginScreenChosenHelperItem _chosenHelperItemSample;
	/// <summary>
	/// Static, so the list outlives this instance; Setup clears it, and a later manager's Setup
	/// replaces the earlier slots in it.
	/// </summary>
	private static List<BeginScreenChosenHelperItem> _chosenHelpers;

	#endregion
	
	#region Public methods

	/// <summary>
	/// Gets the sample of helper item UI object. Used for the tweens for a specific location.
	/// </summary>
	/// <value>The sample of helper item UI object.</value>
	public BeginScreenHelperItem HelperItemSample
	{
		get
		{
			return _helperItemSample;
		}
	}
	
	/// <summary>
	/// Gets the chosen helper item sample. Used for the tweens for a specific location.
	/// </summary>
	/// <value>The sample of the chosen helper item UI object.</value>
	public BeginScreenChosenHelperItem ChosenHelperItemSample
	{
		get
		{
			return _chosenHelperItemSample;
		}
	}
	
	#endregion
	
	#region Mono methods
	
	void Awake ()
	{
		Setup();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Below a time scale of 1, for example 0 during a pause, the skeleton is advanced by hand
		// with unscaled time.
		if (Time.timeScale < 1)
		{
			personaAnimation.Update(Time.unscaledDeltaTime);
		}
	}
	
	#endregion
	
	#region Private methods
	
	private void Setup ()
	{
		// Preparing the helpers container
		_helperItemSample = helpersContainer.GetComponentsInChildren<BeginScreenHelperItem>(true)[0];
		
		Transform[] childs = helpersContainer.GetChilds();
		
		foreach (Transform child in childs)
		{
			// The template is kept but hidden so later clones can be made from it.
			if (child.Equals(_helperItemSample.transform))
			{
				child.gameObject.SetActive(false);
			}
			else
			{
				Destroy(child.gameObject);
			}
		}
		
		// Preparing the chosen helpers container
		_chosenHelperItemSample = chosenHelpersContainer.GetComponentsInChildren<BeginScreenChosenHelperItem>(true)[0];
		
		Transform[] chosenChilds = chosenHelpersContainer.GetChilds();
		
		foreach (Transform child in chosenChilds)
		{
			if (child.Equals(_chosenHelperItemSample.transform))
			{
				child.gameObject.SetActive(false);
			}
			else
			{
				Destroy(child.gameObject);
			}
		}
		
		if (_chosenHelpers == null)
		{
			_chosenHelpers = new List<BeginScreenChosenHelperItem>(MAX_CHOSEN_HELPERS);
		}
		else
		{
			_chosenHelpers.Clear();
		}

		for (int i = 0; i < MAX_CHOSEN_HELPERS; i++)
		{
			// Parenting with worldPositionStays false lets each clone take the container's local
			// layout.
			BeginScreenChosenHelperItem newItem = Instantiate(_chosenHelperItemSample) as BeginScreenChosenHelperItem;
			newItem.transform.SetParent(chosenHelpersContainer, false);
			
			newItem.gameObject.SetActive(true);
			// A hidden icon marks the new slot as free for ChooseHelper.
			newItem.SetIconVisibility(false);

			_chosenHelpers.Add(newItem);
		}
		
		// Prepare and enable the character
		personaAnimation.Initialize(false);
		
		personaAnimation.skeleton.SetAttachment("weapon", null);
		
		personaAnimation.skeleton.SetSkin(Reference.storage.GetCurrentPersonaClass().skinId);
		
		personaAnimation.skeleton.SetAttachment("mask_base_hd", null);
		personaAnimation.skeleton.SetAttachment("mask_tail_hd", null);
		// Channels are on a 0..1 scale: 180/250 gives 0.72 red, 255/255 gives 1 green, and blue is
		// 0.69.
		personaAnimation.skeleton.R = 180.0f / 250.0f;
		personaAnimation.skeleton.G = 255.0f / 255.0f;
		personaAnimation.skeleton.B = 0.69f;
		
		// Emission stays off until OnIncubatorMoveInAnimFinished turns it on.
		bubbleParticles.enableEmission = false;
	}

	public void ChooseHelper (StorageProperty.ItemDetail data)
	{
		// Slots are scanned in creation order; when every slot shows an icon, the data is dropped
		// without notice.
		foreach (var item in _chosenHelpers)
		{
			if (!item.GetIconVisibility())
			{
				item.Populate(data);
				item.SetIconVisibility (true);

				break;
			}
		}
	}

	void OnIncubatorMoveInAnimFinished ()
	{
		bubbleParticles.enableEmission = true;
	}
	
	#endregion
}
