/*
 * Wraps the Parse remote config. FetchConfigIfNeeded fetches it at most once per FetchPeriod,
 * keeping the last fetch time in obscured prefs, and otherwise uses the cached CurrentConfig;
 * either way it sets Init and raises ConfigFetchedEvent. GetValue prefixes keys with prod_ and
 * returns the given default before Init, when the config is null, or when the key is missing.
 * Listeners must subscribe before the fetch call, because the cached path raises the event
 * synchronously.
 */
using UnityEngine;
using System;
using Parse;
using CodeStage.AntiCheat.ObscuredTypes;

using ZenmeNix;

public class ParsePlugin
{
	private static readonly string prefsPrefix = "Config/";
	private static readonly string lastFetchedConfigTimeKey = prefsPrefix + "lastFetchedConfigTime";
	
	/// <summary>
	/// With 3600 seconds, a call within an hour of the last fetch reuses the cached config.
	/// </summary>
	private static int FetchPeriod { get { return 3600; } } // 1 час
	
	private static long LastFetchedConfigTime
	{
		get
		{
			return ObscuredPrefs.GetLong(lastFetchedConfigTimeKey);
		}
		set
		{
			ObscuredPrefs.SetLong(lastFetchedConfigTimeKey, value);
		}
	}
	
	public static event Action ConfigFetchedEvent;
	
	private static ParseConfig config;

	public static bool Init { get; private set; }
	
	private static ParseInitializeBehaviour initializerInstance;
	public static ParseInitializeBehaviour InitializerInstance
	{
		get
		{
			if (initializerInstance == null)
			{
				initializerInstance = GameObject.FindObjectOfType<ParseInitializeBehaviour>();
			}
			
			return initializerInstance;
		}
	}
	
	private static string LogPrefix
	{
		get
		{
			return "[Parse Plugin] ";
		}
	}
	
	public static void FetchConfigIfNeeded ()
	{
		if (InitializerInstance == null)
		{
			D.LogWarning (LogPrefix + "SKIP Config fetch beacause ParseInitializeBehaviour object was not found, so Parse was not initialized");

			// Init stays false here, so GetValue keeps returning defaults.
			Init = false;

			return;
		}

		D.Log(LogPrefix + "seconds since last Config fetch: " + (DateTime.UtcNow.SecondsSinceUnixEpoch() - LastFetchedConfigTime));

		// A zero timestamp means no fetch was recorded; for example, a last fetch at 1000 and now
		// at 4700 gives 3700, which is over 3600, so a fetch runs.
		if (LastFetchedConfigTime == 0 || (DateTime.UtcNow.SecondsSinceUnixEpoch() - LastFetchedConfigTime) > FetchPeriod)
		{
			// The timestamp is saved before the request, so a failed fetch still waits a full
			// period before the next try.
			LastFetchedConfigTime = DateTime.UtcNow.SecondsSinceUnixEpoch();
			
			ParseConfig.GetAsync().ContinueWith(
				t => 
				{
					// On failure or cancellation the cached config is used, so Init is set and the
					// event raised in every outcome.
					if (t.IsFaulted || t.IsCanceled)
					{
						D.LogWarning (LogPrefix + "Failed to fetch. Using Cached Config.");

						config = ParseConfig.CurrentConfig;
					}
					else
					{
						D.Log (LogPrefix + "Successfuly fetched new Config.");

						config = t.Result;
					}

					Init = true;

					if (ConfigFetchedEvent != null) 
					{
						ConfigFetchedEvent();
					}
				}
			);
		}
		else
		{
			config = ParseConfig.CurrentConfig;
			Init = true;
			
			if (ConfigFetchedEvent != null) 
			{
				ConfigFetchedEvent();
			}
		}
	}

	// этот метод работает только после старта сервиса (ParseInit ~)
	public static T GetValue<T> (string key, T defaultValue)
	{
		// Every key gets this prefix, so the remote config must store names such as
		// prod_useLocalNotifications.
		key = "prod_" + key;	// используем для разделения продакшного и тестового конфигов PROD и TEST соответственно

		T value = defaultValue;
		
		if (!Init)
		{
			D.Log(LogPrefix + "GetValue() called to early before StartService() method call, fallback to defaultValue");
			
			value = defaultValue;
		}
		else if (config != null)
		{
			bool isSuccess = config.TryGetValue(key, out value);
			
			if (!isSuccess)
			{
				D.Log(LogPrefix + "GetValue() is unsuccessful, fallback to defaultValue");
				
				value = defaultValue;
			}
		}
		else
		{
			D.Log(LogPrefix + "Config is null, fallback to defaultValue");
			
			value = defaultValue;
		}
		
		D.Log(LogPrefix + string.Format("GetValue: {0}={1}", key, value));
		
		return value;
	}
}
