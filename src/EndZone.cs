/*
 * A trigger zone that freezes each persona entering it in FORCE_WAIT with the PREY emotion, then
 * reports that persona through the optional onEnter callback.
 */
using UnityEngine;
using System;

public class EndZone : MonoBehaviour 
{
    public Action<Persona> onEnter;

    private void OnTriggerEnter2D(Collider2D col)
    {
        Persona persona = col.GetComponent<Persona>();
        if (persona != null)
        {
            persona.state   = Persona.State.FORCE_WAIT;
            persona.emotion = Persona.Emotion.PREY;

            if (onEnter != null)
            {
                onEnter(persona);
            }
        }
    }
}
