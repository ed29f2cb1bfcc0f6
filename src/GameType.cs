/// <summary>
/// Kind of network game GameNetworkManager connects to.
/// </summary>
public enum GameType
{
    COOPERATIVE
}
