// The scene set-ups: the root objects and components each scene of the game holds (its art is not here).
using System;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(Runner.FIRST_SCENE, Init);
    }

    /// <summary>The bootstrap scene: TextureMipmap sets the texture quality and loads the start scene.</summary>
    static void Init()
    {
        Root("Init", typeof(TextureMipmap)).GetComponent<TextureMipmap>().nextLevel = "Start";
    }

    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }
}
