/*
 * A captive persona trap that idles, plays an electroshock at random intervals, and on the first
 * touch begin releases a Persona 170 units above itself. _isSolution gates both the shock loop and
 * the release and is cleared on despawn.
 */
using UnityEngine;

public class Item_Persona : Trap
{
    public GameObject persona;
    public float timeElectroWaitMin = 0.5f;
    public float timeElectroWaitMax = 1;
    private bool _isSolution;

    protected override void Awake()
    {
        base.Awake();
        if (skeletonSprite == null)
        {
            SpriteSelect(transform.Find("SkeletonAnimation").GetComponent<SkeletonAnimation>());
        }
    }

    protected override void OnSpawn()
    {
        SpritePlay("wait", true);
        _timer.CancelInvoke();
        // The wait between shocks is drawn from timeElectroWaitMin to timeElectroWaitMax, which is
        // 0.5 to 1 second by default.
        _timer.Invoke(_Shock_Event, Random.Range(timeElectroWaitMin, timeElectroWaitMax));
    }

    public override void OnTouchBegin(Touch t)
    {
        if (!_isSolution)
        {
            _isSolution = true;
            SpritePlay("release");
            Reference.level.AddPersona(persona, transform.position + new Vector3(0, 170));
            sounds.Play("Clone");
        }
    }

    protected void _Shock_Event()
    {
        if (!_isSolution)
        {
            SpritePlay("electroshok");
            SpriteAddPlay("wait", true);
            // Reschedules itself, and the chain stops at the first call after the release.
            _timer.Invoke(_Shock_Event, Random.Range(timeElectroWaitMin, timeElectroWaitMax));
        }
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();
        _isSolution = false;
    }
}
