/*
 * Animates one finish-screen result bar. On the results-show message it grows the bar background
 * and counts the label up to a stored run value. It then drains into the incubator after a delay
 * set by its place in the manager's indicator list. Bus messages report when the bar is ready and
 * when it has drained.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Object = UnityEngine.Object;

public class FinishScreenResultIndicator : MonoBehaviour
{
	//=========================================
	// Public Members:
	//=========================================

	public string id;
	public Text textValue;
	public Slider sliderValue;
	public RectTransform sliderBackground;
    [HideInInspector] public int currentNumValue;

    //=========================================
    // Private Members:
    //=========================================

    private int _targetNumValue;
    private StorageProperty _appStorage;
	private MessageManager _appMess;
	private FinishScreenManager _guiManager;
    private FinishIncubator _incubator;

    /// <summary>
    /// Both values are in seconds. _drainTime also spaces the indicators, since each one waits
    /// index times this value before draining.
    /// </summary>
    private readonly float _fillTime = 1f;
    private readonly float _drainTime = 2f;

    //=========================================
    // Common Methods:
    //=========================================

    void Awake ()
	{
		_appStorage = Reference.storage;
		_appMess = Reference.mess;
		_guiManager = FindObjectOfType<FinishScreenManager>();
		_incubator = FindObjectOfType<FinishIncubator>();
	}
	
	void Start ()
	{
		SetupUI ();
	}

    //=========================================
    // Main Methods:
    //=========================================

    private void SetupUI()
    {
		// Pulls the background's top edge down 91 units. Fill tweens it back to 0 and keeps the
		// current x.
		sliderBackground.offsetMax = new Vector2(sliderBackground.offsetMax.x, -91f);
        sliderValue.maxValue = 1f;
        sliderValue.minValue = 0f;
        sliderValue.value = sliderValue.minValue;

        textValue.text = currentNumValue.ToString();

        // An id that matches no case leaves the target at 0. Distance is truncated, not rounded,
        // so 12.9 gives 12.
        if (id == "distance")
        {
            _targetNumValue = (int)_appStorage.distanceBiomassa;
        }
        else if (id == "traps")
        {
            _targetNumValue = _appStorage.trapsCompletedBiomassa;
        }
        else if (id == "clones")
        {
            _targetNumValue = _appStorage.clonesDieBiomassa;
        }
    }

    private void Fill()
    {
        // SetUpdate(true) runs both tweens on unscaled time, so they still play when
        // Time.timeScale is 0.
        DOTween.To(() => sliderBackground.offsetMax, x => sliderBackground.offsetMax = x, new Vector2(sliderBackground.offsetMax.x, 0f), _fillTime)
               .OnComplete(OnIndicatorFillCompleted)
               .SetUpdate(true);

        DOTween.To(() => currentNumValue, x => currentNumValue = x, _targetNumValue, _fillTime)
               .OnUpdate(OnCurrentNumValueUpdate)
               .SetUpdate(true);
    }

    private void Drain(float delay)
    {
        DOTween.To(() => sliderValue.value, x => sliderValue.value = x, sliderValue.maxValue, _drainTime)
               .SetDelay(delay)
               .OnStart(OnIndicatorDrainStarted)
               .OnComplete(OnIndicatorDrainCompleted)
               .SetUpdate(true);
    }

    //=========================================
    // Event Handling Methods:
    //=========================================

	void OnEnable ()
	{
		if (_appMess != null)
		{
			// Listening starts only if Awake found the bus. OnEnable runs after Awake on the same
			// object.
			_appMess.Listen(GameEvent.GAME_RESULTS_SHOW_ANIM_FINISHED, OnGameResultsShowAnimFinished);
		}
	}

	void OnDisable()
	{
		if (_appMess != null)
		{
			_appMess.TryRemove(GameEvent.GAME_RESULTS_SHOW_ANIM_FINISHED, OnGameResultsShowAnimFinished);
		}
	}

	private void OnGameResultsShowAnimFinished(MessageEvent e)
	{
		Fill ();
	}

	private void OnProfessorHideAnimFinished(MessageEvent e)
	{
		Fill ();
	}

	private void OnCurrentNumValueUpdate()
    {
        textValue.text = currentNumValue.ToString();
    }

    private void OnIndicatorFillCompleted()
    {
		_appMess.Send(GameEvent.BIOMASS_INDICATOR_INITED);

		// With a 2-second drain, index 0 drains at once, index 1 after 2 s and index 2 after 4 s,
		// so the bars drain one after another.
		int index = _guiManager.indicators.IndexOf(this);

		Drain(index * _drainTime);
	}

	private void OnIndicatorDrainStarted()
	{
        GUIManager.PlaySound("GUI_Finish_IncubatorFillup");
        GUIManager.PlaySoundNotChannel("GUI_Finish_BioCounter");

        // 2 - 1.5 - 0.1 gives the incubator a 0.4-second fill.
        _incubator.DoFill(_drainTime - 1.5f - 0.1f, 0.8f);
    }

	private void OnIndicatorDrainCompleted()
	{
		_appMess.Send(GameEvent.BIOMASS_INDICATOR_DRAINED);
    }
}
