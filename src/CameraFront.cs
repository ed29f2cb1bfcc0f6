using UnityEngine;

/// <summary>
/// The camera that draws 3D/sprite screens in front of the uniSWF GUI (the incubator of the
/// upgrade screen). Its children are the screens: Show(name) turns the camera on and activates the
/// child with that name only; Hide turns the camera and every screen off.
/// </summary>
public class CameraFront : MonoBehaviour
{
    private Camera _camera;

    public Camera camera
    {
        get
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
            return _camera;
        }
    }

    public void Show(string screenName)
    {
        if (camera != null)
        {
            camera.enabled = true;
        }
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(child.name == screenName);
        }
    }

    public void Hide()
    {
        if (camera != null)
        {
            camera.enabled = false;
        }
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
