/*
 * A touchable trap that opens the arsenal screen when the local player touches it or when the
 * arsenal tutorial is closed, but only while at least one persona exists. In network mode it opens
 * the mini screen and leaves the level running. Otherwise it pauses a playing level and resumes it
 * when the screen closes.
 */
using System;
using UnityEngine;

public class Arsenal : Trap {
    #region extended method

    public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer) {
        if (isThisPlayer) {
            Reference.mess.Send(GameEvent.HIDE_TUTORIAL);
            OpenArsenal();
        }
    }

    #endregion

    private void OpenArsenal() {
        if (Persona.instCounter.Count > 0) {
            if (Reference.net.isSelectNetwork) {
                ArsenalScreen.CreateMini(Reference.gui.TopActivePage);
            }
            else {
                if (Reference.level.isPlay) {
                    Reference.level.Pause();
                }
                ArsenalScreen.Create(Reference.gui.TopActivePage, () => {
                    // The level is not resumed if a pause screen was opened in the meantime, so
                    // closing the arsenal cannot unpause it.
                    if (!Reference.gui.ActivePagesStack.Contains("PauseScreen")) {
                        Reference.level.Play();
                    }
                });
            }
        }
    }

    #region TUTORIAL

    protected override void OnSpawn() {
        base.OnSpawn();

        // The IsListen check keeps a respawned trap from registering the same handler twice.
        if (Reference.mess != null && !Reference.mess.IsListen(GameEvent.ARSENAL_TUTORIAL_CLOSED, OnArsenalTutorialClosed)) {
            Reference.mess.Listen(GameEvent.ARSENAL_TUTORIAL_CLOSED, OnArsenalTutorialClosed);
        }

        Reference.mess.Send(GameEvent.TUTORIAL_ARSENAL, new MessageEvent("transform", transform));
    }

    protected override void OnDespawn() {
        base.OnDespawn();

        if (Reference.mess != null) {
            Reference.mess.TryRemove(GameEvent.ARSENAL_TUTORIAL_CLOSED, OnArsenalTutorialClosed);
        }
    }

    private void OnArsenalTutorialClosed(MessageEvent e) {
        OpenArsenal();
    }

    #endregion
}
