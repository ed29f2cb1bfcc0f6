/*
 * Keeps a Unity transform over a swf anchor clip. It maps the anchor's stage position through the
 * GUI scale and a y flip into front-camera world space, keeping its own z. With isFullTransform it
 * also copies the anchor's scale and rotation.
 */
using UnityEngine;

using pumpkin.display;

public class UISnapSpriteToSWF : MonoBehaviourExtension
{
    public bool isFullTransform;

    MovieClip _anchor;

    Camera _cacheCamera;

    public UISnapSpriteToSWF()
    {

    }

    void OnAwake()
    {
        _cacheCamera = Reference.frontCamera.camera;
    }

    void OnUpdate()
    {
        if (anchor != null)
        {
            transform.position = _cacheCamera.ScreenToWorldPoint(_FromUniSwfCoord(anchor.GetPositionStage())).SetZ(transform.position.z);

            if(isFullTransform)
            {
                transform.localScale = new Vector3(_anchor.scaleX, _anchor.scaleY);
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, _anchor.rotation));
            }
        }
    }

    Vector2 _FromUniSwfCoord(Vector2 pos)
    {
        // With scale 2 and screen height 600, stage (100,50) becomes pixel (200,500).
        pos *= Reference.gui.scale;
        pos.y = Screen.height - pos.y;
        return pos;
    }
    public MovieClip anchor
    {
        get
        {
            return _anchor;
        }
        set
        {
            _anchor = value;
            // Applies the position at once, so the sprite moves on assignment rather than on the
            // next update.
            OnUpdate();
        }
    }
}
