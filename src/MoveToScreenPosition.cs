using UnityEngine;

/// <summary>
/// Flies a spawned effect from its world position to a point of the screen (0..1 of its size) in
/// 1/speed seconds, then despawns it.
/// </summary>
public class MoveToScreenPosition : MonoBehaviour
{
    public float speed = 1f;
    public Vector2 screenPosition = new Vector2(0.1f, 0.9f);

    private Vector3 _from;
    private float _t;

    void OnSpawn()
    {
        _from = transform.position;
        _t = 0f;
    }

    void Update()
    {
        if (_t < 1f && Reference.camera != null)
        {
            _t = Mathf.Clamp01(_t + speed * Time.deltaTime);
            Vector3 to = Reference.camera.ScreenToWorldPoint(new Vector3(screenPosition.x * Screen.width, screenPosition.y * Screen.height, 0f));
            transform.position = Vector3.Lerp(_from, to.SetZ(_from.z), _t);
            if (_t >= 1f)
            {
                PoolObject po = GetComponent<PoolObject>();
                if (po != null)
                {
                    po.Despawn();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
