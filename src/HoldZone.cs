/*
 * While any mutant exists, holds personas that enter this trigger in FORCE_WAIT and releases them
 * to WAIT when they leave. When the level's mutant count drops from nonzero to zero, or the zone
 * is disabled, all held personas are released at once.
 */
using UnityEngine;
using System;

public class HoldZone : MonoBehaviourExtension 
{
    /// <summary>
    /// Mutant count from the last Update. Trigger callbacks read this cached value, not
    /// LevelManager directly.
    /// </summary>
    private int         _mutantCount = 0;
    private System.Collections.Generic.List<Persona> _persones = new System.Collections.Generic.List<Persona>();

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (_mutantCount > 0)
        {
            Persona persona = col.gameObject.GetComponent<Persona>();
            // Personas that are already force-waiting, perhaps held by something else, are
            // skipped, so this zone only releases the ones it froze.
            if (persona != null && !persona.isForceWait && !_persones.Contains(persona))
            {
                persona.state = Persona.State.FORCE_WAIT;
                _persones.Add(persona);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        Persona persona = col.gameObject.GetComponent<Persona>();
        if (persona != null && _persones.Contains(persona))
        {
            persona.state = Persona.State.WAIT;
            _persones.Remove(persona);
        }
    }

    public void Update()
    {
        int mutantCount = LevelManager.mutantCount;
        if (_mutantCount != mutantCount)
        {
            // Release happens only on the change to zero, not on every frame the count is zero.
            if (_mutantCount != 0 && mutantCount == 0)
            {
                _Free();
            }

            _mutantCount = mutantCount;
        }
    }
    private void OnDisable()
    {
        _Free();
    }

    private void _Free()
    {
        foreach (Persona persona in _persones)
        {
            // A held persona may have been destroyed, so it is checked for null before it is
            // reset.
            if (persona != null)
            {
                persona.state = Persona.State.WAIT;
            }
        }
        _persones.Clear();
    }
}
