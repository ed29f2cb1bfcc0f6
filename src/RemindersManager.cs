/*
 * Keeps one reminders object alive across scenes and prepares local reminders once the remote
 * config allows it. Start triggers the config fetch, and OnParseConfigFetched reads
 * useLocalNotifications, which defaults to true, and sets canScheduleLocalNotifications. Update
 * polls that flag until ScheduleLocalNotifications has run once, and that method builds two
 * reminder details at 71 and 167 hours from localized texts.
 */
using UnityEngine;

public class RemindersManager : MonoBehaviour
{
	public RemindersManager ()
	{
	}
	
	private static RemindersManager instance;
	/// <summary>
	/// Static flags persist across scene loads and instances; isLocalNotificationsScheduled limits
	/// the scheduling step to one run per session.
	/// </summary>
	private static bool isLocalNotificationsScheduled;
	private static bool useLocalNotifications = true;
	private static bool canScheduleLocalNotifications;

	void Awake ()
	{
		if (instance == null) 
		{
			instance = this;
			// Only the first instance survives scene loads; any later copy destroys its whole
			// GameObject in Awake.
			DontDestroyOnLoad (instance);
		} 
		else 
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{
		ParsePlugin.FetchConfigIfNeeded();
		// Only a config already fetched allows it here; else Update waits for the config handler.
		if (canScheduleLocalNotifications)
		{
			ScheduleLocalNotifications();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (canScheduleLocalNotifications && !isLocalNotificationsScheduled)
		{
			ScheduleLocalNotifications();
		}
	}

	void OnEnable () 
	{
		D.Log("[RemindersManager] OnEnable() called");
		
		// OnEnable runs before Start, so the handler is already attached when a cached config
		// raises the event synchronously.
		ParsePlugin.ConfigFetchedEvent += OnParseConfigFetched;
	}
	
	void OnDisable ()
	{
		D.Log("[RemindersManager] OnDisable() called");
		
		ParsePlugin.ConfigFetchedEvent -= OnParseConfigFetched;
	}

	void OnNotificationReceived ( string data )
	{
		D.Log("[RemindersManager] OnNotificationReceived() called, data = " + data);
	}

	private void OnParseConfigFetched ()
	{
		D.Log("[RemindersManager] OnParseConfigFetched() called");

		// The remote value overrides the static default; if it reads false,
		// canScheduleLocalNotifications is left as it was.
		useLocalNotifications = ParsePlugin.GetValue("useLocalNotifications", useLocalNotifications);

		if (useLocalNotifications)
		{
			canScheduleLocalNotifications = true;
		}
		else
		{
			D.Log("[RemindersManager] scheduled reminders not set because of Parse config");
		}
	}

	void ScheduleLocalNotifications ()
	{
		D.Log ("[RemindersManager] SheduleLocalNotifications called");

		if (isLocalNotificationsScheduled) 
		{
			return;
		}
		
		D.Log ("[RemindersManager] reset old sheduled reminders with new ones");

		
		// The flag is set before the reminders are built, so repeated calls return early.
		isLocalNotificationsScheduled = true;

		// For example, the first reminder comes out as 71 * 3600 = 255600 seconds from now.
		int hour = 3600;

		LocalNotificationDetail[] reminders = 
		{
			new LocalNotificationDetail(1, 71 * hour, Localization.Get ("reminderTitle_1"), Localization.Get ("reminderSubtitle_1"), Localization.Get ("reminderTicker_1")),
			new LocalNotificationDetail(2, 167 * hour, Localization.Get ("reminderTitle_2"), Localization.Get ("reminderSubtitle_2"), Localization.Get ("reminderTicker_2"))
		};

		foreach (LocalNotificationDetail detail in reminders)
		{
			
		}
	}

}
