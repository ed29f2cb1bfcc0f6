using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNix
{
	/// <summary>
	/// Shared helpers of the game's windows and services.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// Prefix of the store's product ids: a shop item "biomass_1" is sold as
		/// PURCHASE_KEY_PREFIX + "biomass_1".
		/// </summary>
		public const string PURCHASE_KEY_PREFIX = "inapp.";

		/// <summary>
		/// Loads the prefab named name from Resources (from Resources/folder when a folder is given)
		/// and makes an instance of it, named like the prefab.
		/// </summary>
		public static GameObject InstantiateFromResources(string name, string folder = null)
		{
			string path = string.IsNullOrEmpty(folder) ? name : folder.TrimEnd('/') + "/" + name;
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("[Helpers] No prefab in Resources: " + path);
				return null;
			}
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
			go.name = prefab.name;
			return go;
		}

		/// <summary>
		/// A new object with the name and a component of the type.
		/// </summary>
		public static GameObject CreateGameObject(string name, Type componentType)
		{
			GameObject go = new GameObject(name);
			go.AddComponent(componentType);
			return go;
		}

		/// <summary>
		/// A coroutine step that waits the seconds in real time, so it also ends while the game is
		/// paused.
		/// </summary>
		public static IEnumerator PauseForSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end)
			{
				yield return null;
			}
		}

		public static string GetPurchaseItemFullKey(string shortKey)
		{
			return shortKey.StartsWith(PURCHASE_KEY_PREFIX, StringComparison.Ordinal) ? shortKey : PURCHASE_KEY_PREFIX + shortKey;
		}

		public static string GetPurchaseItemShortKey(string fullKey)
		{
			return fullKey.StartsWith(PURCHASE_KEY_PREFIX, StringComparison.Ordinal) ? fullKey.Substring(PURCHASE_KEY_PREFIX.Length) : fullKey;
		}

		/// <summary>
		/// English ordinal suffix of a rank: 1 "st", 2 "nd", 3 "rd", 11-13 and the rest "th".
		/// </summary>
		public static string GetOrdinalPluralSuffix(long number)
		{
			long n = Math.Abs(number);
			if (n % 100 >= 11 && n % 100 <= 13)
			{
				return "th";
			}
			switch (n % 10)
			{
				case 1: return "st";
				case 2: return "nd";
				case 3: return "rd";
				default: return "th";
			}
		}
	}
}
