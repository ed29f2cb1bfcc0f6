/*
 * Keeps the player's social state in one persistent Unity component: leaderboard scores and
 * profiles loaded through the Unity social API, small settings kept in ObscuredPrefs, and Parse
 * cloud functions for daily scores, dates and invitations. A leaderboard load runs
 * LoadLeaderboard, then _OnScoresComplete, then LoadUserProfile, then _OnUsersProfileComplete,
 * which fills cachedTopUsers and answers the caller. Meanwhile Update counts down a per-callback
 * timeout and can answer from the previous cache. Each Parse continuation moves to the game thread
 * through PlayGamesHelperObject before it sends a GameEvent message and raises the matching static
 * event. A received daily bonus date is buffered by OnDailyBonusDateReceived and applied in the
 * next Update.
 */
using Parse;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenmeNix;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;


public class SocialStorage : MonoBehaviour {

    /// <summary>
    /// One row of the race list built by PopulateCachedLeaderboard; isChaser is true when the
    /// current run's distance already beats this score.
    /// </summary>
    public class CachedLeaderboardEntry {
        public IUserProfile user;
        public IScore score;
        public bool isChaser;    

        public CachedLeaderboardEntry(IUserProfile user, IScore score, bool isChaser = false) {
            this.user = user;
            this.score = score;
            this.isChaser = isChaser;
        }
    }

    /// <summary>
    /// A profile paired with its score, handed to LoadLeaderboard callbacks in descending score
    /// order.
    /// </summary>
    public class CachedUserEntry {
        public IUserProfile user;
        public IScore score;

        public CachedUserEntry(IUserProfile user, IScore score) {
            this.user = user;
            this.score = score;
        }
    }

    /// <summary>
    /// One pending LoadLeaderboard request: time is the remaining seconds, counted down in Update,
    /// and isCanReturnCache is set only when a positive timeout was given.
    /// </summary>
    public class TimeOutWatcherDetail {
        public Action<List<CachedUserEntry>, bool> callback;
        public float time;
        public bool isCanReturnCache;

        public TimeOutWatcherDetail(Action<List<CachedUserEntry>, bool> callback, float time, bool isCanReturnCache) {
            this.callback = callback;
            this.time = time;
            this.isCanReturnCache = isCanReturnCache;
        }
    }

    [Serializable]
    public class ParseResponse {
        public int code;
        public string message;
        public object data;
    }

    /// <summary>
    /// Raised on the game thread after fetchLatestDailyTopScores succeeds, with the same list that
    /// goes out as a GameEvent message.
    /// </summary>
    public static event Action<IList<ParseObject>> LatestDailyTopScoresRecievedEvent;

    public static event Action<IList<ParseObject>> LatestDailyUserScoresReceivedEvent;

    /// <summary>
    /// SocialStorage subscribes to this itself while enabled, so a received date becomes the stored
    /// DailyBonusDate on the next Update.
    /// </summary>
    public static event Action<DateTime> DailyBonusDateReceivedEvent;

    public static event Action<DateTime> ServerDateReceivedEvent;

    public static event Action<IList<ParseObject>> TodaysTopScoresReceivedEvent;

    public static event Action<string[]> InvitationsReportedEvent;

    public static event Action<ParseResponse> InvitationAcceptedEvent;

    /// <summary>
    /// Set by Update when a received bonus date differs from the stored one; nothing in this class
    /// resets it.
    /// </summary>
    public bool isRequireShowSocialDailyStatsScreen = false;
    /// <summary>
    /// Raw scores from the last PopulateCachedLeaderboard(IScore[]) call, walked in stored order by
    /// SessionUserRank; null after ClearScoresData.
    /// </summary>
    private IScore[] cachedTopScores;
    /// <summary>
    /// Kept sorted by rank ascending; GetNearestRaceLeader and GetNearestRaceChaser depend on that
    /// order.
    /// </summary>
    private List<CachedLeaderboardEntry> cachedLeaderboard;
    /// <summary>
    /// Last result of the LoadLeaderboard chain, kept so that requests which time out can still be
    /// answered.
    /// </summary>
    private List<CachedUserEntry> cachedTopUsers;
    /// <summary>
    /// Pending LoadLeaderboard callbacks. Both the completion path and the timeout path remove a
    /// callback before answering it, so each callback is answered at most once.
    /// </summary>
    private List<TimeOutWatcherDetail> cachedTopUsersTimeOutWatcher = new List<TimeOutWatcherDetail>();
    private static SocialStorage instance;
    private bool dailyBonusDateReceived;
    private DateTime tmpDailyBonusDate;
    /// <summary>
    /// Profiles whose image poll is running, so LoadUserImage does not start a second poll for the
    /// same profile.
    /// </summary>
    private List<IUserProfile> imageLoadingMarker = new List<IUserProfile>();

    /// <summary>
    /// On first access, builds the component through Helpers.CreateGameObject and marks it
    /// DontDestroyOnLoad so it survives scene changes.
    /// </summary>
    public static SocialStorage Instance {
        get {
            if (instance == null) {
                instance = Helpers.CreateGameObject("SocialStorage", typeof(SocialStorage)).GetComponent<SocialStorage>();
                DontDestroyOnLoad(instance);
            }
            return instance;
        }
    }

    private string LogPrefix {
        get { return "[SocialStorage] "; }
    }

    /// <summary>
    /// Kept in ObscuredPrefs as a long count of seconds from SecondsSinceUnixEpoch; an unset key
    /// reads as 0 before ToDateTime converts it.
    /// </summary>
    public DateTime DailyBonusDate {
        get { return ObscuredPrefs.GetLong("Social/dailyBonusDate", 0).ToDateTime(); }
        private set { ObscuredPrefs.SetLong("Social/dailyBonusDate", value.SecondsSinceUnixEpoch()); }
    }

    public int AuthAttempts {
        get { return ObscuredPrefs.GetInt("Social/authAttempts", 0); }
        set { ObscuredPrefs.SetInt("Social/authAttempts", value); }
    }

    public int InvitationsReported {
        get { return ObscuredPrefs.GetInt("Social/invitationsReported", 0); }
        set { ObscuredPrefs.SetInt("Social/invitationsReported", value); }
    }

    public IScore UserScore { get; set; }

    /// <summary>
    /// Uses a localized nickname when the social plugin is not initialized.
    /// </summary>
    public string UserName {
        get {
            return SocialPlugin.Init
                ? Social.Active.localUser.userName
                : Localization.Get("nickname", Reference.storage.tryGame);

        }
    }

    public string UserId {
        get { return SocialPlugin.Init ? Social.Active.localUser.id : null; }
    }

    /// <summary>
    /// Reading this property can start the image poll as a side effect; the returned texture can be
    /// null until the platform has filled it.
    /// </summary>
    public Texture2D UserImage {
        get {
            LoadUserImage(Social.localUser);
            return Social.localUser.image;
        }
    }

    /// <summary>
    /// True only when a leader exists and the current distance strictly exceeds that leader's
    /// score; GetNearestRaceLeader is evaluated twice.
    /// </summary>
    public bool ClosestLeaderOutpaced {
        get { return SocialPlugin.Init
            && GetNearestRaceLeader() != null
            && Reference.storage.distance > GetNearestRaceLeader().score.value; }
    }

    /// <summary>
    /// Returns the rank of the first cached score the distance strictly beats. Example: 500 (rank
    /// 1), 300 (rank 2) and 100 (rank 3) with distance 350 gives 2. Zero means no rank is known.
    /// </summary>
    public int SessionUserRank {
        get {
            if(SocialPlugin.Init && cachedTopScores != null && cachedTopScores.Length > 0) {
                var distance = Reference.storage.distance;
                // Every cached score is compared. With 3 scores, if the distance beats none of
                // them, the result is 4, one past the list.
                for(var i = 0; i < cachedTopScores.Length; i++) {
                    if(distance > cachedTopScores[i].value) {
                        return cachedTopScores[i].rank;
                    }
                }
                return cachedTopScores.Length + 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// A session rank of 0 means unknown and is excluded; maxTopScores is an inclusive upper limit.
    /// </summary>
    public bool IsSessionUserRankInsideTop {
        get {
            return Reference.storage != null
                && SessionUserRank > 0
                && SessionUserRank <= Reference.storage.maxTopScores;
        }
    }

    /// <summary>
    /// Uses the stored UserScore rank, not the distance of the current session.
    /// </summary>
    public bool IsUserRankInsideTop {
        get {
            return Reference.storage != null
                && UserScore != null
                && UserScore.rank <= Reference.storage.maxTopScores;
        }
    }

    /// <summary>
    /// Starts a poll only when the plugin is initialized, the profile has no image yet, and no poll
    /// is running for it.
    /// </summary>
    public void LoadUserImage(IUserProfile user) {
        if(SocialPlugin.Init && user.image == null && !imageLoadingMarker.Contains(user)) {
            StartCoroutine(LoadUserImageCoroutine(user));
        }
    }

    /// <summary>
    /// Requests daily public top scores, then their profiles, and registers the callback as
    /// pending. Passing the same delegate again while it is pending throws. A positive timeOut lets
    /// Update answer early from the old cache with false; the network path answers with true.
    /// </summary>
    public void LoadLeaderboard(Action<List<CachedUserEntry>, bool> callback, int count, float timeOut = -1f) {
        if(!cachedTopUsersTimeOutWatcher.Any(p => p.callback == callback)) {
            SocialPlugin.Instance.LoadTopScores("YOUR_LEADERBOARD_ID", LeaderboardCollection.Public, LeaderboardTimeSpan.Daily, count, p => _OnScoresComplete(p, callback));
            cachedTopUsersTimeOutWatcher.Add(new TimeOutWatcherDetail(callback, timeOut, timeOut > 0));
        } else {
            throw new Exception("[SocialStorage] This callback already used");
        }
    }

    /// <summary>
    /// Resolves the profiles for every returned score before any entries are built.
    /// </summary>
    void _OnScoresComplete(IScore[] scores, Action<List<CachedUserEntry>, bool> callback) {
        Instance.LoadUserProfile(scores, users => { _OnUsersProfileComplete(scores, users ,callback); });
    }

    /// <summary>
    /// Builds cachedTopUsers in descending score order: OrderBy ascending then Reverse turns 10,
    /// 40, 25 into 40, 25, 10. ToDictionary throws on duplicate profile ids, and the indexer throws
    /// if a score's userID has no loaded profile. The cache is replaced even when the callback has
    /// already timed out, so later timeouts get the newer list.
    /// </summary>
    void _OnUsersProfileComplete(IScore[] scores, IUserProfile[] users, Action<List<CachedUserEntry>, bool> callback) {
        var usersMap = users.ToDictionary(p => p.id);
        var sortedScores = scores.OrderBy(p => p.value).Reverse().ToArray();

        cachedTopUsers = new List<CachedUserEntry>();

        foreach(var score in sortedScores) {
            cachedTopUsers.Add(new CachedUserEntry(usersMap[score.userID], score));
        }

        // Only a callback that is still pending is answered; one already answered or dropped by
        // the timeout path is skipped.
        if(cachedTopUsersTimeOutWatcher.Any(p => p.callback == callback)) {
            cachedTopUsersTimeOutWatcher.RemoveAll(p => p.callback == callback);
            callback(cachedTopUsers, true);
        }
    }

    /// <summary>
    /// Polls up to 10 times, one second apart, for the platform to fill user.image; on success a
    /// GPGS_USER_IMAGE_RECEIVED message carries the profile. The marker is removed both on success
    /// and when the attempts run out, so a later call can poll again.
    /// </summary>
    IEnumerator LoadUserImageCoroutine(IUserProfile user) {
        imageLoadingMarker.Add(user);
        int attempts = 10;
        float secondsPerAttempt = 1f;
        while(attempts > 0) {
            if(user.image != null) {
                imageLoadingMarker.Remove(user);
                Reference.mess.Send(GameEvent.GPGS_USER_IMAGE_RECEIVED, new MessageEvent(user));
                break;
            }
            attempts--;
            yield return StartCoroutine(Helpers.PauseForSeconds(secondsPerAttempt));
        }
        imageLoadingMarker.Remove(user);
    }

    /// <summary>
    /// Spacing filter over scores that arrive highest first. A score from another user is kept only
    /// if it is below the last kept value minus 20. Example: 1000, 990, 975, 960 keeps 1000
    /// (threshold 980), skips 990, keeps 975 (threshold 955) and skips 960. The local user's score
    /// is kept whatever its value.
    /// </summary>
    string[] GetFilteredUserIds(IScore[] scores) {
        int accuracyСleanRank = 20; // decrease leaderboard width
        long initialScore = Int64.MaxValue;
        var result = new List<string>();

        foreach (var score in scores) {
            if(Social.localUser.id == score.userID) {
                Debug.LogFormat(LogPrefix + "localUser added to filtered list");
                result.Add(score.userID);
            } else if(score.value < initialScore) {
                result.Add(score.userID);
                initialScore = score.value - accuracyСleanRank;
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Pairs each loaded profile with its score and drops profiles for which FindScoreByUserID
    /// returns null. Entries are then sorted by rank, and those the current distance beats are
    /// marked as chasers. Example: ranks 1 to 3 with 900, 600 and 300 and distance 500 mark only
    /// rank 3.
    /// </summary>
    void PopulateCachedLeaderboard(IUserProfile[] users, IScore[] scores) {
        if (cachedLeaderboard == null) {
            cachedLeaderboard = new List<CachedLeaderboardEntry>();
        } else {
            cachedLeaderboard.Clear();
        }
        foreach(var user in users) {
            var score = SocialPlugin.Instance.FindScoreByUserID(scores, user.id);
            if (score != null) cachedLeaderboard.Add(new CachedLeaderboardEntry(user, score));
        }
        
        cachedLeaderboard.Sort((x, y) => x.score.rank.CompareTo(y.score.rank));

        var distance = Reference.storage.distance;
        foreach(var entry in cachedLeaderboard) {
            entry.isChaser = distance > entry.score.value;
        }  

    }

    /// <summary>
    /// The full score array is kept for SessionUserRank, but profiles are loaded only for the
    /// filtered ids. With no ids, the existing cached leaderboard is left as it is.
    /// </summary>
    public void PopulateCachedLeaderboard(IScore[] scores) {
        cachedTopScores = scores;
        var filteredUsers = GetFilteredUserIds(scores);
        if (filteredUsers.Length > 0) {            
            Social.LoadUsers(filteredUsers, users => { PopulateCachedLeaderboard(users, scores); });
        }
    }

    /// <summary>
    /// Forwards every score's userID in order; duplicate ids are passed on as they are.
    /// </summary>
    public void LoadUserProfile(IScore[] scores, Action<IUserProfile[]> callback) {
        string[] userIds = scores.Select(p => p.userID).ToArray();
        LoadUserProfile(userIds, callback);
    }

    public void LoadUserProfile(string[] userIds, Action<IUserProfile[]> callback) {
        // With no ids, the callback is invoked at once with an empty array.
        if (userIds.Length > 0) {
            Social.LoadUsers(userIds, callback);
        } else {
            callback(new IUserProfile[0]);
        }
    }

    /// <summary>
    /// cachedTopUsers is not cleared, so LoadLeaderboard timeouts can still answer from it.
    /// </summary>
    public void ClearScoresData() {
        UserScore = null;
        cachedTopScores = null;
        if(cachedLeaderboard != null) {
            cachedLeaderboard.Clear();
        }
    }

    /// <summary>
    /// The cast throws if Social.localUser is not a PlayGamesLocalUser; stats are printed only when
    /// the status code is at or below Success.
    /// </summary>
    public void GetStats() {
        var playerGC = ((PlayGamesLocalUser)Social.localUser);
        playerGC.GetStats((rc, stats) => {
            Debug.Log("[SocialStorage] statusCode = " + (int)rc);
            if(rc <= CommonStatusCodes.Success) {
                Debug.Log("[SocialStorage] AvgSessionLength = " + stats.AvgSessonLength);
                Debug.Log("[SocialStorage] ChurnProbability = " + stats.ChurnProbability);
                Debug.Log("[SocialStorage] DaysSinceLastPlayed = " + stats.DaysSinceLastPlayed);
                Debug.Log("[SocialStorage] NumberOfPurchases = " + stats.NumberOfPurchases);
                Debug.Log("[SocialStorage] NumOfSessions = " + stats.NumberOfSessions);
                Debug.Log("[SocialStorage] SessPercentile = " + stats.SessPercentile);
                Debug.Log("[SocialStorage] SpendPercentile = " + stats.SpendPercentile);
            }
        });
    }

    /// <summary>
    /// Single throws when no entry matches or when more than one does.
    /// </summary>
    CachedLeaderboardEntry GetCachedLeaderboardEntryByID(string userID) {
        return cachedLeaderboard.Single(x => x.user.id == userID);
    }

    CachedLeaderboardEntry GetCachedLeaderboardEntryByRank(int rank) {
        return cachedLeaderboard.Single(x => x.score.rank == rank);
    }

    /// <summary>
    /// In rank order, the last non-chaser is the nearest score still ahead of the player. Example:
    /// 900 and 600 as non-chasers followed by 300 as a chaser gives 600.
    /// </summary>
    public CachedLeaderboardEntry GetNearestRaceLeader() {
        if (cachedLeaderboard != null && cachedLeaderboard.Count > 0) {
            return cachedLeaderboard.LastOrDefault(x => !x.isChaser);
        }
        return null;
    }

    /// <summary>
    /// The first chaser in rank order, the best score the distance already beats; null when there
    /// is none.
    /// </summary>
    public CachedLeaderboardEntry GetNearestRaceChaser() {
        if (cachedLeaderboard != null && cachedLeaderboard.Count > 0) {
            return cachedLeaderboard.FirstOrDefault(x => x.isChaser == true);
        }
        return null;
    }

    /// <summary>
    /// One flag per calendar day, keyed by the date formatted as day/month/year, so the time of day
    /// does not matter.
    /// </summary>
    public bool IsGetDailyStatsBonus(DateTime time) {
        return ObscuredPrefs.GetBool("dsb:"+time.ToString("dd/MM/yyyy"), false);
    }

    public void SetGetDailyStatsBonus(DateTime time) {
        ObscuredPrefs.SetBool("dsb:"+time.ToString("dd/MM/yyyy"), true);
    }

    /// <summary>
    /// On failure no message or event is sent. On success the listeners run on the game thread,
    /// because the continuation may run on another thread.
    /// </summary>
    public void FetchLatestDailyTopScores(int days) {
        var parameters = new Dictionary<string, object> { { "numberOfDays", days } };
        ParseCloud.CallFunctionAsync<IList<ParseObject>>("fetchLatestDailyTopScores", parameters).ContinueWith(t => {
            if(t.IsFaulted) {
                D.LogError(LogPrefix + "FetchLatestDailyTopScores, (っ˘▽˘)っ " + t.Exception);
            } else {
                PlayGamesHelperObject.RunOnGameThread(() => {
                    foreach(ParseObject obj in t.Result) {
                        D.LogFormat(LogPrefix + "FetchLatestDailyTopScores [{0}, {1}]", obj.Get<DateTime>("date"), obj.Get<int>("value"));
                    }
                    Reference.mess.Send(GameEvent.CC_LATEST_DAILY_TOP_SCORES_RECEIVED, new MessageEvent(t.Result));
                    if(LatestDailyTopScoresRecievedEvent != null) {
                        LatestDailyTopScoresRecievedEvent(t.Result);
                    }
                });
            }
        });
    }

    /// <summary>
    /// UserId is null when the plugin is not initialized, and that null is then sent as gpgsUserId.
    /// </summary>
    public void FetchLatestDailyUserScores(int days) {
        var parameters = new Dictionary<string, object> {
            { "numberOfDays", days },
            { "gpgsUserId", UserId }
        };
        ParseCloud.CallFunctionAsync<IList<ParseObject>>("fetchLatestDailyUserScores", parameters).ContinueWith(t => {
            if(t.IsFaulted) {
                D.LogError(LogPrefix + "FetchLatestDailyUserScores, (っ˘▽˘)っ " + t.Exception);
            } else {
                PlayGamesHelperObject.RunOnGameThread(() => {
                    foreach(ParseObject obj in t.Result) {
                        D.LogFormat(LogPrefix + "FetchLatestDailyUserScores [{0}, {1}]", obj.Get<DateTime>("date"), obj.Get<int>("value"));
                    }
                    Reference.mess.Send(GameEvent.CC_LATEST_DAILY_USER_SCORES_RECEIVED, new MessageEvent(t.Result));
                    if(LatestDailyUserScoresReceivedEvent != null) {
                        LatestDailyUserScoresReceivedEvent(t.Result);
                    }
                });
            }
        });
    }

    /// <summary>
    /// The result reaches OnDailyBonusDateReceived through DailyBonusDateReceivedEvent, and Update
    /// then compares it with the stored date.
    /// </summary>
    public void FetchDailyBonusDate(DateTime date) {
        var parameters = new Dictionary<string, object> { { "date", date } };
        ParseCloud.CallFunctionAsync<DateTime>("fetchDailyBonusDate", parameters).ContinueWith(t => {
            if(t.IsFaulted) {
                D.LogError(LogPrefix + "FetchDailyBonusDate, (っ˘▽˘)っ " + t.Exception);
            } else {
                PlayGamesHelperObject.RunOnGameThread(() => {
                    D.Log(LogPrefix + "FetchDailyBonusDate result = " + t.Result);
                        Reference.mess.Send(GameEvent.CC_DAILY_BONUS_DATE_RECEIVED, new MessageEvent(t.Result));
                    if(DailyBonusDateReceivedEvent != null) {
                        DailyBonusDateReceivedEvent(t.Result);
                    }
                
                });
            }
        });
    }

    /// <summary>
    /// Sends null parameters; a result goes out both as a GameEvent message and through
    /// ServerDateReceivedEvent.
    /// </summary>
    public void FetchServerDate() {
        ParseCloud.CallFunctionAsync<DateTime>("fetchServerDate", null).ContinueWith(t => {
            if(t.IsFaulted) {
                D.LogError($"{LogPrefix}FetchServerDate, (っ˘▽˘)っ {t.Exception}");
            } else {
                PlayGamesHelperObject.RunOnGameThread(() => {
                    D.Log($"{LogPrefix}FetchServerDate result = {t.Result}");
                    Reference.mess.Send(GameEvent.CC_SERVER_DATE_RECEIVED, new MessageEvent(t.Result));
                    if(ServerDateReceivedEvent != null) {
                        ServerDateReceivedEvent(t.Result);
                    }

                });
            }
        });
    }

    /// <summary>
    /// Sends an empty parameter set; each returned object is read for date, gpgsUserId and value in
    /// the loop below.
    /// </summary>
    public void FetchTodaysTopScores() {
        var parameters = new Dictionary<string, object>();
        ParseCloud.CallFunctionAsync<IList<ParseObject>>("fetchTodaysTopScores", parameters).ContinueWith(t => {
            if(t.IsFaulted) {
                D.LogError($"{LogPrefix}fetchTodaysTopScores, (っ˘▽˘)っ {t.Exception}");
            } else {
                PlayGamesHelperObject.RunOnGameThread(() => {
                    foreach(var obj in t.Result) {
                        D.LogFormat("{0}FetchTodaysTopScores [{1}, user: {2}, value: {3}]", LogPrefix, obj.Get<DateTime>("date"), obj.Get<string>("gpgsUserId"), obj.Get<int>("value"));
                    }
                    Reference.mess.Send(GameEvent.CC_TODAYS_TOP_SCORES_RECEIVED, new MessageEvent(t.Result));
                    if(TodaysTopScoresReceivedEvent != null) {
                        TodaysTopScoresReceivedEvent(t.Result);
                    }
                });
            }
        });
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so in the editor the call is made even without an
    /// initialized plugin, and gpgsUserId can then be null. The result and any failure are ignored.
    /// </summary>
    public void ReportDailyScore(int score) {
        if(SocialPlugin.Init && !string.IsNullOrEmpty(Social.Active.localUser.id) || Application.isEditor) {
            var parameters = new Dictionary<string, object> { { "value", score }, { "gpgsUserId", UserId } };
            ParseCloud.CallFunctionAsync<string>("reportDailyScore", parameters).ContinueWith(t => { });
        }
    }

    /// <summary>
    /// Uses the same guard as ReportDailyScore; the message and the event carry the ids passed in,
    /// not the server reply.
    /// </summary>
    public void ReportInvitations(string[] ids) {
        if(SocialPlugin.Init && !string.IsNullOrEmpty(Social.Active.localUser.id) || Application.isEditor) {
            var parameters = new Dictionary<string, object>() {
                { "ids", ids },
                { "gpgsSenderId", UserId }
            };
            ParseCloud.CallFunctionAsync<string>("reportInvitations", parameters).ContinueWith(t => {
                if(t.IsFaulted) {
                    D.LogError($"{LogPrefix}ReportInvitations, (っ˘▽˘)っ {t.Exception}");
                } else {
                    PlayGamesHelperObject.RunOnGameThread(() => {
                        D.Log($"{LogPrefix}ReportInvitations result: {t.Result}");
                        Reference.mess.Send(GameEvent.CC_INVITATIONS_REPORTED, new MessageEvent(ids));
                        if(InvitationsReportedEvent != null) {
                            InvitationsReportedEvent(ids);
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// On the game thread, the reply string is parsed as JSON into ParseResponse before the message
    /// and event carry it.
    /// </summary>
    public void ReportInvitationAcceptance(string invitationId) {
        if(SocialPlugin.Init && !string.IsNullOrEmpty(Social.Active.localUser.id) || Application.isEditor) {
            var parameters = new Dictionary<string, object>() {
                { "id", invitationId },
                { "gpgsRecipientId", UserId }
            };
            ParseCloud.CallFunctionAsync<string>("reportInvitationAcceptance", parameters).ContinueWith(t => {
                if(t.IsFaulted) {
                    D.LogError($"{LogPrefix}ReportInvitationAcceptance, (っ˘▽˘)っ {t.Exception}");
                } else {
                    PlayGamesHelperObject.RunOnGameThread(() => {
                        D.Log($"{LogPrefix}ReportInvitationAcceptance result: {t.Result}");
                        var response = JsonUtility.FromJson<ParseResponse>(t.Result);
                        Reference.mess.Send(GameEvent.CC_INVITATION_ACCEPTED, new MessageEvent(response));
                        if(InvitationAcceptedEvent != null) {
                            InvitationAcceptedEvent(response);
                        }
                    });
                }
            });
        }
    }

    /// <summary>
    /// Uses the same guard; the reply goes no further than the game-thread callback, and no message
    /// or event is sent.
    /// </summary>
    public void FetchInvitations() {
        if(SocialPlugin.Init && !string.IsNullOrEmpty(Social.Active.localUser.id) || Application.isEditor) {
            var parameters = new Dictionary<string, object>() {
                { "gpgsSenderId", UserId }
            };
            ParseCloud.CallFunctionAsync<string>("fetchInvitations", parameters).ContinueWith(t => {
                if(t.IsFaulted) {
                    D.LogError($"{LogPrefix}FetchInvitations, (っ˘▽˘)っ {t.Exception}");
                } else {
                    PlayGamesHelperObject.RunOnGameThread(() => {
                        D.Log($"{LogPrefix}FetchInvitations result: {t.Result}");
                    });
                }
            });
        }
    }


    /// <summary>
    /// Creates the helper object that runs the callbacks the Parse continuations queue with
    /// RunOnGameThread.
    /// </summary>
    void Awake() {
        D.Log(LogPrefix + "instantiated");
        PlayGamesHelperObject.CreateObject();
    }
	
    /// <summary>
    /// Applies a buffered bonus date: a different date is saved and flags the stats screen, while
    /// an equal date only clears the buffer flag.
    /// </summary>
    void Update() {
        if(dailyBonusDateReceived) {
            if(!tmpDailyBonusDate.Equals(DailyBonusDate)) {
                isRequireShowSocialDailyStatsScreen = true;
                DailyBonusDate = tmpDailyBonusDate;
            }
            dailyBonusDateReceived = false;
        }

        // Counts down each timed request in unscaled time, so a zero Time.timeScale does not stall
        // it. An expired request is removed, and i-- keeps the index on the next item. If the
        // cache holds entries the request is answered with false and the loop stops, leaving other
        // expired requests for later frames. With an empty cache the request is removed
        // unanswered.
        for(int i = 0; i < cachedTopUsersTimeOutWatcher.Count; i++) {
            var timeOutWatcher = cachedTopUsersTimeOutWatcher[i];
            if(timeOutWatcher.isCanReturnCache) {
                timeOutWatcher.time -= Time.unscaledDeltaTime;

                if(timeOutWatcher.time <= 0) {
                    cachedTopUsersTimeOutWatcher.RemoveAt(i--);
                    if(cachedTopUsers != null && cachedTopUsers.Count > 0) {
                        timeOutWatcher.callback(cachedTopUsers, false);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The subscription follows the enabled state, so a date that arrives while the component is
    /// disabled is not buffered.
    /// </summary>
    void OnEnable() {
        DailyBonusDateReceivedEvent += OnDailyBonusDateReceived;
    }

    void OnDisable() {
        DailyBonusDateReceivedEvent -= OnDailyBonusDateReceived;
    }

    /// <summary>
    /// Runs on the game thread through FetchDailyBonusDate and only buffers the date; saving it
    /// waits for Update.
    /// </summary>
    void OnDailyBonusDateReceived(DateTime date) {
        dailyBonusDateReceived = true;
        tmpDailyBonusDate = date;
    }
}
