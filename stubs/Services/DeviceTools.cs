// Stand-in for the game platform's DeviceTools / AndroidTools device plug-ins (bundle, system, device, memory and Wi-Fi facts): answers with facts of this machine.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

namespace ZenmeNix
{
	public static class DeviceTools
	{
		public static string GetBundleIdentifier() { return Application.identifier; }

		public static string GetBundleVersion() { return Application.version; }

		public static string GetSystemVersion() { return Environment.OSVersion.VersionString; }

		/// <summary>Two-letter ISO code of the machine's language, e.g. "en" ("en" when no locale is set, the C locale being English).</summary>
		public static string GetSystemLanguage()
		{
			var culture = CultureInfo.CurrentCulture;
			return string.IsNullOrEmpty(culture.Name) ? "en" : culture.TwoLetterISOLanguageName;
		}

		/// <summary>Two-letter ISO code of the machine's region, e.g. "US" (empty when no locale is set).</summary>
		public static string GetSystemCountry()
		{
			try
			{
				var culture = CultureInfo.CurrentCulture;
				return string.IsNullOrEmpty(culture.Name) ? string.Empty : new RegionInfo(culture.Name).TwoLetterISORegionName;
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}
	}

	public struct DeviceInfo
	{
		public string brand;
		public string manufacturer;
		public string model;
		public string product;
		public string device;
		public string release;
		public int sdkInt;

		public override string ToString()
		{
			return string.Format("DeviceInfo: brand = {0}, manufacturer = {1}, model = {2}, product = {3}, device = {4}, release = {5}, sdkInt = {6}", brand, manufacturer, model, product, device, release, sdkInt);
		}
	}

	public struct MemoryInfo
	{
		public long availMem;
		public long totalMem;
		public long threshold;
		public bool lowMemory;

		public override string ToString()
		{
			return string.Format("MemoryInfo: availMem = {0}, totalMem = {1}, threshold = {2}, lowMemory = {3}", availMem, totalMem, threshold, lowMemory);
		}
	}

	public static class AndroidTools
	{
		public static DeviceInfo GetDeviceInfo()
		{
			var os = Environment.OSVersion;
			var vendor = _ReadLine("/sys/class/dmi/id/sys_vendor");
			return new DeviceInfo
			{
				brand = vendor ?? os.Platform.ToString(),
				manufacturer = vendor ?? os.Platform.ToString(),
				model = _ReadLine("/sys/class/dmi/id/product_name") ?? Environment.MachineName,
				product = Environment.MachineName,
				device = Environment.MachineName,
				release = os.VersionString,
				sdkInt = os.Version.Major,
			};
		}

		/// <summary>Memory of this machine in bytes (from /proc/meminfo where there is one); low when under a tenth is free.</summary>
		public static MemoryInfo GetMemoryInfo()
		{
			long total = 0, avail = 0;
			try
			{
				foreach (var line in File.ReadLines("/proc/meminfo"))
				{
					if (line.StartsWith("MemTotal:")) total = _Kb(line);
					else if (line.StartsWith("MemAvailable:")) avail = _Kb(line);
				}
			}
			catch (Exception)
			{
			}
			if (total == 0)
			{
				var gc = GC.GetGCMemoryInfo();
				total = gc.TotalAvailableMemoryBytes;
				avail = Math.Max(0, total - gc.MemoryLoadBytes);
			}
			var threshold = total / 10;
			return new MemoryInfo { availMem = avail, totalMem = total, threshold = threshold, lowMemory = avail < threshold };
		}

		/// <summary>The network the machine is on: bssid is the MAC of the default gateway (the access point), macAddress the machine's own.
		/// The value is the game's WifiInfo (fields bssid, ssid, macAddress); it is typed dynamic because that type lives in the game.</summary>
		public static dynamic GetWifiInfo()
		{
			string bssid = _GatewayMac() ?? string.Empty;
			string mac = string.Empty;
			string ssid = string.Empty;
			try
			{
				var nic = NetworkInterface.GetAllNetworkInterfaces()
					.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
					.FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length == 6);
				if (nic != null)
				{
					mac = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
					ssid = nic.Name;
				}
			}
			catch (Exception)
			{
			}
			// With no gateway in the ARP table the machine's own address names the network.
			if (bssid.Length == 0) bssid = mac;
			return _MakeGameWifiInfo(bssid, ssid, mac);
		}

		static object _MakeGameWifiInfo(string bssid, string ssid, string mac)
		{
			Type type = null;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeof(AndroidTools).Namespace + ".WifiInfo", false);
				if (type != null) break;
			}
			if (type == null) return new WifiFacts { bssid = bssid, ssid = ssid, macAddress = mac };
			object info = Activator.CreateInstance(type);
			type.GetField("bssid")?.SetValue(info, bssid);
			type.GetField("ssid")?.SetValue(info, ssid);
			type.GetField("macAddress")?.SetValue(info, mac);
			return info;
		}

		// Used only when the game's WifiInfo type is not loaded.
		public class WifiFacts
		{
			public string bssid;
			public string ssid;
			public string macAddress;

			public override string ToString() { return string.Format("WifiInfo: bssid = {0}, ssid = {1}, macAddress = {2}", bssid, ssid, macAddress); }
		}

		static string _GatewayMac()
		{
			try
			{
				string gateway = null;
				foreach (var line in File.ReadLines("/proc/net/route").Skip(1))
				{
					var f = line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (f.Length > 2 && f[1] == "00000000")
					{
						var hex = Convert.ToUInt32(f[2], 16);
						gateway = string.Join(".", BitConverter.GetBytes(hex).Select(b => b.ToString()));
						break;
					}
				}
				if (gateway == null) return null;
				foreach (var line in File.ReadLines("/proc/net/arp").Skip(1))
				{
					var f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (f.Length > 3 && f[0] == gateway && f[3] != "00:00:00:00:00:00") return f[3].ToUpperInvariant();
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		static long _Kb(string line)
		{
			var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			long kb;
			return parts.Length > 1 && long.TryParse(parts[1], out kb) ? kb * 1024 : 0;
		}

		static string _ReadLine(string path)
		{
			try
			{
				if (!File.Exists(path)) return null;
				var text = File.ReadAllText(path).Trim();
				return text.Length == 0 ? null : text;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
