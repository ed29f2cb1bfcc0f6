/*
 * Each time the object is enabled, it grows from half scale to full and fades every child
 * tk2dSprite from transparent to opaque white over 0.2 seconds. The tweens ignore Time.timeScale
 * and are killed once they finish.
 */
using UnityEngine;

using Holoville.HOTween;

public class UIUpgradeScreenBackAnim : MonoBehaviour
{
    public UIUpgradeScreenBackAnim()
    {

    }

    void OnEnable()
    {
        float duration = .2f;

        transform.localScale = Vector3.one * .5f;
        HOTween.To(transform, duration, new TweenParms().UpdateType(UpdateType.TimeScaleIndependentUpdate).AutoKill(true).Prop("localScale", Vector3.one));

        tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>();
        foreach (tk2dSprite sprite in sprites)
        {
            sprite.color = new Color(1f, 1f, 1f, 0f);
            HOTween.To(sprite, duration, new TweenParms().UpdateType(UpdateType.TimeScaleIndependentUpdate).AutoKill(true).Prop("color", Color.white));
        }
    }
}
