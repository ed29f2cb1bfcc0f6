using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
    public Transform cubeA, cubeB;

    void Start()
    {
        // Set DOTween's general preferences (which will be used by all tweens, unless specified otherwise)
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // SetRelative makes the target an offset from the start; -1 loops forever, yoyoing back.
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
