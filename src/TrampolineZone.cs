/*
 * A trigger zone that applies force to each Persona entering it and then raises catchUnit with
 * that Persona.
 */
using System;
using UnityEngine;

public class TrampolineZone : MonoBehaviour
{
    public Vector2 force;

    void OnTriggerEnter2D(Collider2D col)
    {
        var persona = col.GetComponent<Persona>();
        if (persona != null)
        {
            persona.OnTrampolineForce(force);
            if (catchUnit != null)
            {
                catchUnit(persona);
            }
        }
    }

    public event Action<Persona> catchUnit;
}
