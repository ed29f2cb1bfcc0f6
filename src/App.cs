using UnityEngine;

/// <summary>
/// Names of the scenes the flow loads and the screen size the art is made for.
/// </summary>
public static class App
{
    /// <summary>
    /// The start menu (start screen, language, about, story, social buttons).
    /// </summary>
    public const string SCENE_START = "Start";

    public const string SCENE_ABOUT = "About";

    /// <summary>
    /// The story intro video; when it ends the game scene follows.
    /// </summary>
    public const string SCENE_STORY = "Story";

    /// <summary>
    /// The video between two locations; StoryLocationHandler loads AppManager.GetNextSceneName().
    /// </summary>
    public const string SCENE_STORY_LOCATION = "StoryLocation";

    /// <summary>
    /// The start location: the menu (begin screen) and the run are both played in it.
    /// </summary>
    public const string SCENE_GAME = "Game";

    /// <summary>
    /// The screen size the sprite camera is laid out for.
    /// </summary>
    public static readonly Vector2 TARGET_SCREEN = new Vector2(2048f, 1536f);
}
