// Stand-in for Photon's ExitGames.Client.Photon.Hashtable (the key-value table PUN uses for custom properties).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }

		// Reading a missing key gives null instead of throwing, as Photon's table does.
		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		public override string ToString()
		{
			var parts = new List<string>();
			foreach (var pair in this) parts.Add(pair.Key + "=" + pair.Value);
			return "{" + string.Join(", ", parts) + "}";
		}
	}
}
