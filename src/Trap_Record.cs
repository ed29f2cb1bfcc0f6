using UnityEngine;
using Spine;

/// <summary>
/// Запись. Что делать после взаимодействия
/// </summary>
public class Trap_Record : Trap {

    private Biomass _biomass;

    private bool _collect;


    protected override void Awake() {
        base.Awake();

        _biomass = transform.Find("Biomass3").GetComponent<Biomass>();

        SpriteSelect(transform.Find("Clone").GetComponent<SkeletonAnimation>());
    }

    /// <summary>
    /// Spawning only restores the idle animation and the collect flag; base.OnSpawn is not called
    /// here.
    /// </summary>
    protected override void OnSpawn() {
        SpritePlay("main", true);
        _collect = false;
    }

    private void OnTriggerEnter2D(Collider2D col) {
        // The first clone to enter sets the flag, so later entries are ignored.
        if(!_collect) {
            Persona persona = col.GetComponent<Persona>();
            if(persona != null) {
                SpritePlay("after_tap");

                _biomass.CollectThis();

                _collect = true;
            }
        }
    }
}
