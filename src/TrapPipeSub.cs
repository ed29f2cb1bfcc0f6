/*
 * A pipe hazard whose damage zone is on while its effect factor is above 0.3. Points start at 1 on
 * spawn and Damage lowers them. Once the zone is off, Update drains the rest at one point per
 * second.
 */
using UnityEngine;

public class TrapPipeSub : MonoBehaviour
{
    public enum TypeSubTrap
    {
        GAS,
        FIRE
    }

    private const float _POINT_MAX = 1;
    public TypeSubTrap type;
    private EffectLerp _effect;
    private GameObject _damageZone;
    private float _point = 0;

    void Awake()
    {
        _effect = transform.Find("Effect").GetComponent<EffectLerp>();
        _damageZone = transform.Find("DamageZone").gameObject;
    }

    void OnSpawn()
    {
        _point = 1;
        Damage(0);
    }

    void Update()
    {
        if (_point > 0)
        {
            if (!_damageZone.activeSelf)
            {
                Damage(Time.deltaTime);
            }
        }
    }

    public void Damage(float point)
    {
        _point -= point;
        _effect.factor = _point / _POINT_MAX;
        // Example: Damage(0.75) leaves 0.25 and turns the zone off, and Update then drains the
        // points to zero in about 0.25 seconds.
        _damageZone.SetActive(_effect.factor > 0.3f);
    }
}
