/*
 * Runs developer console commands through reflection. The constructor scans this class's public
 * methods for CommandConsole attributes and stores each one under its lower-cased name, and also
 * under its alias when the alias differs; quick commands are kept in a second table as well.
 * DoCommand looks up the first token of a split input line and invokes the matching method with
 * the whole token array, so a command's arguments start at index 1. Commands act on the owning
 * Console, the debug log, saved prefs, game storage and platform plugins. The help output is built
 * from the same attribute data used for dispatch.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Linq;


namespace ZenmeNix
{	
	public class CommandConsoleControl
	{
		/// <summary>
		/// Holds every dispatchable key: each command name plus each distinct alias. Alias entries
		/// are marked isAlias so help can skip them.
		/// </summary>
		private Dictionary<string, DetailCommand> _commands;
		/// <summary>
		/// Holds only names, never aliases, of commands whose attribute sets isQuick; GetQuickNames
		/// reads it.
		/// </summary>
		private Dictionary<string, DetailCommand> _commandsQuick;
		/// <summary>
		/// Owning console, which the close, keyboard and option-key commands act on.
		/// </summary>
		private Console                           _console;

		/// <summary>
		/// Pairs a command method with its attribute. isAlias tells an alias key from the primary
		/// name key; both keys point at the same method.
		/// </summary>
		public struct DetailCommand
		{
			public MethodInfo    fun;
			public CommandConsole attr;
			public bool          isAlias;
			
			public DetailCommand(MethodInfo fun, CommandConsole attr, bool isAlias)
			{
				this.attr    = attr;
				this.fun     = fun;
				this.isAlias = isAlias;
			}
		}
		
		public CommandConsoleControl(Console console)
		{
			_console = console;
			
			_commands      = new Dictionary<string, DetailCommand>();
			_commandsQuick = new Dictionary<string, DetailCommand>();
			
			// GetType returns the runtime type, so public methods of any subclass are scanned too.
			// Only the first CommandConsole attribute found on a method is used.
			Type methodInfoType = GetType();
			MethodInfo[] methodInfos = methodInfoType.GetMethods();
			for (int i = 0; i < methodInfos.Length; i++)
			{
				object[] attributes = methodInfos[i].GetCustomAttributes(typeof(CommandConsole), false);
				if (attributes.Length > 0)
				{
					CommandConsole attrib = (CommandConsole)attributes[0];
					// Dictionary.Add throws ArgumentException when two commands share a name, or
					// when an alias equals another command's name, so a duplicate makes
					// construction fail.
					_commands.Add(attrib.name, new DetailCommand(methodInfos[i], attrib, false));
					if (attrib.isQuick)
					{
						_commandsQuick.Add(attrib.name, new DetailCommand(methodInfos[i], attrib, false));
					}
					// An alias equal to the name is skipped, because the second Add would collide
					// with the name key. Aliases are not lower-cased, unlike names.
					if (!String.IsNullOrEmpty(attrib.alias) && attrib.alias != attrib.name)
					{
						_commands.Add(attrib.alias, new DetailCommand(methodInfos[i], attrib, true));
					}
				}
			}
		}
		
		/// <summary>
		/// str[0] must be the command key, and it is matched case-sensitively; an empty array
		/// throws IndexOutOfRangeException. For input split as ["vk", "1"], VirtualKey receives the
		/// whole array and reads "1" at param[1].
		/// </summary>
		public void DoCommand(string[] str)
		{
			DetailCommand detail;
			if (_commands.TryGetValue(str[0], out detail))
			{
				try
				{
					// MethodInfo.Invoke wraps any exception a command throws in
					// TargetInvocationException, and the rethrow passes that wrapper on to the
					// caller.
					detail.fun.Invoke(this, new object[1] { str });
				}
				catch (Exception)
				{
					throw;
				}
			}
			else
			{
				// Unknown keys end here, including names typed with different casing, since lookup
				// is case-sensitive.
				throw new Exception("bad command");
			}					
		}

		/// <summary>
		/// Copies the quick keys into a new array in the dictionary's enumeration order.
		/// </summary>
		public String[] GetQuickNames()
		{
			String[] arr = new String[_commandsQuick.Keys.Count];
			int      i = 0;
			foreach (var v in _commandsQuick.Keys)
			{
				arr[i] = v;
				i++;
			}
			
			return arr;
		}
					
		/// <summary>
		/// Returns null for an unknown key. An alias resolves to the same method and attribute,
		/// with isAlias set.
		/// </summary>
		public DetailCommand? GetDetailCommand(String name)
		{
			DetailCommand detail;
			if (_commands.TryGetValue(name, out detail))
			{
				return detail;
			}
			
			return null;
		}

		/// <summary>
		/// Accepts exactly "1", "true", "0" or "false", case-sensitive, so "True" or "yes" is
		/// rejected.
		/// </summary>
		public bool IsParapmToBool(String str)
		{
			if (str == "1" || str == "true" ||
				str == "0" || str == "false")
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Any token other than "1" or "true" reads as false, so call IsParapmToBool first to tell
		/// "0" from an unrecognised token.
		/// </summary>
		public bool ParapmToBool(String str)
		{
			if (str == "1" || str == "true")
			{
				return true;
			}
			
			return false;
		}
		
		#region Commands
		
		[CommandConsole("close", alias = "cl", description = "Close console")]
		public void Close(String[] param)
		{
			_console.Close();
		}

		/// <summary>
		/// "vk 1" sets the keyboard to Max and "vk 0" to Mini. Any other non-empty token changes
		/// nothing, and so does "vk" with no argument.
		/// </summary>
		[CommandConsole("virtualkey", alias = "vk", description = "Set mini/max virtual key -param[0] = 0/1", isSaveKey = true)]
		public void VirtualKey(String[] param)
		{
			if (param.Length > 1)
			{
				if (!String.IsNullOrEmpty(param[1]))
				{
					if (IsParapmToBool(param[1]))
					{
						if (ParapmToBool(param[1]))
						{
							_console.SetKeyBoardState(Console.VirtualKeyboardState.Max);
						}
						else
						{
							_console.SetKeyBoardState(Console.VirtualKeyboardState.Mini);
						}
					}
				}
				else
				{
					// An empty second token reapplies the current state: Mini stays Mini, and any
					// other state is set to Max.
					if (_console.GetKeyBoardState() == Console.VirtualKeyboardState.Mini)
					{
						_console.SetKeyBoardState(Console.VirtualKeyboardState.Mini);
					}
					else
					{
						_console.SetKeyBoardState(Console.VirtualKeyboardState.Max);
					}
				}
			}
		}

		/// <summary>
		/// Lists only primary-name entries, in dictionary order, so each command appears once. For
		/// close this logs "close -alias = cl -des = Close console"; the entry for help itself also
		/// carries " -quick".
		/// </summary>
		[CommandConsole("help", alias = "h", isQuick = true, description = "Show all console command")]
		public void ShowAllCommand(String[] param)
		{
			foreach (var cc in _commands)
			{
				if (!cc.Value.isAlias)
				{
					String str = cc.Value.attr.name;
					if (!String.IsNullOrEmpty(cc.Value.attr.alias))
						str += " -alias = " + cc.Value.attr.alias;
					if (cc.Value.attr.isQuick) 
						str += " -quick";
					if (cc.Value.attr.quickParam != null && cc.Value.attr.quickParam.Length > 0)
					{
						str += " -quickParam ";
						// Each quick parameter is followed by a space before the next flag is
						// appended.
						foreach (String p in cc.Value.attr.quickParam)
							str += p + " ";
					}
					if (!String.IsNullOrEmpty(cc.Value.attr.description)) 
					{
						str += " -des = "; 
						str += cc.Value.attr.description;
					}
					if (cc.Value.attr.isSaveKey)
					{
						str += " -isSaveKey";
					}
					DebugConsole.LogConsole(str);
				}
			}
		}

		[CommandConsole("clearlog", alias = "cll", description = "Clear log")]
		public void ClearLog(String[] param)
		{
			DebugConsole.Clear();
		}

		/// <summary>
		/// Requires a second token: "sol" alone throws IndexOutOfRangeException, which surfaces
		/// through DoCommand. Any token other than "1" or "true" stores false.
		/// </summary>
		[CommandConsole("startonload", alias = "sol", description = "Start console on load game -param[0] = 0/1", isSaveKey = true)]
		public void StartOnLoad(String[] param)
		{
			_console.SetOptKey("StartOnLoad", ParapmToBool(param[1]));
		}
		
		
		/// <summary>
		/// Uses the same token rules as startonload and writes the IsPaused option key.
		/// </summary>
		[CommandConsole("pauseapp", alias = "papp", description = "When open console all application paused -param[0] = 0/1", isSaveKey = true)]
		public void PauseApp(String[] param)
		{
			_console.SetOptKey("IsPaused", ParapmToBool(param[1]));
		}
		
	    /// <summary>
	    /// Deletes every key in both PlayerPrefs and ObscuredPrefs; nothing here restores them.
	    /// </summary>
	    [CommandConsole("rd", description = "Resets all player's data")]
		public void ResetData(String[] param)
		{
			DebugConsole.LogConsole("[Console] Resets all player's data");
			PlayerPrefs.DeleteAll();
			ObscuredPrefs.DeleteAll();
        }
        
		[CommandConsole("gb", description = "Get 10k units of biomass")]
		public void GetBiomass(String[] param)
		{
			// Adds 10000 to the stored biomass and saves at once. Without a storage instance
			// nothing changes and a failure line is logged.
			if (Reference.storage != null)
			{
				DebugConsole.LogConsole("[Console] Get 10k units of biomass");
				Reference.storage.biomassa += 10000;
				Reference.storage.Save ();
			}
			else
			{
				DebugConsole.LogConsole("[Console] Failed to get biomass");
			}			
		}

		#endregion] Commands

		#region Debug Commands

		[CommandConsole("bi", description = "Prints current bundle information")]
		public void ShowBundleInformation(String[] param)
		{
			DebugConsole.LogConsole(String.Format("[Console] id = {0}, version = {1}", DeviceTools.GetBundleIdentifier(), DeviceTools.GetBundleVersion()));
		}

		[CommandConsole("di", description = "Prints device information")]
		public void ShowDeviceInformation(String[] param)
		{
			DebugConsole.LogConsole(String.Format("[Console] {0}", AndroidTools.GetDeviceInfo().ToString()));
		}

	    [CommandConsole("lu", description = "Prints information about last update")]
	    public void ShowLastUpdate(String[] param)
	    {
		    // PlayerPrefs.GetString returns an empty string for an unset key, so a missing record
		    // prints empty values around the arrow.
		    DebugConsole.LogConsole(String.Format("[Console] last update was: {0} -> {1}", PlayerPrefs.GetString("Update/previousVersion"), PlayerPrefs.GetString ("Update/currentVersion")));
	    }

		[CommandConsole("sv", description = "Prints system version")]
		public void ShowSystemVersion(String[] param)
		{
			DebugConsole.LogConsole("[Console] System version is " + DeviceTools.GetSystemVersion());
		}

		[CommandConsole("sl", description = "Prints system language code")]
		public void ShowSystemLanguage(String[] param)
		{
			DebugConsole.LogConsole("[Console] System language is " + DeviceTools.GetSystemLanguage());
		}

		[CommandConsole("sc", description = "Prints system country code")]
		public void ShowSystemCountry(String[] param)
		{
			DebugConsole.LogConsole("[Console] System country is " + DeviceTools.GetSystemCountry());
		}

		[CommandConsole("pp", description = "Print useful application paths")]
		public void PrintPaths(String[] param)
		{
			DebugConsole.LogConsole(String.Format ("[Console] data path = {0}", Application.dataPath));
			DebugConsole.LogConsole(String.Format ("[Console] streaming path = {0}", Application.streamingAssetsPath));
			DebugConsole.LogConsole(String.Format ("[Console] persistent data path = {0}", Application.persistentDataPath));
			DebugConsole.LogConsole(String.Format ("[Console] temporary cache path = {0}", Application.temporaryCachePath));
		}

		[CommandConsole("ms", description = "Prints RAM and VRAM")]
		public void PrintsMemorySize(String[] param)
		{
			// SystemInfo reports both memory sizes in megabytes.
			DebugConsole.LogConsole(String.Format("[Console] RAM: {0}, VRAM: {1}", SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize));
		}

		[CommandConsole("mi", description = "Get memory info")]
		public void GetMemoryInfo(String[] param)
		{
			DebugConsole.LogConsole(String.Format ("[Console] {0}", AndroidTools.GetMemoryInfo().ToString()));
		}

		[CommandConsole("wi", description = "Get wifi info")]
		public void GetWifiInfo(String[] param)
		{
			DebugConsole.LogConsole(String.Format ("[Console] {0}", AndroidTools.GetWifiInfo().ToString()));
		}

		[CommandConsole("os", description = "Prints SystemInfo.operatingSystem")]
		public void PrintsOperatingSystem(String[] param)
		{
			DebugConsole.LogConsole("[Console] Operating System: " + SystemInfo.operatingSystem);
		}
		
		[CommandConsole("lng", description = "Get system language")]
		public void GetSystemLanguage(String[] param)
		{
			// Prints the name of Unity's Application.systemLanguage enum value, unlike sl, which
			// asks DeviceTools.
			DebugConsole.LogConsole("[Console] System language is " + Application.systemLanguage.ToString());
		}

		[CommandConsole("dpi", description = "Get Screen dpi")]
		public void GetDpi(String[] param)
		{
			DebugConsole.LogConsole("[Console] Screen dpi is " + Screen.dpi);
		}

		[CommandConsole("ds", description = "Prints define symbols")]
		public void PrintDefineSymbols(String[] param)
		{
			// The list is written here, not read from the build, and joins to "GOOGLE_STORE, UGUI,
			// UPD_4, UPD_6, PRODUCTION".
			String defineSymbolsString = ", ";
			var definesymbols = new List<string>();
			definesymbols.Add("GOOGLE_STORE");
			definesymbols.Add("UGUI");
			definesymbols.Add("UPD_4");
			definesymbols.Add("UPD_6");
			definesymbols.Add("PRODUCTION");

			DebugConsole.LogConsole("[Console] Scripting Define Symbols: " + String.Join(defineSymbolsString, definesymbols.ToArray()));
		}

		[CommandConsole("pml", description = "Test Popup Messages for New locations")]
		public void PopupMessagesLocation(String[] param)
		{
			// Opens one popup per stored location through the NewLocationMessage template, passing
			// that location's detail.
			foreach (var location in Reference.storage.locations)
				PopupMessagesManager.Create<StorageProperty.LocationDetail>("NewLocationMessage", location);
		}

		[CommandConsole("pmw", description = "Test Popup Messages for New Weapons")]
		public void PopupMessagesWeapon(String[] param)
		{
			// Opens one popup per stored weapon through the NewWeaponMessage template.
			foreach (var weapon in Reference.storage.weapons)
				PopupMessagesManager.Create<StorageProperty.WeaponDetail>("NewWeaponMessage", weapon);
		}

		[CommandConsole("sas", description = "Show Arsenal Screen")]
		public void ShowArsenalScreen(String[] param)
		{
			// Opens the arsenal screen over whichever GUI page is currently on top.
			ArsenalScreen.Create(Reference.gui.TopActivePage);
		}

		#endregion] Debug Commands

		#region Store commands

		[CommandConsole("tp", description = "Purchase android test product")]
		public void TestPurchaseProduct(String[] param)
		{
			// Purchases a fixed test product id through the store plugin.
			StorePlugin.Instance.PurchaseProduct("android.test.purchased");
			DebugConsole.LogConsole("[Console] Purchase android test product");
		}

		[CommandConsole("tr", description = "Refund android test products")]
		public void TestRefundedProduct(String[] param)
		{
			// Tests refunds by purchasing the refunded test product id; no separate refund call is
			// made.
			StorePlugin.Instance.PurchaseProduct("android.test.refunded");
			DebugConsole.LogConsole("[Console] Refund android test products");
		}

		[CommandConsole("pb", description = "Purchase biomass")]
		public void PurchaseBiomass(String[] param)
		{
			// pb and cb use the same product id, so running cb after pb targets the product just
			// bought.
			StorePlugin.Instance.PurchaseProduct("ru.zenmenix.clonefactory.biomass_0");
			DebugConsole.LogConsole("[Console] Purchase biomass");
		}

		[CommandConsole("cb", description = "Consume biomass")]
		public void ConsumeBiomass(String[] param)
		{
			StorePlugin.Instance.ConsumeProduct("ru.zenmenix.clonefactory.biomass_0");
			DebugConsole.LogConsole("[Console] Consume biomass");
		}

		#endregion] Store commands

		#region Social Commands

		[CommandConsole("sli", description = "LogIn to Social network")]
		public void SocialLogin(String[] param)
		{
			SocialPlugin.Instance.StartService(true, true);
			DebugConsole.LogConsole("[Console] LogIn to Social network");
		}

		[CommandConsole("slo", description = "LogOut from Social network")]
		public void SocialLogout(String[] param)
		{
			SocialPlugin.Instance.StopService();
			DebugConsole.LogConsole("[Console] LogOut from Social network");
		}

		[CommandConsole("sld", description = "Show social leaderboard UI")]
		public void ShowSocialLeaderboard(String[] param)
		{
			SocialPlugin.Instance.ShowLeaderboardUI();
			DebugConsole.LogConsole("[Console] Show social leaderboard UI");
		}

		[CommandConsole("ssg", description = "Show Select Saved Game UI")]
		public void ShowSelectSavedGameUI(String[] param)
		{
			SocialPlugin.Instance.ShowSelectSavedGameUI("Выбери сохраненку", 5, true, true);
			DebugConsole.LogConsole("[Console] Show Select Saved Game UI");
		}

		[CommandConsole("ra05", description = "Report Achievement 0.5")]
		public void ReportAchievement05(String[] param)
		{
			// The four ra commands differ only in the progress value passed; all of them report to
			// the same achievement id string.
			SocialPlugin.Instance.ReportProgress("ACHIEVEMENT_ID", 0.5);
			DebugConsole.LogConsole("[Console] Report Achievement 0.5");
		}

		[CommandConsole("ra1", description = "Report Achievement 1")]
		public void ReportAchievement1(String[] param)
		{
			SocialPlugin.Instance.ReportProgress("ACHIEVEMENT_ID", 1);
			DebugConsole.LogConsole("[Console] Report Achievement 1");
		}

		[CommandConsole("ra50", description = "Report Achievement 50%")]
		public void ReportAchievement50(String[] param)
		{
			SocialPlugin.Instance.ReportProgress("ACHIEVEMENT_ID", 50);
			DebugConsole.LogConsole("[Console] Report Achievement 50%");
		}

		[CommandConsole("ra100", description = "Report Achievement 100%")]
		public void ReportAchievement100(String[] param)
		{
			SocialPlugin.Instance.ReportProgress("ACHIEVEMENT_ID", 100);
			DebugConsole.LogConsole("[Console] Report Achievement 100%");
		}

		[CommandConsole("dts", description = "Fetch latest daily top scores from Parse.com")]
		public void FetchLatestDailyTopScores(String[] param)
		{
			SocialStorage.Instance.FetchLatestDailyTopScores(7);
			DebugConsole.LogConsole("[Console] Fetch latest daily top scores from Parse.com");
		}

		[CommandConsole("dus", description = "Fetch latest daily user scores from Parse.com")]
		public void FetchLatestDailyUserScores(String[] param)
		{
			SocialStorage.Instance.FetchLatestDailyUserScores(1);
			DebugConsole.LogConsole("[Console] Fetch latest daily user scores from Parse.com");
		}

		[CommandConsole("dbd", description = "Fetch daily bonus date from Parse.com")]
		public void GetLatestBonusDate(String[] param)
		{
			// Passes the local clock's current time.
			SocialStorage.Instance.FetchDailyBonusDate(DateTime.Now);
			DebugConsole.LogConsole("[Console] Fetch daily bonus date from Parse.com");
		}

		[CommandConsole("fsd", description = "Fetch server date from Parse.com")]
		public void FetchServerDate(String[] param)
		{
			SocialStorage.Instance.FetchServerDate();
			DebugConsole.LogConsole("[Console] Fetch server date from Parse.com");
		}

		[CommandConsole("tts", description = "Fetch todays top scores from Parse.com")]
		public void FetchTodaysTopScores(String[] param)
		{
			SocialStorage.Instance.FetchTodaysTopScores();
			DebugConsole.LogConsole("[Console] Fetch todays top scores from Parse.com");
		}

		#endregion] Social Commands

		#region App Invites Commands
		
		[CommandConsole("ai", description = "[Console] Open App Invites Window")]
		public void OpenAppInvites(String[] param)
		{
			// Title and message come from Localization keys. Two arguments are passed as null, and
			// the last is a fixed deep-link string.
			ZenmeNix.AppInvites.AppInvitesPlugin.Instance.Invite(Localization.Get("invitePeople"), Localization.Get("defaultInvitationMessage"), null, null, "android-app://ru.zenmenix.clonefactory/offers/500-points-of-biomass/");
			DebugConsole.LogConsole("[Console] Open App Invites Window");
		}

		[CommandConsole("ci", description = "[Console] Check Invitations")]
		public void CheckInvitations(String[] param)
		{
			ZenmeNix.AppInvites.AppInvitesPlugin.Instance.CheckInvitations();
			DebugConsole.LogConsole("[Console] Check Invitations");
		}
		
		#endregion] App Invites Commands
		
		#region Advert Commands

		[CommandConsole("sad", description = "Show Advert")]
		public void ShowAdvert(String[] param)
		{
			DebugConsole.LogConsole("[Console] Show Advert");
		}

		#endregion] Advert Commands

		#region LocalNotifications

		[CommandConsole("sn", description = "Show test local notification")]
		public void ShowLocalNotification(String[] param)
		{
		}

		[CommandConsole("cn", description = "Check for notifications")]
		public void CheckForNotification(String[] param)
		{
		}

		#endregion] LocalNotifications

		#region Cloud Commands

		[CommandConsole("xx", description = "Save game data to Cloud")]
		public void SaveGameDataToCloud(String[] param)
		{
			DebugConsole.LogConsole("[Console] Save game data to Cloud");
		}

		#endregion] Cloud Commands        

	}	
	

	
	/// <summary>
	/// Marks a public method for registration by CommandConsoleControl. DoCommand passes exactly
	/// one String[] argument, so the method must take one. Every field also feeds the help listing.
	/// </summary>
	public class CommandConsole : System.Attribute
	{
		/// <summary>
		/// The constructor always overwrites this value.
		/// </summary>
		public String name = String.Empty;
		public String alias;
		public bool   isQuick;
		public String[] quickParam;
		public String description;
		public bool   isSaveKey;

		public CommandConsole(String name)
		{
			// Lower-casing here means "Close" registers as "close"; a null name throws
			// NullReferenceException.
			this.name  = name.ToLower();
		}        
   }
}
