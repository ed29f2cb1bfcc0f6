/// <summary>
/// The pooled body left where a character died (Persona, NetDestinationPersonaShadow spawn it and
/// send it SetAnimation); it goes back to the pool after timeToDespawn seconds.
/// </summary>
public class PersonaDie : SpawnEffect
{
}
