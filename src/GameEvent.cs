/// <summary>
/// События, связанные с игрой
/// </summary>
public class GameEvent : MessageEvent {

    /// <summary>
    /// Zero lies outside every numbered range below.
    /// </summary>
    public static readonly int NONE = 0;

    /// <summary>
    /// Base for every other id, each an offset from it, grouped by hundreds: 101 to 118 plus 150,
    /// then 200 to 222, 300 to 311, 400 to 406 and 500 to 508. No two ids here are equal, so a new
    /// one needs an offset not yet taken.
    /// </summary>
    public static readonly int OVERFLOW_PREVENT = 100;
    /// <summary>
    /// These are static readonly rather than const, so they cannot serve as switch case labels.
    /// They are computed in textual order when the type initializes, so OVERFLOW_PREVENT has to
    /// stay declared above its first use; otherwise these would read it as 0 and give 1, 2 and so
    /// on.
    /// </summary>
    public static readonly int DIFFICULT_DOWN = OVERFLOW_PREVENT + 1;
    public static readonly int GET_BIOMASSA = OVERFLOW_PREVENT + 2;
    public static readonly int TRAP_OFF = OVERFLOW_PREVENT + 3;
    public static readonly int EXPA = OVERFLOW_PREVENT + 4;
    public static readonly int LEVELUP = OVERFLOW_PREVENT + 5;// вызывается, когда колличество EXPA доходит до очередного кубика
    public static readonly int START_GAME = OVERFLOW_PREVENT + 6;
    public static readonly int START_CAMERA = OVERFLOW_PREVENT + 7;// введен, чтобы не отображать игрока до старта игры, когда экран был еще без камеры (т.к. стоял еще показ ветки) 

    public static readonly int CLONE_DIE = OVERFLOW_PREVENT + 8;     // смерть действующего клона

    public static readonly int GAME_FINISH = OVERFLOW_PREVENT + 9;   // выиграл

    public static readonly int REFRESH_ITEM_LIST = OVERFLOW_PREVENT + 50; // пересоздается структура итемов на рисунке клона
    /// <summary>
    /// Gets 110 and continues the run after GAME_FINISH at 109; REFRESH_ITEM_LIST above stands
    /// apart at 150, so this run can grow up to offset 49 without meeting it.
    /// </summary>
    public static readonly int EXPA_ANIMATION = OVERFLOW_PREVENT + 10;
    public static readonly int CLONE_COLLECT = OVERFLOW_PREVENT + 11;
    public static readonly int CLONE_DAMAGE = OVERFLOW_PREVENT + 12;
    public static readonly int CLONE_JUMP = OVERFLOW_PREVENT + 13;
    public static readonly int BOOST_COLLECT = OVERFLOW_PREVENT + 14;
    public static readonly int BOOST_USE = OVERFLOW_PREVENT + 15;
    public static readonly int KILL_MONSTER = OVERFLOW_PREVENT + 16;
    public static readonly int COLLECT_FROM_MONSTER_AMMO = OVERFLOW_PREVENT + 17;
    public static readonly int DISTANCE_RECORD_CHECKPOINT_PASSED = OVERFLOW_PREVENT + 18;

    /// <summary>
    /// This group takes the values 200 to 222.
    /// </summary>
    public static readonly int GAME_MENU_SWITCH = OVERFLOW_PREVENT + 100;
    public static readonly int TRY_OR_PREPARE_GAME_MENU_SWITCH = OVERFLOW_PREVENT + 101;
    public static readonly int PAGE_ACTIVATED = OVERFLOW_PREVENT + 102;
    public static readonly int PAGE_REMOVED = OVERFLOW_PREVENT + 103;
    public static readonly int BEGIN_SCREEN_INIT = OVERFLOW_PREVENT + 104;
    public static readonly int BEGIN_MULTI_SCREEN_INIT = OVERFLOW_PREVENT + 105;
    public static readonly int POPUP_MESSAGE_SHOWN = OVERFLOW_PREVENT + 106;
    public static readonly int POPUP_MESSAGE_HIDDEN = OVERFLOW_PREVENT + 107;
    public static readonly int LANGUAGE_CHANGED = OVERFLOW_PREVENT + 108;
    public static readonly int SHOP_SCREEN_TAB_CLICKED = OVERFLOW_PREVENT + 109;
    public static readonly int HELPER_ITEM_CHOSEN = OVERFLOW_PREVENT + 110;
    public static readonly int HELPER_ITEM_REMOVED = OVERFLOW_PREVENT + 111;
    public static readonly int REMOVE_HELPER_ITEM = OVERFLOW_PREVENT + 112;
    public static readonly int BIOMASS_INDICATOR_INITED = OVERFLOW_PREVENT + 113;
    public static readonly int BIOMASS_INDICATOR_DRAINED = OVERFLOW_PREVENT + 114;
    public static readonly int BIOMASS_PURCHASED = OVERFLOW_PREVENT + 115;
    public static readonly int NOT_ENOUGH_BIOMASS = OVERFLOW_PREVENT + 116;
    public static readonly int GAME_RESULTS_SHOW_ANIM_FINISHED = OVERFLOW_PREVENT + 117;
    public static readonly int ARSENAL_PANEL_INIT = OVERFLOW_PREVENT + 118;
    public static readonly int ARSENAL_PANEL_CLOSED = OVERFLOW_PREVENT + 119;
    public static readonly int ARSENAL_AMMO_PURCHASED = OVERFLOW_PREVENT + 120;
    public static readonly int ELEVATOR_PANEL_INIT = OVERFLOW_PREVENT + 121;
    public static readonly int ELEVATOR_BUTTON_CHOSEN = OVERFLOW_PREVENT + 122;

    /// <summary>
    /// This group takes the values 300 to 311.
    /// </summary>
    public static readonly int SPAWN_ATTACK_MARKER = OVERFLOW_PREVENT + 200;
    public static readonly int DOCTOR_SHOT_END = OVERFLOW_PREVENT + 201;
    public static readonly int SHIELD_ACTIVE = OVERFLOW_PREVENT + 202;
    public static readonly int START_ATTACK_SPECIAL = OVERFLOW_PREVENT + 203;
    public static readonly int COMPLETE_ATTACK_SPECIAL = OVERFLOW_PREVENT + 204;
    public static readonly int WEAPON_ATTACK = OVERFLOW_PREVENT + 205;
    public static readonly int WEAPON_ATTACK_ANIMATION = OVERFLOW_PREVENT + 206;
    public static readonly int WEAPON_CHANGE = OVERFLOW_PREVENT + 207;
    public static readonly int WEAPON_SET = OVERFLOW_PREVENT + 208;
    public static readonly int NEW_WEAPON = OVERFLOW_PREVENT + 209;
    public static readonly int ELEVATOR_USED = OVERFLOW_PREVENT + 210;
    public static readonly int NET_RECOVERY_PLAYER_2 = OVERFLOW_PREVENT + 211;

    /// <summary>
    /// This group takes the values 400 to 406.
    /// </summary>
    public static readonly int TUTORIAL_BIOMASSA = OVERFLOW_PREVENT + 300;
    public static readonly int TUTORIAL_TRAP_BUTTON = OVERFLOW_PREVENT + 301;
    public static readonly int TUTORIAL_TRAP = OVERFLOW_PREVENT + 302;
    public static readonly int TUTORIAL_DRON = OVERFLOW_PREVENT + 303;
    public static readonly int TUTORIAL_ARSENAL = OVERFLOW_PREVENT + 304;
    public static readonly int ARSENAL_TUTORIAL_CLOSED = OVERFLOW_PREVENT + 305;
    public static readonly int HIDE_TUTORIAL = OVERFLOW_PREVENT + 306;

    /// <summary>
    /// This group takes the values 500 to 508; the next free id in it is offset 409.
    /// </summary>
    public static readonly int CC_SERVER_DATE_RECEIVED = OVERFLOW_PREVENT + 400;
    public static readonly int CC_DAILY_BONUS_DATE_RECEIVED = OVERFLOW_PREVENT + 401;
    public static readonly int CC_LATEST_DAILY_TOP_SCORES_RECEIVED = OVERFLOW_PREVENT + 402;
    public static readonly int CC_LATEST_DAILY_USER_SCORES_RECEIVED = OVERFLOW_PREVENT + 403;
    public static readonly int CC_TODAYS_TOP_SCORES_RECEIVED = OVERFLOW_PREVENT + 404;
    public static readonly int CC_INVITATIONS_REPORTED = OVERFLOW_PREVENT + 405;
    public static readonly int CC_INVITATION_ACCEPTED = OVERFLOW_PREVENT + 406;
    public static readonly int GPGS_USER_IMAGE_RECEIVED = OVERFLOW_PREVENT + 407;
    public static readonly int INVITATION_SEND = OVERFLOW_PREVENT + 408;
}
