/*
 * Shows an incubator screen on the front camera and plays the embryo's "hatch_full" Spine
 * animation once, then swaps to the persona skeleton when it completes. Both skeletons are
 * advanced by hand on each update, but only while their objects are active. The incubator and its
 * tube sprite are pinned to the swf anchor clips passed to Show.
 */
using System.Linq;

using UnityEngine;

using pumpkin.display;

public class UIIncubator : MonoBehaviourExtension
{
    SkeletonAnimation _persona;
    SkeletonAnimation _embrio;

    public UIIncubator ()
    {

    }

    public static void Show(string showScreen, MovieClip anchorIncubator, MovieClip anchorTube)
    {
        Reference.frontCamera.Show(showScreen);
        // Passing false leaves out inactive objects, so only an incubator that is active after the
        // Show call is found; otherwise nothing more happens.
        UIIncubator incubator = Reference.frontCamera.transform.GetComponentsInChildren<UIIncubator>(false).FirstOrDefault();
        if (incubator != null)
            incubator._Show(anchorIncubator, anchorTube);
    }

    public static void Hide()
    {
        Reference.frontCamera.Hide();
    }

    private void _Show(MovieClip anchorIncubator, MovieClip anchorTube)
    {
        gameObject.SetActive(true);

        _persona.gameObject.SetActive(false);
        _embrio.gameObject.SetActive(true);
        _embrio.state.SetAnimation(0, "hatch_full", false);
        _embrio.state.Complete += OnComplete;

        GetComponent<UISnapSpriteToSWF>().anchor = anchorIncubator;

        // The tube is looked up along a path under the parent; if it is absent, only the incubator
        // gets an anchor.
        Transform tube = transform.parent.Find ("Background2/BackgroundTupe");
        if (tube != null)
            tube.GetComponent<UISnapSpriteToSWF>().anchor = anchorTube;
    }

    void OnAwake()
    {
        // Both children must exist under these exact names for the update and show steps to work.
        _persona = transform.Find("Persona").GetComponent<SkeletonAnimation>();
        _embrio = transform.Find("Embrio").GetComponent<SkeletonAnimation>();
    }

    void OnUpdate()
    {
        if (_persona.gameObject.activeSelf)
            _persona.UpdateSkeleton(deltaTime);

        if (_embrio.gameObject.activeSelf)
            _embrio.UpdateSkeleton(deltaTime);
    }

    void OnComplete(object sender, Spine.CompleteArgs args)
    {
        _persona.gameObject.SetActive(true);
        _embrio.gameObject.SetActive(false);
    }
}
