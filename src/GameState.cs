/// <summary>
/// Page names of the GUI (GUIManager pages are components named after their class).
/// </summary>
public enum GameState
{
    StartScreen,
    LoadingScreen,
    ChoosePrototypeScreen,
    BeginScreen,
    MultiplayerCoopScreen,
    MultiplayerWaitScreen,
    GameScreen,
    PauseScreen,
    ShopScreen,
    UpgradeScreen,
    FinishScreen,
}
