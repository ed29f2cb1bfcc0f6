/// <summary>
/// Base for scripts timed by game time: the delayed calls of MonoBehaviourExtension (Invoke,
/// InvokeSeconds) wait in scaled time, so they stop while the game is paused.
/// </summary>
public class MonoBehaviourTime : MonoBehaviourExtension
{
}
