/*
 * Holds one Wi-Fi connection's BSSID, SSID and MAC address and formats all three into a single
 * labelled line for logging.
 */
using System;
using UnityEngine;

namespace ZenmeNix
{
	public struct WifiInfo
	{
		public	String bssid;                     // Basic Service Set Identifier
		public	String ssid;                      // Service Set Identifier
		public	String macAddress;

		public override string ToString ()
		{
			return String.Format("WifiInfo: bssid = {0}, ssid = {1}, macAddress = {2}", bssid, ssid, macAddress); 
		}
	}

}
