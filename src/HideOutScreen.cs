using UnityEngine;

/// <summary>
/// Класс для объектов, которые не обязаны покидать видимую область до того, как уничтожатся
/// Пепиноса. Если объектом вылетел слева и начал лететь назад, желательно его скрыть
/// </summary>
public class HideOutScreen : MonoBehaviour {

    private float _boundsMaxX;
    private Transform _transform;
    private CameraFollow _cameraFollow;
    private GameObject _gameObject;


    protected void Awake() {
        GenerationObject genObj = GetComponent<GenerationObject>();
        Bounds renderBounds = genObj.renderBounds;
        Bounds bounds = genObj.bounds;

        _gameObject = gameObject;
        // The larger of the render and physics extents is used so the object is hidden only once
        // both are past the left edge of the camera.
        _boundsMaxX = Mathf.Max(renderBounds.max.x, bounds.max.x);
        _transform = transform;
        _cameraFollow = Reference.cameraFollow;
    }

    /// <summary>
    /// The object is shown again on each spawn, since Update only ever hides it.
    /// </summary>
    protected void OnSpawn() {
        _gameObject.SetActive(true);
    }

    protected void Update() {
        if(_transform.position.x + _boundsMaxX < _cameraFollow.rectWorldOffset.xMin) {
            _gameObject.SetActive(false);
        }
    }
}
