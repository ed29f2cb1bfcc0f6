/*
 * Turns network errors into a game stop. Awake wires onError to _ERROR, which freezes time and
 * disconnects on the first error. Partner-loss codes in an online room show a popup, and the
 * restart then waits for the popup-hidden listener that _ConnectInit registers. Any other code
 * shows an error screen whose callback, _Error_ShutDown, saves and restarts into the menu.
 */
using System;
using UnityEngine;

public partial class GameNetworkManager
{
    public event Action<PlayerInfo> onConnect;
    public event Action<PlayerInfo> onDisconnect;
    public event Action<PlayerInfo> onLocalConnet;
    public event Action<PlayerInfo> onLocalDisconnet;
    public event Action<string> onError;

    void _ERROR(string code)
    {
        if (!_isError)
        {
            _isError = true;
            Time.timeScale = 0f;

            // OnSwitchMaster and OnUpdate raise these prefixes to mean the partner left. Local
            // mode ignores them.
            if (code.StartsWith("[MCD]") || code.StartsWith("[APAD]"))
            {
                if (isConnectToRoom && !isModeLocal)
                {
                    PopupMessagesManager.Create("Coop_Player2DisconnectedMessage");
                    Disconnect();
                }
            }
            else
            {
                HelpersMessageScreen.Create(null, "Network error", code, null, false, false, _Error_ShutDown);
                Disconnect();
            }
        }
    }

    void _Error_ShutDown()
    {
        Reference.storage.Save();
        LoadingScreen.Show();

        if (Reference.gui != null)
        {
            // When a GUI exists the restart is deferred through GapInvoke, so the loading screen
            // shown above can appear first.
            Reference.gui.GapInvoke(() =>
            {
                if (Reference.app != null)
                {
                    Reference.app.RestartLoadMenuAndStartLocation();
                }
            });
        }
        else if (Reference.app != null)
        {
            Reference.app.RestartLoadMenuAndStartLocation();
        }
    }

    void _ConnectInit()
    {
        if (!Reference.mess.IsListen(GameEvent.POPUP_MESSAGE_HIDDEN, _PopUpHide_Event))
        {
            Reference.mess.Listen(GameEvent.POPUP_MESSAGE_HIDDEN, _PopUpHide_Event);
        }
    }
}
