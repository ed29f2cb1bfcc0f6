/*
 * Keeps a shared static count of FloorStair objects that are on or near the camera view, so
 * isOnScreen is true while at least one is.
 */
using UnityEngine;

public class FloorStair : MonoBehaviour 
{
    /// <summary>
    /// Records whether this instance is currently counted, so each instance adds or removes at most
    /// one from _flagCount.
    /// </summary>
    private bool _isFlag;
    private static int _flagCount = 0;

    private void Update()
    {
        Rect rect = Reference.cameraFollow.rectScreen;
        // Contains is called with the screen rect and a vector of minus a fifth of the screen
        // width in x.
        bool isNear = rect.Contains(Reference.camera.WorldToScreenPoint(transform.position), new Vector3(-rect.width * 0.2f, 0, 0));
        if (isNear)
        {
            if (!_isFlag)
            {
                _flagCount++;
                _isFlag = true;
            }
        }
        else
        {
            if (_isFlag)
            {
                _flagCount--;
                _isFlag = false;
            }
        }
    }
    private void OnEnable()
    {
        // The count is not changed here; the next Update adds this instance if it is near.
        _isFlag = false;
    }
    private void OnDisable()
    {
        // An instance that is disabled while counted removes itself, so the shared count does not
        // keep a stale entry.
        if (_isFlag)
        {
            _flagCount--;
            _isFlag = false;
        }
    }

    public static bool isOnScreen
    {
        get { return _flagCount != 0; }
    }
}
