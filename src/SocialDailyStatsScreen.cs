/*
 * Shows a seven-day chart comparing the player's daily score with that day's top score, and lets
 * the player claim one reward per day. Score lists and the server date arrive through storage
 * events into fields. Update waits until the page animations stop and all three have arrived, then
 * merges them by day into columns, caches the columns in a static field and fills the rows. Later
 * openings reuse that cache without fetching again. Closing plays the hide animation in a
 * coroutine and deactivates the page once every animation has stopped.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using ZenmeNix;
using ZenmeNix.Loaders;
using ZenmeNix.VirtualButtonAnalog;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;


public class SocialDailyStatsScreen : PageGUI
{
	/// <summary>
	/// Static, so OnAwake destroys the container left by an earlier instance before creating a new
	/// one.
	/// </summary>
	static GameObject _guiContainer;
	GameObject _eventSystem;
	GEAnim[] _anims;
	/// <summary>
	/// Set once the rows have been filled for this instance; after that, Update does no more
	/// merging or filling.
	/// </summary>
	bool _isFill;

	/// <summary>
	/// Written by the storage event handlers and read by Update; null means that list has not
	/// arrived yet.
	/// </summary>
	volatile DataDetail[] _otherRecords;
	volatile DataDetail[] _myRecords;
	DateTime? _serverDateTime;

	/// <summary>
	/// Shared by all instances; while it is non-null, OnStart skips the fetches and Update fills
	/// straight from it.
	/// </summary>
	static ColumnDataDetail[] _dataColumnes;

	SocialDailyStatsManager _guiManager;
	GameObject _loadingIndicator;

	int _DAY_COUNT = 7;

	protected override void OnAwake()
	{
		base.OnAwake ();

		_eventSystem = ZenmeNix.Helpers.InstantiateFromResources ("EventSystem", "UGUI");

		if (_guiContainer != null) {
			Destroy (_guiContainer);
		}

		_guiContainer = ZenmeNix.Helpers.InstantiateFromResources ("GUI_Social_DailyStats", "UGUI");
		_guiManager = _guiContainer.GetComponent<SocialDailyStatsManager> ();
		_guiManager.closeButton.onClick.AddListener (_CloseButtonClick);
		_anims = _guiContainer.transform.Find ("Container").GetComponentsInChildren<GEAnim> ();
		_loadingIndicator = _guiManager.loadingIndicator.gameObject;
	}

	protected void OnStart() {
		if (_dataColumnes == null) {
			// Asks for one more day than is displayed, so 8 entries when the count is 7.
			SocialStorage.Instance.FetchLatestDailyTopScores (_DAY_COUNT + 1);
			SocialStorage.Instance.FetchLatestDailyUserScores (_DAY_COUNT + 1);
			SocialStorage.Instance.FetchServerDate ();
		}

		GUIAnimSystem.Instance.m_AutoAnimation = false;
		GUIAnimSystem.Instance.MoveIn (_guiContainer.transform.Find ("Container"), false);
	}

	private void OnEnable()
	{
		SocialStorage.LatestDailyTopScoresRecievedEvent += _HandleLatestDailyTopScoresRecievedEvent;
		SocialStorage.LatestDailyUserScoresReceivedEvent += _HandleLatestDailyUserScoresReceivedEvent;
		SocialStorage.ServerDateReceivedEvent += _HandleServerDateReceivedEvent;

		SocialDailyStatsManager.SocialDailyStatsInAnimStartedEvent += _SocialDailyStatsInAnimStarted;
		SocialDailyStatsManager.SocialDailyStatsInAnimFinishedEvent += _SocialDailyStatsInAnimFinished;
		SocialDailyStatsManager.SocialDailyStatsOutAnimStartedEvent += _SocialDailyStatsOutAnimStarted;
		SocialDailyStatsManager.SocialDailyStatsOutAnimFinishedEvent += _SocialDailyStatsOutAnimFinished;
	}

	private void OnDisable()
	{
		SocialStorage.LatestDailyTopScoresRecievedEvent -= _HandleLatestDailyTopScoresRecievedEvent;
		SocialStorage.LatestDailyUserScoresReceivedEvent -= _HandleLatestDailyUserScoresReceivedEvent;
		SocialStorage.ServerDateReceivedEvent -= _HandleServerDateReceivedEvent;

		SocialDailyStatsManager.SocialDailyStatsInAnimStartedEvent -= _SocialDailyStatsInAnimStarted;
		SocialDailyStatsManager.SocialDailyStatsInAnimFinishedEvent -= _SocialDailyStatsInAnimFinished;
		SocialDailyStatsManager.SocialDailyStatsOutAnimStartedEvent -= _SocialDailyStatsOutAnimStarted;
		SocialDailyStatsManager.SocialDailyStatsOutAnimFinishedEvent -= _SocialDailyStatsOutAnimFinished;
	}

	void Update()
	{
		// Uses the same close path as the close button.
		if (isPageCanBeClosed) {
			_CloseButtonClick ();
		}

		if (!_isFill)
		{
			// Filling waits until every animation on the container has stopped.
			if (!_anims.Any (x => x.IsAnimating()))
			{
				if (_dataColumnes == null) {
					if (_myRecords != null && _otherRecords != null && _serverDateTime != null) {
						_isFill = true;

						// The handler has already moved this back one day. For example, a received
						// server time of 10 March 14:00 gives 9 March 14:00, so records from 9
						// March 00:00 are kept and those from 10 March are dropped.
						var serverDateTime = _serverDateTime.Value;
						var datas = new List<ColumnDataDetail> ();
						foreach (var data in _myRecords) {
							if (data.time.Ticks < serverDateTime.Ticks) {
								datas.Add (new ColumnDataDetail () { time = data.time, my = data.score, other = 0 });
							}
						}

						foreach (var data in _otherRecords) {
							if (data.time.Ticks < serverDateTime.Ticks) {
								// Matches by day of month only. First returns the earliest column
								// added for that day, and its top score is overwritten.
								if (datas.Any (p => p.time.Day == data.time.Day)) {
									datas.First (p => p.time.Day == data.time.Day).other = data.score;
								} else {
									datas.Add (new ColumnDataDetail () { time = data.time, my = 0, other = data.score });
								}
							}
						}

						// Adds a zero column for each of the 7 days ending at the cutoff (9, 8,
						// ... 3 March) that is still missing. This makes the list hold at least 7
						// entries, so the Skip below never gets a negative count.
						for (int i = 0; i < _DAY_COUNT; i++) {
							if (!datas.Any(p => p.time.Day ==serverDateTime.AddDays(-i).Day)) {
								datas.Add (new ColumnDataDetail () { time = serverDateTime.AddDays(-i), my = 0, other = 0 });
							}
						}

						_myRecords = null;
						_otherRecords = null;
						// Sorts oldest first and keeps the last 7. For example, 9 columns skip 2,
						// which leaves the cutoff day last.
						_dataColumnes = datas.OrderBy(p => p.time.Ticks).Skip (datas.Count - _DAY_COUNT).ToArray();
						_FillContent (_dataColumnes);
					}
				} else {
					_isFill = true;
					_FillContent (_dataColumnes);
				}
			}
		}
	}

	/// <summary>
	/// Hides the rows and shows the loading indicator until _FillContent receives data.
	/// </summary>
	private void _SocialDailyStatsInAnimStarted()
	{
		// Pixel-perfect stays off while the container moves and is turned back on when the
		// in-animation finishes.
		_guiManager.GetComponent <Canvas>().pixelPerfect = false;
		_loadingIndicator.SetActive (true);
		_FillContent (null);
		_RefreshElement ();
	}

	private void _SocialDailyStatsInAnimFinished()
	{
		_guiManager.GetComponent <Canvas>().pixelPerfect = true;
	}

	private void _SocialDailyStatsOutAnimStarted()
	{
		_guiManager.GetComponent <Canvas>().pixelPerfect = false;
		_FillContent (null);
	}

	private void _SocialDailyStatsOutAnimFinished()
	{

	}

	private void _HandleServerDateReceivedEvent(DateTime date)
	{
		// Moving back a day makes the newest column yesterday, which _FillContent labels as such.
		_serverDateTime = date.AddDays (-1);
	}

	private void _HandleLatestDailyUserScoresReceivedEvent(IList<Parse.ParseObject> data)
	{
		// Reads the "date" and "value" fields of each Parse object.
		_myRecords = data.Select (p => new DataDetail () { 
			time = p.Get<DateTime> ("date"), 
			score = p.Get<int> ("value"), 
			isMine = true 
		}).ToArray();
	}

	private void _HandleLatestDailyTopScoresRecievedEvent(IList<Parse.ParseObject> data)
	{
		_otherRecords = data.Select (p => new DataDetail () { 
			time = p.Get<DateTime> ("date"), 
			score = p.Get<int> ("value"), 
			isMine = false 
		}).ToArray();
	}

	private void _RefreshElement()
	{
		var collected = _guiContainer.transform.Find ("Container/Container/TableBodyScroll/Row Bonuses/Collected/Panel/CollectedAwards").GetComponent <Text>();
		collected.text = "x " + Reference.storage.collectedDailyStatsTopBonus;
	}

	void _FillContent(ColumnDataDetail[] data)
	{
		// Children are ordered by their numeric names so that child i shows column i; int.Parse
		// throws on a name that is not a number.
		var rowStatsContainers = _guiManager.rowStatsContainer.GetChilds ().OrderBy (p => int.Parse (p.gameObject.name)).ToArray();
		var rowRewardsContainers = _guiManager.rowRewardsContainer.GetChilds ().OrderBy (p => int.Parse (p.gameObject.name)).ToArray();


		if (data == null) {
			_guiManager.rowLegendContainer.gameObject.SetActive (false);
			_guiManager.rowStatsContainer.gameObject.SetActive (false);
			_guiManager.rowRewardsContainer.gameObject.SetActive (false);
		} else {
			_guiManager.rowLegendContainer.gameObject.SetActive (true);
			_guiManager.rowStatsContainer.gameObject.SetActive (true);
			_guiManager.rowRewardsContainer.gameObject.SetActive (true);

			// Clamping to at least 1 avoids dividing by zero when every score is 0.
			var max = Mathf.Clamp(data.Max (p => Mathf.Max(p.my, p.other)), 1, int.MaxValue - 1);
			// The largest score fills 87% of its slider. For example, with max 200, a score of 100
			// gives 0.435.
			var limit = .87f;
			for (int i = 0; i < data.Length; i++) {
				rowStatsContainers [i].Find ("SliderYou").GetComponent <Slider>().value = data [i].my / (float)max * limit;
				rowStatsContainers [i].Find ("SliderLeader").GetComponent <Slider>().value = data [i].other / (float)max * limit;
				rowStatsContainers [i].Find ("SliderLeader/Fill Area/Fill/Value").GetComponent <Text>().text = data [i].other.ToString ();
				rowStatsContainers [i].Find ("SliderYou/Fill Area/Fill/Value").GetComponent <Text>().text = data [i].my.ToString ();

				var time = data [i].time;
				string dateValue;
				// Only the last column, index 6, gets the localized "yesterday" label; the others
				// show dd/MM.
				if (i == _DAY_COUNT - 1) {
					dateValue = Localization.Get ("yesterdayLabel");
				} else {
					dateValue = data [i].time.ToString ("dd/MM");
				}

				rowStatsContainers [i].Find ("DateText").GetComponent <Text>().text = dateValue;

				// Ratio of the player's score to the top score, with the top score floored at 1.
				// For example, 150/100 gives 1.5, and 50/0 gives 50. A score of 0 gives 0 and
				// hides the reward button.
				var factor = data [i].my / (float)Mathf.Clamp(data [i].other, 1, float.MaxValue);

				if (factor <= 0) {
					rowRewardsContainers [i].Find ("RewardButton").gameObject.SetActive (false);
				} else {
					var reward = 0;
					// Walks the bonus table from its last entry backwards and takes the reward of
					// the first entry whose factor the ratio reaches; if none is reached, the
					// reward stays 0.
					foreach (var rewardDetail in Reference.storage.dailyStatsBonus.AsEnumerable().Reverse()) {
						if (factor >= rewardDetail.factor) {
							reward = rewardDetail.reward;
							break;
						}
					}

					var isTakedBounus = SocialStorage.Instance.IsGetDailyStatsBonus (time);
					// Fixed to false, so the label is shown, the leader image is hidden and a
					// click never increments the top-bonus counter.
					var isRecord = false;

					var showReward = !isRecord;

					rowRewardsContainers [i].Find ("RewardButton/LabelBiomass").GetComponent <Text>().text = reward.ToString();
					rowRewardsContainers [i].Find ("RewardButton/LabelBiomass").gameObject.SetActive (showReward);
					rowRewardsContainers [i].Find ("RewardButton/LeaderRewardImage").gameObject.SetActive (isRecord);

					var rewardButton = rowRewardsContainers [i].Find ("RewardButton").GetComponent <Button>();

					// Clickable only while the bonus for this date has not been claimed.
					rewardButton.interactable = !isTakedBounus && (showReward || isRecord);

					// The rows are filled again on every opening, so old listeners are cleared
					// first to keep clicks from stacking. The lambda captures this iteration's
					// time and reward.
					rewardButton.onClick.RemoveAllListeners ();
					rewardButton.onClick.AddListener (() => {
						_RewardBonusButtonClick (rewardButton, time, isRecord, reward);
					});
				}
			}

			_loadingIndicator.SetActive (false);
		}
	}

	/// <summary>
	/// Grants the reward and records the date as claimed, then saves, so the button stays disabled
	/// when the rows are filled again.
	/// </summary>
	void _RewardBonusButtonClick(Button button, DateTime time, bool isRecord, int reward)
	{
		GUIManager.PlaySound ("GUI_ButtonClick", AudioOption.NONE);
		PopupMessagesManager.Create ("RewardMessage", reward);
		button.interactable = false;
		Reference.storage.biomassa += reward;

		if (isRecord) {
			Reference.storage.collectedDailyStatsTopBonus++;
		}

		SocialStorage.Instance.SetGetDailyStatsBonus (time);
		Reference.storage.Save ();
		_RefreshElement ();
	}

	IEnumerator _Close()
	{
		GUIManager.PlaySoundNotChannel ("GUI_" + name + "_Hide", AudioOption.NONE);
		GUIAnimSystem.Instance.MoveOut (_guiContainer.transform.Find ("Container"), false);
		// Polls once per frame until the move-out animation has finished.
		while(_anims.Any (x => x.IsAnimating())) { yield return null; }
		Reference.gui.DeactivatePage (name);
	}

	void _CloseButtonClick()
	{
		GUIManager.PlaySound ("GUI_ButtonClick", AudioOption.NONE);

		// Clicks made while animating are ignored, so at most one close coroutine starts from
		// here.
		if (!_anims.Any(x => x.IsAnimating ())) {
			StartCoroutine (_Close ());
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		// Clearing the static reference stops a later OnAwake from destroying an object that is
		// already gone.
		if (_guiContainer != null) {
			Destroy (_guiContainer);
			_guiContainer = null;
		}
		Destroy (_eventSystem);
	}

	/// <summary>
	/// A class rather than a struct, so the value returned by First during merging can be changed
	/// in place.
	/// </summary>
	private class ColumnDataDetail
	{
		public DateTime time;
		public int my;
		public int other;
	}

	/// <summary>
	/// One raw score record as read from a Parse object.
	/// </summary>
	private struct DataDetail
	{
		public DateTime time;
		public int score;
		public bool isMine;
	}
}
