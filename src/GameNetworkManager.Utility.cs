/*
 * Forwards play and pause to the level. In a network session it also mirrors them into the shared
 * session state.
 */
using System;
using System.Linq;
using UnityEngine;

// Методы работы с сетью, непосредственной относящиеся к игровой логике.
public partial class GameNetworkManager
{
    public void LocalPlay()
    {
        Reference.level.Play();
    }

    public void LocalPause()
    {
        Reference.level.Pause();

        if (isSelectNetwork)
        {
            Time.timeScale = 0f;
        }
    }

    /// <summary>
    /// Pause freezes time and sets the local isPause that _UpdateGameLogic watches. LocalPause
    /// freezes time without setting it.
    /// </summary>
    public void Pause()
    {
        Reference.level.Pause();

        if (isSelectNetwork)
        {
            Time.timeScale = 0f;

            if (local != null)
            {
                var info = local.Value;
                info.isPause = true;
            }
        }
    }

    public void Play()
    {
        Reference.level.Play();

        // Play clears the local isPause and leaves Time.timeScale unchanged here.
        if (isSelectNetwork)
        {
            if (local != null)
            {
                var info = local.Value;
                info.isPause = false;
            }
        }
    }

    public void ActivateEndPlace()
    {
        if (isSelectNetwork)
        {
            PopupMessagesManager.Create("Coop_WaitingForPlayer2Message");
        }
    }

    public void TeleportToPlayer2()
    {
        PersonaNetworkProxy player2 = PersonaNetworkProxy.insts.FirstOrDefault(p => p.type == NetworkProxy.Type.RECEIVER);

        if (player2 != null)
        {
            Vector3 spot = player2.transform.position;

            foreach (Persona p in Persona.instCounter)
            {
                // Every local persona moves to the first receiving proxy's position, each keeping
                // its own z.
                p.transform.position = spot.SetZ(p.transform.position.z);
            }
        }
    }
}
