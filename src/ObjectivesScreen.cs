/*
 * Shows the player's current objectives in a window built from the GUI_Objectives prefab, and lets
 * finished objectives pay out biomass when the screen is opened at the end of a game. Create
 * activates the page through Reference.gui and stores the calling screen and the end-of-game flag.
 * OnAwake builds the container, OnStart plays the show animation, and the rows are filled
 * afterwards through GapInvoke. Each row i of the table is bound to the storage's current
 * objective i, and its text, progress bar or reward button is set from that objective's level and
 * progress. Closing waits for running animations, plays the move-out, deactivates the page and
 * hands the GUI state back to the calling screen.
 */
using System.Collections;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

using ZenmeNix;
using ZenmeNix.SpriteNumbers;

public class ObjectivesScreen : PageGUI
{
    /// <summary>
    /// Static, so one container is shared by every instance: OnAwake destroys any earlier container
    /// before building a new one, and OnDestroy sets this back to null.
    /// </summary>
    private static GameObject _guiContainer = null;
    private GameObject _eventSystem = null;
    /// <summary>
    /// Animation components under the container; _Close polls them to know when the show or hide
    /// animation has finished.
    /// </summary>
    private GEAnim[] _anims = null;
    private string _screenCall;
    private bool _isFinishGame;

    /// <summary>
    /// Set once by _Hide, so a second close request, such as the close button followed by the
    /// static Close, does not start a second _Close coroutine on this instance.
    /// </summary>
    private bool _isHide = false;

    /// <summary>
    /// Returns null when Reference.gui is null. If the page is already active, the stored caller
    /// and flag are left unchanged and the existing page is returned, so a second call with
    /// isFinishGame true does not turn on reward buttons.
    /// </summary>
    public static ObjectivesScreen Create(string screenCall, bool isFinishGame)
    {
        if (Reference.gui != null)
        {
            string pageName = typeof(ObjectivesScreen).Name;
            if (!Reference.gui.IsActivatePage(pageName))
            {
                Reference.gui.ActivatePage(pageName);
                // The GUI state is switched to this page here; _Close later moves it back to
                // screenCall.
                Reference.gui.state = pageName;

                ObjectivesScreen screen = Reference.gui.GetPage(pageName) as ObjectivesScreen;
                screen._screenCall = screenCall;
                screen._isFinishGame = isFinishGame;
            }

            return Reference.gui.GetPage(pageName) as ObjectivesScreen;
        }
        return null;
    }

    /// <summary>
    /// Does nothing when the page is not active; otherwise starts the animated hide.
    /// </summary>
    public static void Close()
    {
        if (Reference.gui != null)
        {
            string pageName = typeof(ObjectivesScreen).Name;
            if (Reference.gui.IsActivatePage(pageName))
            {
                ObjectivesScreen screen = Reference.gui.GetPage(pageName) as ObjectivesScreen;
                screen._Hide();
            }
        }
    }

    public static void Destroy()
    {
        if (Reference.gui != null)
        {
            // Unlike Close, this hides whenever the page object exists, whether or not it is
            // active.
            ObjectivesScreen screen = Reference.gui.GetPage(typeof(ObjectivesScreen).Name) as ObjectivesScreen;
            if (screen != null)
            {
                screen._Hide();
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        _eventSystem = Helpers.InstantiateFromResources(("EventSystem"), "UGUI");

        if (_guiContainer != null)
        {
            GameObject.Destroy(_guiContainer);
        }
        _guiContainer = Helpers.InstantiateFromResources(("GUI_Objectives"), "UGUI");

        _anims = _guiContainer.GetComponentsInChildren<GEAnim>();
    }

    protected void OnStart()
    {
        Reference.gui.state = this.name;
        this.Init();
        // Rows are filled through GapInvoke rather than directly, after Init has started the show
        // animation.
        Reference.gui.GapInvoke(GapInit);
    }

    private void GapInit()
    {
        this._InitObjectives();
    }

    private void Init()
    {
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Show");

        Button buttonClose = _guiContainer.transform.Find("ObjectivesWindow/ButtonClose").GetComponent<Button>();
        buttonClose.onClick.AddListener(_Button_Click_Event);
        // Both listeners run on one click: the first plays the click sound, the second starts the
        // hide.
        buttonClose.onClick.AddListener(_CancelButton_Click_Event);

        GUIAnimSystem.Instance.m_AutoAnimation = false;
        _anims = _guiContainer.GetComponentsInChildren<GEAnim>();
        foreach (GEAnim anim in _anims)
        {
            anim.Reset();
        }

        GUIAnimSystem.Instance.MoveIn(_guiContainer.transform , false);
    }

    #region ### Objectives ###

    private Transform[] _trObjectives;

    private void _InitObjectives()
    {
        // Reference.objectives.Apply runs before any row reads its objective from
        // Reference.storage.
        Reference.objectives.Apply();
        _trObjectives = _guiContainer.transform.Find("ObjectivesWindow/Container/Content/ScrollPanel/TableBodyScroll").GetChilds();
        // The number of rows comes from the children of TableBodyScroll, not from the number of
        // objectives; a row whose index has no current objective gets null and is hidden.
        for (int i = 0; i < _trObjectives.Length; i++)
        {
            _InitObective(_trObjectives[i], Reference.storage.GetCurrentObjective(i));
        }
    }

    private void _InitObective(Transform _trObjective, StorageProperty.ActiveObjectiveDetail activeObjectiveDetail)
    {
        if (activeObjectiveDetail != null)
        {
            // Looks up the objective's definition by id; the active entry supplies the id, level,
            // progress and rand used below.
            StorageProperty.ObjectiveDetail od = Reference.storage.objectives.FirstOrDefault(p => p.id == activeObjectiveDetail.id);

            float requireCount = od.GetRequireCountMax(activeObjectiveDetail.level);
            float requireCountOffset = od.GetRequireCountMaxOffset(activeObjectiveDetail.level);


            Transform goal = _trObjective.Find("Goal");

            // Copy ico.
            goal.Find("ColIcon/Image").GetComponent<Image>().sprite = Reference.sprites.GetSprite(od.ico);

            // Copy text.
            string description = string.Empty;
            // viewType decides which values go into the localized format string. Every number is
            // floored, so a target of 12.7 is shown as 12. A view type not listed here leaves the
            // description empty.
            switch (od.viewType)
            {
                case StorageProperty.ObjectiveDetail.ViewType.EMPTY:
                    description = Localization.Get(od.description);
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.ONE_NUMERIC:
                    description = Localization.Get(od.description, Mathf.FloorToInt(requireCount));
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.TWO_NUMERIC:
                    description = Localization.Get(od.description, Mathf.FloorToInt(requireCount), Mathf.FloorToInt(requireCountOffset));
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.ONE_NUMERIC_ONE_LOC_STRING:
                    description = Localization.Get(od.description, Mathf.FloorToInt(requireCount),
                                                                   Localization.Get(od.GetBasedOnRandomVarriants(activeObjectiveDetail.rand)));
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.ONE_SYS_ONE_NUMERIC:
                    description = Localization.Get(od.description, Mathf.FloorToInt(requireCountOffset));
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.ONE_LOC_STRING:
                    description = Localization.Get(od.description, 
                                                                   (object)Localization.Get(od.GetBasedOnRandomVarriants(activeObjectiveDetail.rand)));
                    break;
                case StorageProperty.ObjectiveDetail.ViewType.ONE_LOC_STRING_ONE_NUMERIC:
                    description = Localization.Get(od.description, 
                                                                   Localization.Get(od.GetBasedOnRandomVarriants(activeObjectiveDetail.rand)),
                                                                   Mathf.FloorToInt(requireCount));
                    break;


            }
            goal.Find("ColText/Text").GetComponent<Text>().text = description;

            // Copy progress.
            bool isReady = activeObjectiveDetail.progress >= requireCount;
            int reward = od.GetReward(activeObjectiveDetail.level);

            Transform rewardButton = goal.Find("ColStatus/PanelDone/RewardButton");
            // Only one status view shows: the progress panel while not ready; once ready, the
            // completed panel on a normal open and the reward button only when opened with
            // isFinishGame, so rewards can be claimed only from the end-of-game screen.
            goal.Find("ColStatus/PanelProgress").gameObject.SetActive(isReady == false);
            goal.Find("ColStatus/PanelDone/PanelCompleted").gameObject.SetActive(_isFinishGame == false && isReady == true);
            rewardButton.gameObject.SetActive(_isFinishGame == true && isReady == true);

            Button btnReward = rewardButton.GetComponent<Button>();
            btnReward.onClick.AddListener(_Button_Click_Event);
            // The lambda captures this row's button and reward, so each row pays its own amount.
            btnReward.onClick.AddListener(() => { _RewardButton_Click_Event(btnReward, reward); });
            btnReward.interactable = true;

            if (isReady == true)
            {
                goal.Find("ColStatus/PanelDone/RewardButton/LabelBiomass").GetComponent<Text>().text = reward.ToString();
            }
            else
            {
                // For phased objectives the text is the floored progress, capped at the target,
                // over the rounded target: progress 3.6 with target 10 gives "3 / 10" and a fill
                // of 0.36. Non-phased objectives show "0 / 1" and an empty bar until done.
                goal.Find("ColStatus/PanelProgress/Text").GetComponent<Text>().text = od.isPhased ? Mathf.FloorToInt(Mathf.Clamp(activeObjectiveDetail.progress, float.MinValue, requireCount)) + " / " + Mathf.RoundToInt(requireCount) : "0 / 1";
                goal.Find("ColStatus/PanelProgress/Slider/Fill Area/Fill").GetComponent<Image>().fillAmount = od.isPhased ? activeObjectiveDetail.progress / requireCount : 0;
            }
        }
        else
        {
            // Rows without a current objective are hidden rather than left showing template
            // content.
            _trObjective.gameObject.SetActive(false);
        }
    }
    #endregion ### Objectives ###

    #region ### Handlers ###

    /// <summary>
    /// Disabling the button after paying keeps the same row from being claimed twice while the
    /// screen stays open; the new biomass total is saved at once.
    /// </summary>
    private void _RewardButton_Click_Event(Button button, int reward)
    {
        PopupMessagesManager.Create("RewardMessage", reward);
        button.interactable = false;
        Reference.storage.biomassa += reward;
        Reference.storage.Save();
    }

    private void _CancelButton_Click_Event()
    {
        _Hide();
    }

    private void _Button_Click_Event()
    {
        GUIManager.PlaySound("GUI_ButtonClick");
    }

    private void _CloseButton_Click_Event()
    {
        _Hide();
    }

    #endregion ### Handlers ###

    /// <summary>
    /// A close asked for while an animation still runs starts once it has ended.
    /// </summary>
    private void _Hide()
    {
        if (_isHide == false)
        {
            _isHide = true;
            StartCoroutine(_Close());
        }
    }

    private IEnumerator _Close()
    {
        // The first wait lets a show animation that is still running finish before MoveOut starts.
        while (IsAnimating(this._anims) == true)
        {
            yield return null;
        }
        GUIManager.PlaySoundNotChannel("GUI_" + this.name + "_Hide");
        GUIAnimSystem.Instance.MoveOut(_guiContainer.transform, true);
        while (IsAnimating(this._anims) == true)
        {
            yield return null;
        }
        // The page is deactivated only after the move-out has finished.
        Reference.gui.DeactivatePage(this.name);
        // The state goes back to the caller only if that page is still active; otherwise it stays
        // as it is.
        if ((string.IsNullOrEmpty(_screenCall) == false) && (Reference.gui.IsActivatePage(_screenCall) == true))
        {
            Reference.gui.state = _screenCall;
        }
        yield break;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(_guiContainer);
        // Clearing the static lets the next OnAwake build a fresh container without destroying
        // anything.
        _guiContainer = null;
        Destroy(_eventSystem);
    }
}
