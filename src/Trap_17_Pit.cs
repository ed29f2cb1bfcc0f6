/*
 * A pit monster driven by a small state machine. Anything entering its trigger while in WAIT
 * switches it to ATTACK, which enables the DamageZone during the "jawing" animation; when that
 * animation finishes, it returns to WAIT. A tap kills it (DEAD), which after timeRecovery seconds
 * moves it to UNDEAD, whose animation end also leads back to WAIT. The state setter calls
 * _SetState only on an actual change, so each transition's animation and sounds play once.
 */
using UnityEngine;

public class Trap_17_Pit : Trap {
    public SpawnEffect effectTouch;

    public enum State {
        UNDEFINED,
        WAIT, 
        ATTACK,
        UNDEAD,
        DEAD
    }

    public State state {
        get {
            return _state;
        }
        set {
            if (_state != value) {
                _state = value;
                _SetState(value);
            }
        }
    }

    State _state;

    DamageZone _damageZone;
    Transform _trSkeletonSprite;

    public float timeRecovery = 2f;



    protected override void Awake() {
        base.Awake();

        _damageZone = GetComponentInChildren<DamageZone>();
        _trSkeletonSprite = transform.Find("SkeletonSprite");

        SpriteSelect(_trSkeletonSprite.GetComponent<SkeletonAnimation>());
    }

    protected override void OnSpawn() {
        base.OnSpawn();

        // On the first spawn _state is UNDEFINED, so WAIT is applied. If the trap is already in
        // WAIT, the setter does nothing and the wait animation is not restarted.
        state = State.WAIT;
        CancelInvoke();

        Reference.mess.Send(GameEvent.TUTORIAL_TRAP, new MessageEvent("transform", transform));
    }

    void OnTriggerEnter2D(Collider2D col) {
        // Only WAIT reacts to entrants; ATTACK, UNDEAD and DEAD ignore them.
        switch (state) {
            case State.WAIT: {
                    state = State.ATTACK;
                    break;
                }
        }
    }

    public override void OnTouchBegin (Touch t) {
        if (state != State.DEAD) {
            OnDamage();

            // The touch effect is placed 10 units lower in z than the sprite.
            var pos = t.PositionWorld().SetZ(_trSkeletonSprite.position.z - 10f);
            effectTouch.Spawn(pos, Quaternion.identity);
        }
    }

    public void OnDamage() {
        if (state != State.DEAD) {
            sounds.Play("Hit");
            // The integer Random.Range excludes its upper bound, so this picks HitRandom1 to
            // HitRandom3.
            sounds.Play("HitRandom" + Random.Range(1, 4));
            state = State.DEAD;
        }
    }

    public void OnBombDamage() {
        if (state != State.DEAD) {
            OnDamage();
            // Entering DEAD has just scheduled the recovery on _timer; cancelling here removes it,
            // so a bomb-killed pit stays dead until its next spawn.
            _timer.CancelInvoke();
        }
    }

    protected override void OnAnimationCompleted() {
        // DEAD is not handled here, so "death_loop" keeps looping until the recovery timer fires.
        switch (state) {
            case State.ATTACK:
            case State.UNDEAD: {
                state = State.WAIT;
                break;
            }
        }
    }

    void _SetState(State st) {
        switch (st) {
            case State.WAIT: {
                SpritePlay("wait", true);
                _damageZone.enabled = false;
                sounds.Play("Wait", AudioOption.LOOP | AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            }

            case State.ATTACK: {
                SpritePlay("jawing", false);
                _damageZone.enabled = true;
                sounds.Play("Attack", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            }

            case State.UNDEAD: {
                SpritePlay("death_awoke2", false);
                _damageZone.enabled = false;
				gameObject.SendMessage("MarkerSetActive", true, SendMessageOptions.DontRequireReceiver);
                break;
            }

            case State.DEAD: {
                SpritePlay("death_tap", false);
                // The looping animation follows the one-shot tap animation.
                SpriteAddPlay("death_loop", true);
                _damageZone.enabled = false;
                _timer.Invoke(() => {
                    state = State.UNDEAD;
                }, timeRecovery);
                sounds.Play("Dead", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
				gameObject.SendMessage("MarkerSetActive", false, SendMessageOptions.DontRequireReceiver);
                break;
             }
        }
    }
}
