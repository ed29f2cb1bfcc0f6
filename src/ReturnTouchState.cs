/// <summary>
/// Answer of MonoBehaviourExtension.OnTouch_Began/Exists: ADD_WATCH keeps sending the finger's
/// later phases to the script, NOTHING changes nothing.
/// </summary>
public enum ReturnTouchState
{
    ADD_WATCH,
    NOTHING,
}
