/*
 * Sets a texture resolution cap from the screen's longer side, then opens the configured next
 * scene if one is set.
 */
using UnityEngine;

public class TextureMipmap : MonoBehaviour {
    public string nextLevel;

    // Use this for initialization
    void Start()
    {
        int maxSide = Mathf.Max(Screen.width, Screen.height);

        // A 1024 px side gives log2 10 and limit 1, which is half size; 2048 or more gives 0.
        QualitySettings.masterTextureLimit = Mathf.Clamp(11 - Mathf.CeilToInt(Mathf.Log(maxSide, 2)), 0, 3);
        Debug.Log("[QualitySettings.masterTextureLimit]: " + QualitySettings.masterTextureLimit);

        if (!string.IsNullOrEmpty(nextLevel))
        {
            Application.LoadLevel(nextLevel);
        }
    }
}
