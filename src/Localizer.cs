/*
 * Replaces a UI Text's content with the localized string for its key, first on Start and again on
 * each LANGUAGE_CHANGED message that arrives while the component is enabled. Awake caches the
 * Text, so Localize can run from either Start or the message handler. If the key is blank or no
 * translation comes back, the text keeps its authored value and a warning is logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class Localizer : MonoBehaviour 
{
	private Text text;
	public string key;

	private void Localize()
	{
		if(key.Trim() == string.Empty)
		{
			Debug.LogWarning(string.Format("<color=yellow>[Localizer]</color> key is <color=red>empty</color>, fallback to default value = <color=green>{0}</color>", text.text), text);
			return;
		}

		if(text == null)
		{
			Debug.LogWarning(string.Format("<color=yellow>[Localizer]</color> there is no Text Component attached to the GameObject for key = <color=red>{0}</color>", key), text);
			return;
		}

		string localizedText = Localization.Get(key.Trim());

		if(localizedText != string.Empty)
		{
			// Stored strings hold literal backslash-n sequences; this turns them into real line
			// breaks.
			text.text = localizedText.Replace("\\n", "\n");
		}
		else
		{
			Debug.LogWarning(string.Format("<color=yellow>[Localizer]</color> there is no localized string for key = <color=red>{0}</color>, fallback to default value = <color=green>{1}</color>", key, text.text), text);
		}
	}

	private void Awake()
	{
		text = this.GetComponent<UnityEngine.UI.Text>();
	}

	private void Start()
	{
		Localize();
	}

 	private void OnEnable()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Listen (GameEvent.LANGUAGE_CHANGED, OnLanguageChanged);
		}
	}

	private void OnDisable()
	{
		if (Reference.mess != null)
		{
			Reference.mess.Remove (GameEvent.LANGUAGE_CHANGED, OnLanguageChanged);
		}
	}

	private void OnLanguageChanged(MessageEvent e)
	{
		Localize();
	}
}
