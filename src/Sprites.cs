/*
 * A named list of sprites set in the inspector, so other code can look up a sprite by a string
 * key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Sprites : MonoBehaviour 
{
    [System.Serializable]
    public class SpriteDetail
    {
        public string name;
        public Sprite sprite;
    }

    public List<SpriteDetail> sprites;

    public Sprite GetSprite(string name)
    {
        // Find returns null when no entry matches, so the name is expected to exist.
        return sprites.Find(x => x.name == name).sprite;
    }

    public bool IsSprite(string name)
    {
        // SingleOrDefault throws if two entries share the name, so names must be unique.
        return sprites.SingleOrDefault(x => x.name == name) != null;
    }
}
