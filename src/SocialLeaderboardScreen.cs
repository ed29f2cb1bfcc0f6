/*
 * Shows today's top scores. OnAwake builds the GUI and requests the scores, which arrive through
 * SocialStorage.TodaysTopScoresReceivedEvent and are stored under a lock. Update then asks for the
 * matching user profiles, and the callback pairs profiles with scores. On a later frame, Update
 * writes positions 0–2 into fixed head slots and later positions into rows created as needed, then
 * requests avatars. Avatars that arrive later are routed by user id through _OnImageLoad. Closing
 * plays the out animation; Update deactivates the page once the animation has finished.
 */
using System.Collections.Generic;
using System.Linq;
using ZenmeNix;
using Parse;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

/// <summary>
/// グローバルなランキング GUI
/// </summary>
public class SocialLeaderboardScreen : PageGUI
{
    /// <summary>
    /// Records what a slot shows together with its Transform, so an avatar that arrives later can
    /// find its slot by user id; index is the overall 0-based position.
    /// </summary>
    private struct RowDetail
    {
        public IUserProfile user;
        public long score;
        public int index;
        public Transform tr;

        public RowDetail(Transform tr, IUserProfile user, long score, int index)
        {
            this.tr = tr;
            this.user = user;
            this.score = score;
            this.index = index;
        }
    }

    /// <summary>
    /// _rows holds positions 3 and up, and _heads holds positions 0–2; in both, the list slot
    /// equals the slot index passed to _SetRow or _SetHead.
    /// </summary>
    private readonly List<RowDetail> _rows = new List<RowDetail>();
    private readonly List<RowDetail> _heads = new List<RowDetail>();

    // スレッドで read/write するので排他制御
    private readonly object _locker = new object();
    /// <summary>
    /// Hand-off buffers between callbacks and Update: callbacks set them and Update clears them
    /// once consumed. Being volatile allows the unlocked null check in Update before the lock is
    /// taken.
    /// </summary>
    private volatile ScoreDetail[] _resultFromParse;
    private volatile UserDetail[] _resultFromGPS;

    private struct ScoreDetail
    {
        public string id;
        public int score;
    }
    private struct UserDetail
    {
        public IUserProfile user;
        public ScoreDetail score;
    }


    private SocialLeaderboardManager _socialLeaderboardManager;

    /// <summary>
    /// Static, so a container left by an earlier instance is destroyed in OnAwake before a new one
    /// is created.
    /// </summary>
    private static GameObject _guiContainer;
    private GameObject _eventSystem;
    private GEAnim _anim;
    private bool _isClose;

    /// <summary>
    /// Rows の親の Transform
    /// </summary>
    private Transform _containerRow;


    /// <summary>
    /// 初期化
    /// シーン上に配置されている各種GUIを初期化し
    /// 各種操作をイベントに登録する
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        _eventSystem = Helpers.InstantiateFromResources("EventSystem", "UGUI");

        if (_guiContainer != null)
        {
            Destroy(_guiContainer);
        }
        _guiContainer = Helpers.InstantiateFromResources("GUI_Social_Leaderboard", "UGUI");


        // Close Button
        Button closeButton = _guiContainer.transform.Find("Container/ButtonClose").GetComponent<Button>();
        closeButton.onClick.AddListener(OnCloseButtonClick);

        // Container Anim
        _anim = _guiContainer.transform.Find("Container").GetComponent<GEAnim>();
        _anim.MoveIn();

        // 後に動的に生成される Leaders Row 達の親の Transform を取得しておく
        _containerRow = _guiContainer.transform.Find("Container/Container/Content/ScrollPanel/TableBodyScroll");

        _socialLeaderboardManager = _guiContainer.GetComponent<SocialLeaderboardManager>();
        // The result comes back through TodaysTopScoresReceivedEvent, which OnEnable subscribes
        // to.
        SocialStorage.Instance.FetchTodaysTopScores();
    }

    /// <summary>
    /// ランキング読み込み完了時
    /// </summary>
    /// <param name="data"></param>
    private void _OnCompleteLoadScore(IList<ParseObject> data)
    {
        lock (_locker)
        {
            // Sorting by score in descending order makes each array index the rank position used
            // later by _SetData.
            _resultFromParse = (from p in data
                select new ScoreDetail
                {
                    id = p.Get<string>("gpgsUserId"),
                    score = p.Get<int>("value")
                }).OrderByDescending(p => p.score).ToArray();
        }
    }

    private void OnEnable()
    {
        Reference.mess.Listen(GameEvent.GPGS_USER_IMAGE_RECEIVED, _OnImageLoad);
        SocialStorage.TodaysTopScoresReceivedEvent += _OnCompleteLoadScore;
    }

    private void OnDisable()
    {
        // The message listener is removed only when Reference.mess exists; the static event is
        // unsubscribed either way.
        if (Reference.mess != null)
        {
            Reference.mess.TryRemove(GameEvent.GPGS_USER_IMAGE_RECEIVED, _OnImageLoad);
        }
        SocialStorage.TodaysTopScoresReceivedEvent -= _OnCompleteLoadScore;
    }

    /// <summary>
    /// GPGS からユーザー画像が来た時
    /// </summary>
    /// <param name="e"></param>
    private void _OnImageLoad(MessageEvent e)
    {
        IUserProfile user = e.GetData<IUserProfile>();

        // Rankings の Head
        RowDetail head = _heads.FirstOrDefault(p => p.user.id == user.id);

        if (head.tr == null)
        {
            // Rankings の Row
            head = _rows.FirstOrDefault(p => p.user.id == user.id);
        }

        if (head.tr != null)
        {
            // Passing true updates only the avatar and keeps the name and score text already
            // written.
            _SetData(head.index, head.user, head.score, true);
        }
    }

    /// <summary>
    /// GPGS からの Users の取得が完了した時
    /// </summary>
    private void _OnUsersComplete(IUserProfile[] users, ScoreDetail[] scores)
    {
        // ToDictionary throws an ArgumentException if two profiles share an id.
        var userDictionary = users.ToDictionary(p => p.id);

        var list = new List<UserDetail>();

        // Scores keep their descending order, and scores without a matching profile are dropped.
        // Later users therefore move up: with profiles missing for ranks 0 and 1, the user at rank
        // 2 is shown at position 0.
        for (int i = 0; i < scores.Length; i++)
        {
            IUserProfile user;
            if (userDictionary.TryGetValue(scores[i].id, out user))
            {
                list.Add(new UserDetail
                {
                    user = user,
                    score = scores[i]
                });
            }
        }

        lock (_locker)
        {
            _resultFromGPS = list.ToArray();
        }
    }


    private void Update()
    {
        if (!_isClose)
        {
            // The unlocked check skips the lock on most frames; the check is repeated inside the
            // lock so the same result is not consumed twice.
            if (_resultFromParse != null)
            {
                lock (_locker)
                {
                    if (_resultFromParse != null)
                    {
                        // Copies the array and clears the field, so the profile request starts
                        // once and the callback works on its own copy.
                        var scores = _resultFromParse.ToArray();
                        _resultFromParse = null;

                        SocialStorage.Instance.LoadUserProfile(scores.Select(p => p.id).ToArray(), (user) =>
                        {
                            _OnUsersComplete(user, scores);
                        });
                    }
                }
            }

            if (_resultFromGPS != null)
            {
                lock (_locker)
                {
                    if (_resultFromGPS != null)
                    {
                        // スコア表示
                        for (int i = 0; i < _resultFromGPS.Length; i++)
                        {
                            // First pass writes names and scores; no avatars are set yet.
                            _SetData(i, _resultFromGPS[i].user,
                                _resultFromGPS[i].score.score, false);
                        }

                        // ユーザー画像を照会
                        foreach (UserDetail value in _resultFromGPS)
                        {
                            // Avatars already present are drawn in the next loop. Others arrive
                            // later as GPGS_USER_IMAGE_RECEIVED and go to _OnImageLoad.
                            SocialStorage.Instance.LoadUserImage(value.user);
                        }

                        for (int i = 0; i < _resultFromGPS.Length; i++)
                        {
                            if (_resultFromGPS[i].user.image != null)
                            {
                                _SetData(i, _resultFromGPS[i].user,
                                    _resultFromGPS[i].score.score, true);
                            }
                        }

                        _resultFromGPS = null;
                    }
                }
            }
        }

        // Runs even after result handling stops, and waits for the MoveOut started in
        // OnCloseButtonClick to finish.
        if (_isClose && (!_anim.IsAnimating()))
        {
            Reference.gui.DeactivatePage(name);
        }
    }

    /// <summary>
    /// 指定した順位位置に対し表示データを格納する
    /// </summary>
    private void _SetData(int position, IUserProfile user, long score, bool isUseImage = false)
    {
        // Positions 0–2 go to the head slots. Position 5 becomes _SetRow(2), which shows rank 6
        // and stores index 5.
        if (position < 3)
        {
            _SetHead(position, user, score, isUseImage);
        }
        else
        {
            _SetRow(position - 3, user, score, isUseImage);
        }
    }

    /// <summary>
    /// 指定した順位位置の Leaders Row に対し表示データを格納する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="user"></param>
    /// <param name="score"></param>
    /// <param name="isUseImage"></param>
    private void _SetHead(int index, IUserProfile user, long score, bool isUseImage = false)
    {
        Transform leadersRow = _guiContainer.transform.Find("Container/Container/Content/ScrollPanel/TableBodyScroll/LeadersRow");
        // Head slots are found by the name suffix 0, 1 or 2.
        Transform item = leadersRow.Find("Col_Rank_" + index);

        if (isUseImage)
        {
            // ユーザー画像できた時
            if (user.image != null && user.image.width > 0 && user.image.height > 0)
            {
                Sprite sprite = Sprite.Create(user.image, new Rect(0, 0, user.image.width, user.image.height), new Vector2(0.5f, 0.5f));
                if (sprite != null) item.Find("AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>().sprite = sprite;
            }
        }
        else
        {
            // Head slots show only the nickname here; the score is only stored in _heads.
            item.Find("NicknameText").GetComponent<Text>().text = user.userName; /* ユーザー名 */
        }

        // Update fills positions in ascending order, so appending keeps the list slot equal to
        // index.
        if (index >= _heads.Count)
        {
            _heads.Add(new RowDetail(item, user, score, index));
        }
        else
        {
            _heads[index] = new RowDetail(item, user, score, index);
        }
    }

    /// <summary>
    /// 指定した順位位置の Leaders Row に対し表示データを格納する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="user"></param>
    /// <param name="score"></param>
    /// <param name="isUseImage"></param>
    private void _SetRow(int index, IUserProfile user, long score, bool isUseImage = false)
    {
        bool isNew = index >= _rows.Count;

        // Templates are used in turn, by index modulo the template count: with two templates,
        // consecutive rows alternate between them.
        Transform item = isNew
            ? Instantiate(_socialLeaderboardManager.temples[index % _socialLeaderboardManager.temples.Length]).transform
            : _rows[index].tr;

        if (isNew)
        {
            item.SetParent(_containerRow);
            // Scale is reset to one after parenting under the scroll container.
            item.localScale = Vector3.one;
        }

        if (isUseImage)
        {
            // ユーザー画像できた時
            if (user.image != null && user.image.width > 0 && user.image.height > 0)
            {
                Sprite sprite = Sprite.Create(user.image, new Rect(0, 0, user.image.width, user.image.height), new Vector2(0.5f, 0.5f));
                if (sprite != null) item.Find("Middle/AvatarBorder/PanelAvatarMask/ImageAvatar").GetComponent<Image>().sprite = sprite;
            }
        }
        else
        {
            // Row index 0 is overall position 3, which is shown as 4th place, hence index + 4.
            item.Find("Left/RankText").GetComponent<Text>().text = (index + 4).ToString();
            item.Find("Middle/NicknameText").GetComponent<Text>().text = user.userName; /* ユーザー名 */
            item.Find("Right/ScoreText").GetComponent<Text>().text = score.ToString(); /* 得点 */
        }


        if (isNew)
        {
            // Stores the overall position (index + 3) so _OnImageLoad can pass it back to
            // _SetData.
            _rows.Add(new RowDetail(item, user, score, index + 3));
        }
        else
        {
            _rows[index] = new RowDetail(item, user, score, index + 3);
        }
    }

    /// <summary>
    /// ダイアログを閉じようとしたとき
    /// </summary>
    private void OnCloseButtonClick()
    {
        _anim.MoveOut();
        _isClose = true;

        // Stops avatar updates right away; OnDisable tries the same removal again later.
        Reference.mess.TryRemove(GameEvent.GPGS_USER_IMAGE_RECEIVED, _OnImageLoad);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (_guiContainer != null)
        {
            Destroy(_guiContainer);
            _guiContainer = null;
        }
        Destroy(_eventSystem);
    }
}
