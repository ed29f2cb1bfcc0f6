using UnityEngine;

/// <summary>
/// A pooled zone left by a completed trap (LevelManager.AddExpaPlace). The first character that
/// enters it collects expa: GameEvent.EXPA is sent with "expa" and "target", the character gets
/// OnExpa, and the zone goes back to the pool.
/// </summary>
public class ExpaZone : PoolObject
{
    public float expa;

    private bool _isCollected;

    private void OnSpawn()
    {
        _isCollected = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_isCollected)
        {
            return;
        }

        Persona persona = other.GetComponentInParent<Persona>();
        if (persona != null)
        {
            _isCollected = true;
            Reference.mess.Send(GameEvent.EXPA, new MessageEvent("expa", expa, "target", persona.transform));
            persona.SendMessage("OnExpa", SendMessageOptions.DontRequireReceiver);
            Despawn();
        }
    }
}
