/// <summary>
/// Build options and the addresses the about screen opens.
/// </summary>
public static class Labels
{
    /// <summary>
    /// Shows the multiplayer button on the start screen.
    /// </summary>
    public static readonly bool isMultiplayer = true;

    public const string linkEula = "https://example.com/eula";
    public const string linkTos = "https://example.com/tos";
    public const string linkPolicy = "https://example.com/privacy";
    public const string linkRate = "market://details?id=com.example.game";
    public const string linkSite = "https://example.com";
}
