/*
 * Lays out the child segments as a straight pipe from a start point toward an end point,
 * stretching them within fixed limits. SetPosition does all the work, and the positionEnd setter
 * runs it again with the current start.
 */
using UnityEngine;

public class PipeController : MonoBehaviour
{
    private const float _STEP_Z = 0.01f;
    private const float _SIZE_SEG = 55;
    private Transform[] _segs;
    public float paddingEnd = 0;

    private const float _SCALE_MAX = 2;
    private const float _LEN_MAX = 110;
    private const float _LEN_MIN = 38.5f;
    private Vector3 _positionEnd;

    private GameObject _go;

    private float _scale;

    void Awake()
    {
        _segs = transform.GetChilds();
        _go = new GameObject();
        _go.transform.parent = transform;
    }

    public void SetPosition(Vector3 start, Vector3 end)
    {
        transform.position = start;
        var len = (end - start).ZeroZ();
        // The length left after removing paddingEnd is clamped to between 38.5 and 110 units per
        // segment.
        len = len.normalized * Mathf.Clamp(len.magnitude - paddingEnd, _LEN_MIN * _segs.Length, _LEN_MAX * _segs.Length);
        // Example: two segments over 200 units give a scale of 200/110 ≈ 1.82, a segment length of
        // 100 and a step of (200-100)/1 = 100. The segments sit at 0 and 100, and the last one
        // ends at 200.
        _scale = Mathf.Clamp(len.magnitude / (_segs.Length * _SIZE_SEG), 1, _SCALE_MAX);
        var sizeLen = len.normalized * (_SIZE_SEG * _scale);
        // Each segment also steps 0.01 further in z than the one before.
        var pos = ((len - sizeLen) / (_segs.Length - 1)).SetZ(_STEP_Z);
        var rot = Quaternion.Euler(new Vector3(0, 0, len.Angle2D()));
        var scale = new Vector3(1, _scale, 1);
        for (int i = 0; i < _segs.Length; i++)
        {
            _segs[i].localPosition = pos * i;
            _segs[i].localRotation = rot;
            _segs[i].localScale = scale;
        }
        // paddingEnd is added back, so positionEnd is the clamped pipe end plus the padding along
        // the same direction.
        _positionEnd = start + len.normalized * (len.magnitude + paddingEnd);
    }

    public Vector3 positionStart
    {
        get { return transform.position; }
    }

    public Vector3 positionEnd
    {
        get { return _positionEnd; }
        set { SetPosition(positionStart, value); }
    }

    public float scale
    {
        get { return _scale; }
    }

    public Quaternion rotate
    {
        // Computed each time from the stored endpoints rather than cached.
        get { return Quaternion.Euler(new Vector3(0, 0, (positionEnd - positionStart).Angle2D())); }
    }
}
