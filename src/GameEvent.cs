/// <summary>
/// События, связанные с игрой
/// </summary>
public class GameEvent : MessageEvent {

    /// <summary>
    /// Codes are offset by 100 from NONE; new codes must not reuse an existing value, as the groups
    /// are spaced by hundreds.
    /// </summary>
    public static readonly int NONE = 0;

    public static readonly int OVERFLOW_PREVENT = 100;
    public static readonly int DIFFICULT_DOWN = OVERFLOW_PREVENT + 1;
    public static readonly int GET_BIOMASSA = OVERFLOW_PREVENT + 2;
    public static readonly int TRAP_OFF = OVERFLOW_PREVENT + 3;
    public static readonly int EXPA = OVERFLOW_PREVENT + 4;
    public static readonly int LEVELUP = OVERFLOW_PREVENT + 5;// вызывается, когда колличество EXPA доходит до очередного кубика
    public static readonly int START_GAME = OVERFLOW_PREVENT + 6;
    public static readonly int START_CAMERA = OVERFLOW_PREVENT + 7;// введен, чтобы не отображать игрока до старта игры, когда экран был еще без камеры (т.к. стоял еще показ ветки) 

    public static readonly int CLONE_DIE = OVERFLOW_PREVENT + 8;     // смерть действующего клона

    public static readonly int GAME_FINISH = OVERFLOW_PREVENT + 9;   // выиграл

    /// <summary>
    /// Lies outside the next-value sequence at 150, so the basic group can grow up to 149 without
    /// clashing.
    /// </summary>
    public static readonly int REFRESH_ITEM_LIST = OVERFLOW_PREVENT + 50; // пересоздается структура итемов на рисунке клона
    public static readonly int EXPA_ANIMATION = OVERFLOW_PREVENT + 10;

    public static readonly int GAME_MENU_SWITCH = OVERFLOW_PREVENT + 100;
    public static readonly int TRY_OR_PREPARE_GAME_MENU_SWITCH = OVERFLOW_PREVENT + 101;

    public static readonly int SPAWN_ATTACK_MARKER = OVERFLOW_PREVENT + 200;
    public static readonly int DOCTOR_SHOT_END = OVERFLOW_PREVENT + 201;
    public static readonly int SHIELD_ACTIVE = OVERFLOW_PREVENT + 202;

    public static readonly int TUTORIAL_BIOMASSA = OVERFLOW_PREVENT + 300;
    public static readonly int TUTORIAL_TRAP_BUTTON = OVERFLOW_PREVENT + 301;
    public static readonly int TUTORIAL_TRAP = OVERFLOW_PREVENT + 302;
}
