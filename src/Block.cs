using UnityEngine;

/// <summary>
/// A solid block of a level piece; its material chooses the hit effect of a weapon shot
/// (WEAPON_ATTACK "material": 0 flesh, 1 metal, as Touchable.TouchMaterial).
/// </summary>
public class Block : MonoBehaviour
{
    public enum MaterialType
    {
        Flesh = 0,
        Metal = 1
    }

    public MaterialType material;
}
