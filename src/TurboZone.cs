/*
 * On each physics step that a Persona stays in the trigger, passes factor (0.5 by default) to its
 * OnSlow, but only while this component is enabled.
 */
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Замедляет клоуна, который в ней находится
/// </summary>
public class TurboZone : MonoBehaviour {

	public float factor = 0.5F;


    protected void OnTriggerStay2D(Collider2D col) {
        if (enabled) {
            Persona persona = col.GetComponent<Persona>();
            if (persona != null) {
                persona.OnSlow(factor);
            }
        }
    }
}
