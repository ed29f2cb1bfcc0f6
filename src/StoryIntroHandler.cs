/*
 * Preloads the game scene while the story video plays, and switches to it when the video ends.
 * Start begins an async load held back from activating. The video start event removes the
 * persistent music object. The finish event shows the loading screen and lets the held load
 * activate, or loads the scene directly when no load was started.
 */
using System.Collections;
using UnityEngine;

public class StoryIntroHandler : MonoBehaviour
{
    private const string LOG_PREFFIX = "[StoryIntroHandler] ";

    private AsyncOperation status;

    /// <summary>
    /// Set by the start menu's story button: after the intro the game scene opens on the menu
    /// instead of going straight into the run (AppManager reads and clears it).
    /// </summary>
    public static bool gotoMenuAfterIntro = false;

    private void Start()
    {
        Debug.Log(LOG_PREFFIX + "Start()");

        StartCoroutine(LoadLevelAsync());
    }

    private void OnEnable()
    {
        VideoPlayer.StartedEvent   += OnStoryIntroStarted;
        VideoPlayer.FinishedEvent  += OnStoryIntroFinished;
    }

    private void OnDisable()
    {
        VideoPlayer.StartedEvent   -= OnStoryIntroStarted;
        VideoPlayer.FinishedEvent  -= OnStoryIntroFinished;
    }

    private void OnStoryIntroStarted(object sender, VideoStartedEventArgs e)
    {
        // The persistent music player survives scene loads, so it is destroyed here to silence it
        // during the video.
        GameObject musicPlayer = GameObject.Find("_MusicPlayer");
        if (musicPlayer != null)
        {
            Destroy(musicPlayer);
        }
    }

    private void OnStoryIntroFinished(object sender, VideoFinishedEventArgs e)
    {
        LoadingScreen.Show();

        if (status != null)
        {
            Debug.Log(LOG_PREFFIX + "Starting already preloaded level");
            status.allowSceneActivation = true;
        }
        else
        {
            Debug.Log(LOG_PREFFIX + "Perform normal load of a level");
            Application.LoadLevel(App.SCENE_GAME);
        }
    }

    private IEnumerator LoadLevelAsync()
    {
        status = Application.LoadLevelAsync(App.SCENE_GAME);
        status.allowSceneActivation = false;

        // While activation is held, Unity stops progress at 0.9, so this loop ends when loading is
        // done but before the scene is shown.
        while (status.progress < 0.9f)
        {
            Debug.Log(string.Format("{0}level preloading progress: {1}%", LOG_PREFFIX, status.progress));
            yield return null;
        }

        Debug.Log(LOG_PREFFIX + "Level preloading completed");

        yield return status;
    }
}
