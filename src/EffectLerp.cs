using UnityEngine;

/// <summary>
/// Shows an effect with a strength of 0..1: the object is shown above 0 and scaled by the factor.
/// </summary>
public class EffectLerp : MonoBehaviour
{
    private float _factor;
    private Vector3 _scale = Vector3.one;
    private bool _isInit;

    public float factor
    {
        get { return _factor; }
        set
        {
            if (!_isInit)
            {
                _isInit = true;
                _scale = transform.localScale;
            }
            _factor = Mathf.Clamp01(value);
            transform.localScale = _scale * _factor;
        }
    }
}
