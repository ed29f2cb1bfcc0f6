using UnityEngine;

/// <summary>
/// The pooled body left where a character died (Persona, NetDestinationPersonaShadow spawn it and
/// send it SetAnimation); it goes back to the pool after timeToDespawn seconds.
/// </summary>
public class PersonaDie : SpawnEffect
{
    /// <summary>
    /// Plays the named death animation once on the body's skeleton or sprite.
    /// </summary>
    void SetAnimation(string anim)
    {
        SkeletonAnimation skeleton = GetComponentInChildren<SkeletonAnimation>();
        if (skeleton != null) skeleton.state.SetAnimation(0, anim, false);
        tk2dSpriteAnimator sprite = GetComponentInChildren<tk2dSpriteAnimator>();
        if (sprite != null) sprite.Play(anim);
    }
}
