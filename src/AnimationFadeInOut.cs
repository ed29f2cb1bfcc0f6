/*
 * Scales a window up from zero width and height when it is enabled, and back down before hiding
 * it, using DOTween tweens that ignore Time.timeScale.
 */
using UnityEngine;
using DG.Tweening;

public class AnimationFadeInOut : MonoBehaviour {
    public float time = 0.5f; // thời gian

    Vector3 _initScale; // tỷ lệ ban đầu

    void Awake ()
    { 
        _initScale = transform.localScale;
        // Awake runs before OnEnable, so the original scale is saved before the first grow from
        // zero.
        transform.localScale = new Vector3(0, 0, _initScale.z);
    }

    public void FadeIn()
    {
        gameObject.SetActive(true);
        transform.DOKill();
        transform.DOScale(_initScale, time).SetEase(Ease.OutSine).SetUpdate(true);
    }

    public void FadeOut(System.Action onComplete)
    {
        // Stops an unfinished fade-in so only the shrink drives the scale.
        transform.DOKill();
        transform.DOScale(new Vector3(0, 0, _initScale.z), time).SetEase(Ease.InSine).SetUpdate(true).OnComplete(() => _OnComplete(onComplete));
    }

    // bật hiển thị cửa sổ
    void OnEnable()
    {
        // hoạt cảnh hiển thị
        FadeIn();
    }

    void _OnComplete(System.Action onComplete)
    {
        gameObject.SetActive(false);
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
