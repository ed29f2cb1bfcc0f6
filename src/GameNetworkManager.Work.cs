using System.Linq;
using UnityEngine;

// Методы работы с сетью, непосредственной относящиеся к игровой логике.
public partial class GameNetworkManager
{
    /// <summary>
    /// Matches on Photon player ID.
    /// </summary>
    public bool IsPlayer(int id)
    {
        return _players.Any(delegate(PlayerInfo p) { return p.id == id; });
    }

    public PlayerInfo GetPlayer(int id)
    {
        // Returns the default value when no player matches.
        return _players.FirstOrDefault(delegate(PlayerInfo p) { return p.id == id; });
    }
}
