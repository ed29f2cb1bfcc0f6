/*
 * Plays a story intro while preloading the next scene. Start asks AppManager for the scene name
 * and begins an async load with activation held back. When the video finishes, the loading screen
 * shows and the held load is released, or, if no async load exists yet, the scene is loaded
 * synchronously. Awake destroys the music player object found by name.
 */
using UnityEngine;
using System.Collections;

public class StoryLocationHandler : MonoBehaviour
{
	private const string LOG_PREFIX = "[StoryLocationHandler] ";
	
	private string sceneToLoad;
	private AsyncOperation status;
	
	public StoryLocationHandler ()
	{
	}
	
	void Awake ()
	{
		GameObject musicContainer = GameObject.Find("_MusicPlayer");
		
		if (musicContainer != null)
		{
			Destroy(musicContainer);
		}
	}

	// Use this for initialization
	void Start ()
	{
		Debug.Log (LOG_PREFIX + "Start()");
		
		sceneToLoad = AppManager.GetNextSceneName();
		
		StartCoroutine(LoadLevelAsync());
	}

	void OnEnable ()
	{
		VideoPlayer.VideoStartedEvent += OnStoryIntroStarted;
		VideoPlayer.VideoFinishedEvent += OnStoryIntroFinished;
	}

	void OnDisable ()
	{
		VideoPlayer.VideoStartedEvent -= OnStoryIntroStarted;
		VideoPlayer.VideoFinishedEvent -= OnStoryIntroFinished;
	}

	void OnStoryIntroStarted (object sender, VideoStartedEventArgs e)
	{

	}

	void OnStoryIntroFinished (object sender, VideoFinishedEventArgs e)
	{
		LoadingScreen.Show();

		if (status != null)
		{
			D.Log (LOG_PREFIX + "Starting already preloaded level");

			status.allowSceneActivation = true;
		}
		else
		{
			D.Log (LOG_PREFIX + "Perform normal load of a level");

			Application.LoadLevel(sceneToLoad);
		}
	}

	IEnumerator LoadLevelAsync()
	{
		status = Application.LoadLevelAsync(sceneToLoad);
		// With activation held, progress stops at 0.9, which is why the loop waits for 0.9 rather
		// than 1.
		status.allowSceneActivation = false;
		
		while (status.progress < 0.9f)
		{
			Debug.Log(string.Format("{0}level preloading progress: {1}%", LOG_PREFIX, status.progress));
			
			yield return null;
		}

		Debug.Log (LOG_PREFIX + "Level preloading completed");

		// Yielding on status completes only after OnStoryIntroFinished sets allowSceneActivation
		// to true.
		yield return status;
	}
}
