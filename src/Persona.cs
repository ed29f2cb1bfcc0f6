/*
 * Drives one runner clone: a physics body run as a state machine, with a two-part health pool, a
 * speed that drops when the clone is crowded, and scripted jump, climb and boost-fly moves. Every
 * state change goes through the state property. Its setter calls _SetState to play animations and
 * sounds, and _SetState may chain straight into a further state. Update then runs _BehaviorUnit
 * every frame for the current state, and runs life regeneration, speed refresh and the off-screen
 * check every _delay frames. Callers push in through the On* methods and message-bus events, and
 * the clone reports damage, death and weapon animation back on that bus. All live clones share the
 * static _instCounter list: OnSpawn fills it, OnDespawn and OnDestroy remove from it, and speed
 * refresh and the position lookups read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Persona : SpriteObject
{
    #region Instance Methods

    #region Public Methods
    /// <summary>
    /// Fills both health pools to their current maxima, which are read from storage values; the
    /// property setters redraw the bar when a value changes.
    /// </summary>
    public void RestoreLife() {
        life = lifeMax;
        regenLife = regenLifeMax;
    }

    #region OnEvents
    /// <summary>
    /// Entering BOOST_FLY_BEGIN turns colliders off, sets the kinematic flag and places the clone
    /// near the camera; _BehaviorUnit then moves it forward by hand until OnBoostFlyEnd.
    /// </summary>
    public void OnBoostFlyBegin() {
        state = State.BOOST_FLY_BEGIN;
    }
    /// <summary>
    /// BOOST_FLY_END pushes the clone forward, turns colliders back on and drops it into FALL
    /// inside the same setter call.
    /// </summary>
    public void OnBoostFlyEnd() {
        state = State.BOOST_FLY_END;
    }
    public void OnExpa() {
        sounds.Play("XpUp");
    }
    /// <summary>
    /// Attacks are refused while dead or in any climb step, so a scripted climb is never cut short;
    /// OnAnimationCompleted returns the state to UNDEFINED once the one-shot animation ends.
    /// </summary>
    public void OnThrowBomb() {
        if (!isDeath && !isClimb) {
            state = State.THROW_BOMB;
        }
    }
    /// <summary>
    /// Same guard as bomb throwing; while SHOOT_GUN plays, _BehaviorUnit keeps accelerating the
    /// clone toward speedNeed.
    /// </summary>
    public void OnAttackGun() {
        if (!isDeath && !isClimb) {
            state = State.SHOOT_GUN;
        }
    }
    public void OnAttackFist() {
        if (!isDeath && !isClimb) {
            state = State.SHOOT_FIST;
        }
    }
    /// <summary>
    /// Gun hits ignore armor and count as fire, so a lethal one ends in DEATH_FIRE.
    /// </summary>
    public void OnDamageGun(float power) {
        OnDamage(power, DamageZone.ArmorType.IGNORE, DamageZone.EffectType.FIRE);
    }
    /// <summary>
    /// Damage scales with the full health pool. With lifeMax 10, regenLifeMax 10 and factor 0.5 the
    /// hit is 10, which a full regenLife of 10 absorbs completely, leaving life at 10.
    /// </summary>
    public void OnDoctorEvilAttack(float factor) {
        OnDamage((lifeMax + regenLifeMax) * factor, DamageZone.ArmorType.IGNORE, DamageZone.EffectType.FIRE);
    }
    public void OnDamage(float power, DamageZone.ArmorType armorType, DamageZone.EffectType effectType) {
        OnDamage(power, armorType, effectType, DamageZone.SpecialType.NONE);
    }
    /// <summary>
    /// Damage drains regenLife first, and the regenLife setter moves any shortfall into life, so
    /// life is checked only after the subtraction. Example: life 10, regenLife 5 and power 8 leave
    /// regenLife 0 and life 7. Nothing here runs while the shield is active.
    /// </summary>
    public void OnDamage(float power, DamageZone.ArmorType armorType, DamageZone.EffectType effectType, DamageZone.SpecialType specialType) {
        if (!_isImmortal) {
            _specialType = specialType;
            regenLife -= power;
            if (life <= 0f) {
                OnDie(effectType);
            } else if (state == State.WALK || state == State.RUN || state == State.WAIT || state == State.UNDEFINED) {
                switch (effectType) {
                    case DamageZone.EffectType.BLOOD:
                        state = State.DAMAGE_BlOOD;
                        break;
                    case DamageZone.EffectType.FIRE:
                        state = State.DAMAGE_FIRE;
                        break;
                    case DamageZone.EffectType.ICE:
                        state = State.DAMAGE_ICE;
                        break;
                    case DamageZone.EffectType.POISON:
                        state = State.DAMAGE_POISON;
                        break;
                    case DamageZone.EffectType.SQUASHED:
                        state = State.DAMAGE_SQUASHED;
                        break;
                    default:
                        state = State.DAMAGE;
                        break;
                }
            }
            // Sent on every unshielded hit, lethal or not. isDie is evaluated after OnDie, whose
            // death states set _isDeath inside the state setter.
            Reference.mess.Send(GameEvent.CLONE_DAMAGE, new MessageEvent("state", state.ToString(), "type", specialType, "isDie", _isDeath || IsDeathState(state), "power", power));
        }
    }
    /// <summary>
    /// _CENTER_OFFSET.y raises the target, so the clone's position ends that far above the given
    /// point. Setting _isMustUseClimb lets a landing next to a JumpClimb wall go straight into
    /// CLIMB from JUMP_END. Ignored once dead; typeAnim -1 picks a random jump animation.
    /// </summary>
    public void OnJump(Vector3 targetPosition, int typeAnim = -1, float speedFactor = 1f, float heightFactor = 1f) {
        if (!isDeath) {
            _jumpSpeedFactor = speedFactor;
            _jumpHeightFactor = heightFactor;
            _BehaviorJump(targetPosition + new Vector3(0f, _CENTER_OFFSET.y), typeAnim);
            _isMustUseClimb = true;
        }
    }
    /// <summary>
    /// Allowed only from WAIT, RUN or WALK, and only when a random roll falls below storage
    /// agility0A; every call rolls again, unlike _IsUseAgilityById.
    /// </summary>
    public void OnAgility(Vector3 targetPosition) {
        if ((state == State.WAIT || state == State.RUN || state == State.WALK) && _IsUseAgility()) {
            _jumpSpeedFactor = 1f;
            _jumpHeightFactor = 1f;
            _BehaviorJump(targetPosition + new Vector3(0f, _CENTER_OFFSET.y));
            _isMustUseClimb = true;
        }
    }
    /// <summary>
    /// Each axis moves 70% of the way toward its target. With vertical speed -200 and power.y 600,
    /// y becomes 480, because the old vertical speed is taken as its absolute value, which turns a
    /// falling clone around. Passing through UNDEFINED forces _SetState(TRAMPOLINE) to run even
    /// while already bouncing, replaying the jump animation and sound.
    /// </summary>
    public void OnTrampolineForce(Vector2 power) {
        Vector2 velocity = rigidbody2D.velocity;
        velocity.x = Mathf.Lerp(velocity.x, speedNeed, 0.7f);
        velocity.y = Mathf.Lerp(Mathf.Abs(velocity.y), power.y, 0.7f);
        rigidbody2D.velocity = velocity;
        state = State.UNDEFINED;
        state = State.TRAMPOLINE;
    }
    /// <summary>
    /// The factor reaches speedNeed at the next speed refresh. Each call restarts the 0.2 s timer,
    /// so repeated calls keep the clone slowed, and the factor returns to 1 only 0.2 s after the
    /// last call. _timer is ticked in Update.
    /// </summary>
    public void OnSlow(float factor) {
        _speedNeedFactor = factor;
        if (_timer.IsInvoke(_SpeedNeedFactorTo1)) {
            _timer.CancelInvoke(_SpeedNeedFactorTo1);
        }
        _timer.Invoke(_SpeedNeedFactorTo1, 0.2f);
    }
    /// <summary>
    /// Instant velocity change, not scaled by frame time, unlike _AddAccelerator.
    /// </summary>
    public void OnAddForce(Vector2 power) {
        rigidbody2D.velocity += power;
    }
    /// <summary>
    /// Death states start the death effect and despawn from inside _SetState. BLOOD and any other
    /// unlisted effect map to plain DEATH, which despawns without the PersonaDie effect or the
    /// achievement count.
    /// </summary>
    public void OnDie(DamageZone.EffectType effectType) {
        switch (effectType) {
            case DamageZone.EffectType.FIRE:
                state = State.DEATH_FIRE;
                break;
            case DamageZone.EffectType.ICE:
                state = State.DEATH_ICE;
                break;
            case DamageZone.EffectType.POISON:
                state = State.DEATH_POISON;
                break;
            case DamageZone.EffectType.SQUASHED:
                state = State.DEATH_SQUASHED;
                break;
            case DamageZone.EffectType.ACID:
                state = State.DEATH_ACID;
                break;
            case DamageZone.EffectType.JAW:
                state = State.DEATH_JAW;
                break;
            case DamageZone.EffectType.DEEP:
                state = State.DEATH_DEEP;
                break;
            default:
                state = State.DEATH;
                break;
        }
    }
    /// <summary>
    /// While in CATCH, _BehaviorUnit zeroes velocity every frame; OnCatchEnd hands control back
    /// through FALL.
    /// </summary>
    public void OnCatch() {
        state = State.CATCH;
    }
    public void OnCatchEnd() {
        state = State.FALL;
    }
    /// <summary>
    /// Entering IN_BUMBBLE restores any saved velocity; _BehaviorUnit has no per-frame work for
    /// that state.
    /// </summary>
    public void OnBubble() {
        state = State.IN_BUMBBLE;
    }
    public void OnBubbleEnd() {
        state = State.FALL;
    }
    #endregion

    #endregion

    #region Private Methods
    /// <summary>
    /// Both clipped sprites share one scale of lifeMax plus regenLifeMax. The first covers life
    /// from the left, and the second starts where the first ends. Example: maxima 10 and 10, life
    /// 10 and regenLife 5 give widths 0.5 and 0.25, so the second bar spans 0.5 to 0.75.
    /// </summary>
    private void _RefreshLifeBar() {
        float fullSize = lifeMax + regenLifeMax;
        float factorLife = Mathf.InverseLerp(0f, fullSize, _life);
        float factorLife2 = Mathf.InverseLerp(0f, fullSize, _regenLife);
        _spriteLifeBar.ClipRect = new Rect(0f, 0f, factorLife, 1f);
        _spriteLifeBar2.ClipRect = new Rect(factorLife, 0f, factorLife2, 1f);
    }
    /// <summary>
    /// Shifts both ends of the current scripted move by the event's delta, so a jump or climb in
    /// progress keeps its path relative to the moved positions.
    /// </summary>
    private void Overflow_Prevent_Event(MessageEvent e) {
        Vector3 delta = (Vector3)e["delta"];
        _animationPositions.value1 += delta;
        _animationPositions.value2 += delta;
    }
    /// <summary>
    /// Runs only every _delay frames, so the rate is multiplied by _delay to give about
    /// regenLifeRecoverySpeed units per second: 5 × 2 × deltaTime on each call. The setter clamps
    /// the result at regenLifeMax.
    /// </summary>
    private void _RegenLifeRecovery() {
        regenLife += regenLifeRecoverySpeed * _delay * Time.deltaTime;
    }
    /// <summary>
    /// Covers the Collider2D components on this object found in Awake, not those on children.
    /// </summary>
    private void _ColliderEnabled(bool isEnable) {
        for (int i = 0; i < _colliders.Length; i++) {
            _colliders[i].enabled = isEnable;
        }
    }
    /// <summary>
    /// Forwards the bus event to ShieldActive, which restarts the five-second immortality.
    /// </summary>
    private void _ShieldActive_Event(MessageEvent e) {
        ShieldActive();
    }
    /// <summary>
    /// A weapon shot at a monster: the clone nearest to the target plays the shot and tells the
    /// network copy (WEAPON_ATTACK_ANIMATION with a Vector2 target and an int material).
    /// </summary>
    private void _WeaponAttack_Event(MessageEvent e) {
        // The event value is unboxed as Vector3, so it must hold exactly that type; its z is
        // dropped by the conversion to Vector2.
        Vector2 target = (Vector3)e["target"];
        // Every clone receives the event, but only the clone nearest the target answers; if that
        // clone is dead, no clone answers.
        if (!isDeath && weapon != StorageProperty.WeaponDetail.Weapon.NONE && GetInstByNearPosition(target) == this) {
            // Only locomotion states show the shot and then loop back to run or walk; in any other
            // state only the message is sent.
            if (state == State.RUN || state == State.WALK || state == State.WAIT) {
                SpritePlay("shoot_" + GetWeaponName(weapon));
                SpriteAddPlay(_isRun ? "run" : "walk", true);
            }
            // Convert.ToInt32 accepts any convertible numeric value stored under "material".
            Reference.mess.Send(GameEvent.WEAPON_ATTACK_ANIMATION, new MessageEvent("target", target, "material", System.Convert.ToInt32(e["material"])));
        }
    }
    /// <summary>
    /// Called by name from ShieldActive through MonoBehaviour.Invoke.
    /// </summary>
    private void _ShieldDeactive() {
        _isImmortal = false;
    }
    #endregion

    #endregion

    #region Unity Methods

    #region OnEvents
    /// <summary>
    /// The three subscriptions exist only while the component is enabled; OnDisable removes the
    /// same handlers.
    /// </summary>
    private void OnEnable() {
        Reference.mess.Listen(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
        Reference.mess.Listen(GameEvent.SHIELD_ACTIVE, _ShieldActive_Event);
        Reference.mess.Listen(GameEvent.WEAPON_ATTACK, _WeaponAttack_Event);
    }
    private void OnDisable() {
        // Removal is skipped when the bus is null.
        if (Reference.mess != null) {
            Reference.mess.Remove(GameEvent.OVERFLOW_PREVENT, Overflow_Prevent_Event);
            Reference.mess.Remove(GameEvent.SHIELD_ACTIVE, _ShieldActive_Event);
            Reference.mess.Remove(GameEvent.WEAPON_ATTACK, _WeaponAttack_Event);
        }
    }
    /// <summary>
    /// Any collision ends a scripted jump early through JUMP_ANIMATION_END. During the climb
    /// animation a collision restores the saved velocity, returns the clone to walk or run and
    /// starts a 0.3 s cooldown, which stops the floor branch of _BehaviorUnit from starting another
    /// climb at once.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col) {
        switch (state) {
            case State.JUMP_ANIMATION:
                state = State.JUMP_ANIMATION_END;
                break;
            case State.CLIMB_ANIMATION:
                _RestoreParamRigidbody();
                state = _GetStateWalkOrRun();
                _climbTimeIntervalWait = _CLIMB_TIME_INTERVAL_WAIT_MAX;
                break;
        }
    }
    /// <summary>
    /// A clone that leaves the screen is despawned, except during boost fly, where the check is
    /// re-armed so it runs again in the next periodic slot.
    /// </summary>
    private void OnScreenLeave() {
        if (state != State.BOOST_FLY_BEGIN) {
            DespawnThis();
        } else {
            _isActiveEventOnScreenLeave = true;
        }
    }
    /// <summary>
    /// A clone made by Instantiate instead of the pool gets no OnSpawn, so it starts here.
    /// </summary>
    protected override void Start() {
        base.Start();
        if (!_instCounter.Contains(this)) {
            OnSpawn();
        }
    }
    /// <summary>
    /// Resets per-life state for a clone taken from the pool or started by Start. Colliders are
    /// enabled and the kinematic flag is cleared before the quick-scroll check, so that
    /// BOOST_FLY_BEGIN can turn them off again. In the reverse order a boosting clone would stay
    /// collidable. The clone is added to _instCounter at most once, even if this runs twice.
    /// </summary>
    private void OnSpawn() {
        _isDespawnRequest = false;
        if (!_instCounter.Contains(this)) {
            _instCounter.Add(this);
        }
        _isActiveEventOnScreenLeave = true;
        _isMustUseClimb = false;
        RestoreLife();
        _rigidbody2D.velocity = Vector3.zero;
        _isKinematic = false;
        _tempRigidbodyVelocity = Vector3.zero;
        _speedNeedFactor = 1f;
        _ColliderEnabled(true);
        if (Reference.level.isQuickScroll) {
            OnBoostFlyBegin();
        }
        _isDeath = false;
        _specialType = DamageZone.SpecialType.NONE;
        _emotion = Emotion.NONE;
        // Clears the Spine animation tracks, so no animation from the previous life keeps playing.
        skeletonSprite.state.ClearTracks();
    }
    /// <summary>
    /// With an animation name, the clone raises onPrepareDespawn, counts one kill toward the
    /// achievement and spawns a PersonaDie effect at its position with z set to zero, passing the
    /// animation name by SendMessage. Without a name it only despawns. _isDespawnRequest lets
    /// OnDestroy tell a requested despawn from any other destroy.
    /// </summary>
    private void DespawnThis(string anim = null) {
        if (!string.IsNullOrEmpty(anim)) {
            if (onPrepareDespawn != null) {
                onPrepareDespawn(anim);
            }
            Reference.achievement.IncAchievement("groupCloneKiller", 1);
            personaDie.GetComponent<PersonaDie>()
                .Spawn(_transform.position.ZeroZ(), Quaternion.identity)
                .SendMessage("SetAnimation", anim);
        }
        _isDespawnRequest = true;
        Despawn();
    }
    /// <summary>
    /// A clone made by Instantiate (BridgeNetworkManager) is not destroyed through the pool, so it
    /// gets no OnDespawn; its despawn is finished here. Other destroys only forget the clone.
    /// </summary>
    private void OnDestroy() {
        if (_isDespawnRequest && _instCounter.Contains(this)) {
            OnDespawn();
        }
        _instCounter.Remove(this);
    }
    /// <summary>
    /// Clears the kinematic flag and velocity of the body and resets the three trigger counters, so
    /// a reused clone starts without old contacts. CLONE_DIE carries the last state name and the
    /// special type of the last hit, and is not sent when the bus is null.
    /// </summary>
    private void OnDespawn() {
        _instCounter.Remove(this);
        _rigidbody2D.isKinematic = false;
        _rigidbody2D.velocity = Vector3.zero;
        _triggerFloor0.Reset();
        _triggerFloor1.Reset();
        _triggerSeeDown.Reset();
        if (Reference.mess != null) {
            Reference.mess.Send(GameEvent.CLONE_DIE, new MessageEvent("state", _state.ToString(), "type", _specialType));
        }
    }
    /// <summary>
    /// Caches components and the trigger, life-bar and skeleton children under "Body". If one is
    /// missing, Find returns null and the following GetComponent throws. _BOOST_FLY_DELTA is drawn
    /// once per instance, within ±40 on each axis, so boosting clones keep separate offsets from
    /// the shared camera point.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        _rigidbody2D = rigidbody2D;
        _transform = transform;
        _colliders = GetComponents<Collider2D>();
        _BOOST_FLY_DELTA = new Vector3(UnityEngine.Random.Range(-40f, 40f), UnityEngine.Random.Range(-40f, 40f));
        Transform body = _transform.Find("Body");
        _triggerFloor0 = body.Find("TriggerFloor0").GetComponent<CounterCollision>();
        _triggerFloor1 = body.Find("TriggerFloor1").GetComponent<CounterCollision>();
        _triggerSeeDown = body.Find("TriggerSeeDown").GetComponent<CounterCollision>();
        _spriteLifeBar = body.Find("LifeBarFront").GetComponent<tk2dClippedSprite>();
        _spriteLifeBar2 = body.Find("LifeBarFront2").GetComponent<tk2dClippedSprite>();
        SpriteSelect(body.Find("SkeletonSprite").GetComponent<SkeletonAnimation>());
        // Seeding the frame counter with the instance ID lets clones whose IDs differ in parity
        // run Update's periodic block on alternate frames.
        _nDelay = GetInstanceID();
    }
    /// <summary>
    /// The timer is ticked every frame and the periodic block runs every _delay frames. Behavior
    /// runs after them, and the kinematic flag then zeroes whatever velocity behavior left, so
    /// scripted moves set positions on a body that stays still.
    /// </summary>
    private void Update() {
        _timer.Update();
        // With _delay 2, _nDelay 101 becomes 102 and the block runs; the next frame gives 103 and
        // it is skipped. Even negative values also leave a remainder of 0.
        if ((_nDelay += 1) % _delay == 0) {
            if (!isDeath) {
                _RegenLifeRecovery();
            }
            _RefreshSpeedNeed();
            // The screen test takes _SCREEN_LEAVE_BORDER as a margin. Clearing the flag first
            // makes OnScreenLeave fire once per departure instead of in every slot.
            if (_isActiveEventOnScreenLeave && !Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(_transform.position), _SCREEN_LEAVE_BORDER)) {
                _isActiveEventOnScreenLeave = false;
                OnScreenLeave();
            }
        }
        _BehaviorUnit();
        if (_isKinematic) {
            _rigidbody2D.velocity = Vector2.zero;
        }
    }
    /// <summary>
    /// Per-frame work for the current state. Every assignment to state here goes through the
    /// setter, so _SetState side effects run in the middle of the switch.
    /// </summary>
    private void _BehaviorUnit() {
        // The climb cooldown counts down in every state.
        if (_climbTimeIntervalWait > 0f) {
            _climbTimeIntervalWait -= Time.deltaTime;
        }
        switch (state) {
            case State.UNDEFINED:
                state = _GetStateWalkOrRun();
                break;
            case State.THROW_BOMB:
            case State.SHOOT_GUN:
            case State.SHOOT_FIST:
                // Attacks keep the clone moving toward speedNeed unless a wall is close ahead; a
                // negative speedNeed still accelerates it away from such a wall.
                if (!_isFrontWallClosely || speedNeed < 0f) {
                    if (Mathf.Abs(_rigidbody2D.velocity.x) < Mathf.Abs(speedNeed)) {
                        _AddAccelerator(accelerator);
                    }
                }
                break;
            case State.RUN:
            case State.WALK:
            case State.WAIT:
            case State.FALL:
            case State.TRAMPOLINE:
                // Only RUN, WALK and WAIT set _soundLoop, and _SetState clears it on every change,
                // so the loop is resumed only in those states.
                if (_soundLoop != null && _soundLoop.isStop && Reference.level.isPlay) {
                    _soundLoop.Play();
                }
                if (state == State.RUN || state == State.WALK) {
                    // Animation speed follows movement speed relative to 420, and walking doubles
                    // it. Example: walking at 300 gives 300 / 420 × 2 ≈ 1.43; running at 420 gives
                    // 1.
                    spriteTimeScale = speedNeed / _START_PERSONA_SPEED_FOR_ANIMATION * (state == State.WALK ? 2f : 1f);
                    state = _GetStateWalkOrRun();
                }
                // On the floor the clone accelerates toward speedNeed, then turns to WAIT at a
                // speedNeed of 1 or less or with a wall close. It leaves for walk or run only
                // above 70, so between 1 and 70 the current state stays. Off the floor every state
                // except TRAMPOLINE becomes FALL.
                if (isContactFloor) {
                    if (!_isFrontWallClosely || speedNeed < 0f) {
                        if (Mathf.Abs(_rigidbody2D.velocity.x) < Mathf.Abs(speedNeed)) {
                            _AddAccelerator(accelerator);
                        }
                    }
                    if (speedNeed <= 1f || _isFrontWallClosely) {
                        state = State.WAIT;
                    } else if (speedNeed > _THRESHOLD_SPEED_STATE_RUN) {
                        state = _GetStateWalkOrRun();
                    }
                } else if (state != State.TRAMPOLINE) {
                    state = State.FALL;
                }
                // Obstacles on the Jump or JumpClimb layers start a jump or climb. From the floor,
                // a wall no higher than _jumphHeightMax is jumped; a taller wall is jumped only on
                // a per-obstacle agility roll, which also marks it for climbing. A close JumpClimb
                // wall with the cooldown finished then sets CLIMB, which takes precedence over the
                // jump just set. In the air only a close JumpClimb wall counts.
                if (_triggerSeeDown.isContact) {
                    if (_triggerSeeDown.IsContainsByLayer("JumpClimb") || _triggerSeeDown.IsContainsByLayer("Jump")) {
                        if (isContactFloor) {
                            if (_GetFrontWallHeight() <= _jumphHeightMax) {
                                state = State.JUMP;
                            } else if (_IsUseAgilityById()) {
                                _isMustUseClimb = true;
                                state = State.JUMP;
                            }

                            if (_isFrontWallClosely && _triggerSeeDown.IsContainsByLayer("JumpClimb") && _climbTimeIntervalWait <= 0f) {
                                state = State.CLIMB;
                            }
                        } else if (_isFrontWallClosely && _triggerSeeDown.IsContainsByLayer("JumpClimb")) {
                            if (_isMustUseClimb || _IsUseAgilityById()) {
                                _isMustUseClimb = false;
                                state = State.CLIMB;
                            }
                        }
                    }
                }
                // With exactly one floor trigger touching, an upward acceleration equal to gravity
                // is added, cancelling gravity's pull for that frame.
                if (isOnlyOneContactFloor) {
                    _AddAccelerator(-Physics2D.gravity);
                }
                break;
            case State.JUMP_ANIMATION:
                // The jump pace only rises: it follows speedNeed upward but ignores drops, so a
                // clone slowed mid-jump keeps the faster pace. It starts from 0 on entering
                // JUMP_ANIMATION.
                if (_speedNeed > _animationSpeed) {
                    _animationSpeed = _speedNeed;
                }
                if (_UpdateCurveAnimationBySpeed(_animationSpeed)) {
                    state = State.JUMP_ANIMATION_END;
                }
                break;
            case State.JUMP_END:
                // A jump marked for climbing goes straight into CLIMB at a close JumpClimb wall.
                // Otherwise the clone waits for floor contact, plays the landing sound for its
                // _jumpType if one exists (else the generic one) and returns to walk or run.
                if (_isMustUseClimb && _isFrontWallClosely && _triggerSeeDown.IsContainsByLayer("JumpClimb")) {
                    state = State.CLIMB;
                } else if (isContactFloor) {
                    string nameSound = "JumpEnd" + _jumpType;
                    sounds.Play(sounds.IsSound(nameSound) ? nameSound : "JumpEnd");
                    state = _GetStateWalkOrRun();
                }
                break;
            case State.CLIMB_ANIMATION:
                if (_UpdateSimpleAnimationBySpeed(_CLIMB_SPEED)) {
                    state = State.CLIMB_ANIMATION_END;
                }
                break;
            case State.CLIMB_UP_ANIMATION:
                if (_UpdateSimpleAnimationByTime(_CLIMB_UP_TIME)) {
                    state = State.CLIMB_UP_ANIMATION_END;
                }
                break;
            // Lasts one frame: back to walk or run with a forward push of speedNeed × 0.35, which
            // is 140 for a speedNeed of 400.
            case State.CLIMB_UP_END:
                state = _GetStateWalkOrRun();
                _AddForce(Vector3.right * speedNeed * _CLIMB_UP_TIME);
                break;
            case State.CATCH:
                _rigidbody2D.velocity = Vector2.zero;
                break;
            case State.FORCE_WAIT:
            case State.JUMP_START:
                // Held in place: only the fall goes on.
                _rigidbody2D.velocity = new Vector2(0f, _rigidbody2D.velocity.y);
                break;
            case State.BOOST_FLY_BEGIN:
                // Position moves directly while the body is kinematic and has no colliders:
                // speedMax 450 and a quick-scroll factor of 2 give 900 units per second.
                _rigidbody2D.transform.position += new Vector3(speedMax * Reference.level.quickScrollFactor, 0f) * Time.deltaTime;
                break;
        }
    }
    /// <summary>
    /// Plays the entry actions of st; lastSt matters only for the landing animation on entering RUN
    /// or WALK. Several cases assign state again, so one setter call can pass through a chain such
    /// as JUMP to JUMP_ANIMATION, with each step running this method nested inside the last. Time
    /// scale and the loop handle are reset on every change.
    /// </summary>
    private void _SetState(State lastSt, State st) {
        spriteTimeScale = 1f;
        _soundLoop = null;
        switch (st) {
            case State.RUN:
            case State.WALK:
                switch (lastSt) {
                    case State.FALL:
                        // Random.Range with int arguments excludes the upper bound, so landing
                        // animations 1 to 5 are chosen.
                        _jumpType = UnityEngine.Random.Range(1, 6);
                        SpritePlay("jumpEnd" + _jumpType);
                        SpriteAddPlay(_isRun ? "run" : "walk", true);
                        break;
                    case State.JUMP_END:
                        SpritePlay("jumpEnd" + _jumpType);
                        SpriteAddPlay(_isRun ? "run" : "walk", true);
                        break;
                    default:
                        SpritePlay(_isRun ? "run" : "walk", true);
                        break;
                }
                _isKinematic = false;
                _soundLoop = sounds.Play("Run", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.WAIT:
                SpritePlay("wait", true);
                _isKinematic = false;
                _soundLoop = sounds.Play("Wait", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.FORCE_WAIT:
            case State.JUMP_START:
                _RestoreParamRigidbody();
                SpritePlay("wait", true);
                break;
            case State.FALL:
                SpriteAddPlay("fall1", true);
                _isKinematic = false;
                sounds.Play("Fall", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.JUMP:
                // The target is the obstacle's top-left corner, or the corner of an obstacle
                // stacked above it, raised by _CENTER_OFFSET.y. When the target is more than
                // _jumphHeightMax above the start, it is lowered by the excess and moved left by
                // _CENTER_OFFSET.x. Example: start y 0, target y 200 and a height maximum of 100
                // give a delta of 100, so the clone lands at y 100, 60 units left of the corner.
                if (_triggerSeeDown.isContact) {
                    Vector3 pMax = _GetMaxUpLeftPositionObject(_triggerSeeDown.GetCollisionDetail().collider);
                    _animationPositions = new Pair<Vector3, Vector3>(_transform.position,
                        new Vector3(pMax.x, pMax.y + _CENTER_OFFSET.y, _transform.position.z));
                    float delta = _animationPositions.value2.y - _animationPositions.value1.y - _jumphHeightMax;
                    if (delta > 0f) {
                        Vector3 next = _animationPositions.value2;
                        next.y -= delta;
                        next.x -= _CENTER_OFFSET.x;
                        _animationPositions.value2 = next;
                    }
                    _StartJumpAnim();
                    state = State.JUMP_ANIMATION;
                    sounds.Play("JumpStart", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                }
                break;
            // Restores the velocity saved when the animation began, then waits in JUMP_END for
            // floor contact or a climb.
            case State.JUMP_ANIMATION_END:
                _RestoreParamRigidbody();
                state = State.JUMP_END;
                break;
            // The climb target is _CENTER_OFFSET.x left of the obstacle's left edge and
            // _CENTER_OFFSET.y above its top; _UpdateSimpleAnimationBySpeed paces the move by its
            // vertical distance.
            case State.CLIMB:
                if (_triggerSeeDown.isContact) {
                    Bounds bound = _triggerSeeDown.GetCollisionDetail().collider.bounds;
                    _animationPositions = new Pair<Vector3, Vector3>(_transform.position,
                        new Vector3(bound.min.x - _CENTER_OFFSET.x, bound.max.y + _CENTER_OFFSET.y, _transform.position.z));
                    SpritePlay("climb", true);
                    state = State.CLIMB_ANIMATION;
                    sounds.Play("Climb", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                }
                break;
            case State.CLIMB_ANIMATION_END:
                _RestoreParamRigidbody();
                // A wall still close after a climb means another obstacle above, so the clone
                // climbs again; otherwise it steps over the edge.
                state = _isFrontWallClosely ? State.CLIMB : State.CLIMB_UP;
                break;
            case State.CLIMB_UP:
                // Steps forward by _CENTER_OFFSET.x at the same height, over _CLIMB_UP_TIME.
                _animationPositions = new Pair<Vector3, Vector3>(_transform.position,
                    new Vector3(_transform.position.x + _CENTER_OFFSET.x, _transform.position.y, _transform.position.z));
                SpritePlay("climbEnd");
                state = State.CLIMB_UP_ANIMATION;
                break;
            case State.CLIMB_UP_ANIMATION_END:
                _RestoreParamRigidbody();
                state = State.CLIMB_UP_END;
                break;
            case State.JUMP_ANIMATION:
            case State.CLIMB_ANIMATION:
            case State.CLIMB_UP_ANIMATION:
                // Entry for the three scripted moves: reset progress and pace, then save velocity
                // and set the kinematic flag, so Update keeps the body still while positions are
                // set directly. Each case that switches into these states sets _animationPositions
                // first.
                _animationSpeed = 0f;
                _animationTime = 0f;
                _SaveParamRigidbody();
                break;
            case State.IN_BUMBBLE:
                _RestoreParamRigidbody();
                SpritePlay("inBubble", true);
                sounds.Play("InBubble", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.CATCH:
                SpritePlay("inBubble", true);
                sounds.Play("BubbleCatched", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.TRAMPOLINE:
                _jumpType = UnityEngine.Random.Range(1, 6);
                SpritePlay("jumpStart" + _jumpType);
                SpriteAddPlay("jump" + _jumpType, true);
                sounds.Play("Trampoline", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.BOOST_FLY_BEGIN:
                // Places the clone a quarter of the camera height above the camera's position,
                // plus this instance's random offset, with colliders off and velocity zero.
                _isKinematic = true;
                SpritePlay("fly4", true);
                _ColliderEnabled(false);
                // Позиция
                _transform.position = _transform.position.SetY(Reference.cameraFollow.transform.position.y + Reference.cameraFollow.size.y / 4f)
                    + _BOOST_FLY_DELTA;
                _rigidbody2D.velocity = Vector2.zero;
                sounds.Play("FlyForward", AudioOption.ONLY_ONE | AudioOption.OVERRIDE);
                break;
            case State.BOOST_FLY_END:
                // Ends boost fly: kinematic flag off, a push of 200 forward, colliders back on and
                // FALL entered; the fly and landing animations are then played after FALL's own
                // entry actions.
                _isKinematic = false;
                _AddForce(new Vector3(200f, 0f, 0f));
                _ColliderEnabled(true);
                state = State.FALL;
                SpritePlay("fly4");
                SpriteAddPlay("jumpEnd4");
                break;
            case State.THROW_BOMB:
                sounds.Play("BombThrow");
                SpritePlay("throwingBombs");
                break;
            case State.SHOOT_GUN:
                sounds.Play("GunAttack");
                SpritePlay("shoot");
                break;
            case State.SHOOT_FIST:
                sounds.Play("FistAttack");
                SpritePlay("punch1");
                break;
            case State.DAMAGE_BlOOD:
                SpritePlay("damage");
                sounds.Play("Damage");
                // Only the blood variant spawns an effect; the other damage states play an
                // animation and sound. All of them end through OnAnimationCompleted.
                effectBlood.Spawn(_transform.position, Quaternion.identity);
                break;
            case State.DAMAGE:
                SpritePlay("damage");
                sounds.Play("Damage");
                break;
            case State.DAMAGE_FIRE:
                SpritePlay("damageFire");
                sounds.Play("DamageFire");
                break;
            case State.DAMAGE_ICE:
                SpritePlay("damageAce");
                sounds.Play("DamageIce");
                break;
            case State.DAMAGE_POISON:
                SpritePlay("damagePoison");
                sounds.Play("DamagePoison");
                break;
            case State.DAMAGE_SQUASHED:
                SpritePlay("damageSquashed");
                sounds.Play("DamageSquashed");
                break;
            case State.DEATH_JAW:
                // Each death state sets _isDeath after DespawnThis returns. DespawnThis gets the
                // state's animation name for the PersonaDie effect; plain DEATH passes none.
                _isKinematic = false;

                sounds.PlayCustom("DeathJaw", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_ACID:
                sounds.PlayCustom("DeathInAcid", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_FIRE:
                sounds.PlayCustom("DeathFire", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_ICE:
                sounds.PlayCustom("DeathAce", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_POISON:
                sounds.PlayCustom("DeathPoison", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_SQUASHED:
                sounds.PlayCustom("DeathSquashed", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH_DEEP:
                sounds.PlayCustom("DeathDeep", AudioOption.SFX | AudioOption.FOLLOW);
                DespawnThis(DeathStateToNameAnim(st));
                _isDeath = true;
                break;
            case State.DEATH:
                DespawnThis();
                _isDeath = true;
                break;
        }
    }
    private void OnDrawGizmos() {
        // Editor gizmo showing the path of the last scripted move.
        Gizmos.DrawLine(_animationPositions.value1, _animationPositions.value2);
    }
    /// <summary>
    /// Damage and attack animations are one-shots. When one finishes, the state drops to UNDEFINED,
    /// and the next _BehaviorUnit turns it into walk or run.
    /// </summary>
    protected override void OnAnimationCompleted() {
        switch (state) {
            case State.DAMAGE:
            case State.DAMAGE_BlOOD:
            case State.DAMAGE_ICE:
            case State.DAMAGE_FIRE:
            case State.DAMAGE_POISON:
            case State.DAMAGE_SQUASHED:
            case State.THROW_BOMB:
            case State.SHOOT_GUN:
            case State.SHOOT_FIST:
                state = State.UNDEFINED;
                break;
        }
    }

    #endregion

    #endregion

    #region Instance Fields
    public UnityEngine.Object effectDestroy;
    // Кровь когда персонаж получает урон
    public SpawnEffect effectBlood;
    // Минимальная жизнь
    public float regenLifeMin;
    /// <summary>
    /// lifeMax adds storage life0A to this value, and regenLifeMax adds stamina0A to regenLifeMin.
    /// </summary>
    public float lifeMin = 10;
    // Скорость востановления жизни
    public float regenLifeRecoverySpeed = 5f;
    // Скорость пресонажа
    public float speedMin = 330f;
    /// <summary>
    /// speedMin and speedMax bound the base speed that difficulty selects, before crowding, slow
    /// factor and network bonus are applied.
    /// </summary>
    public float speedMax = 450f;
    // Эфект умирания персонажа
    public GameObject personaDie;

    private const int _PARTICLE_COUNT = 20;
    private const int _JUMP_COUNT = 5;
    /// <summary>
    /// Horizontal acceleration in units per second squared, signed by speedNeed in the accelerator
    /// property.
    /// </summary>
    private readonly float _ACCELERATOR = 800f;
    private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(100f, 100f, 0f);
    /// <summary>
    /// Running at this speed plays the run animation at its normal rate.
    /// </summary>
    private readonly float _START_PERSONA_SPEED_FOR_ANIMATION = 420f;
    /// <summary>
    /// Lift at the top of a jump arc, as a fraction of the jump's span.
    /// </summary>
    private readonly float _JUMP_CURVE_HEIGHT_FACTOR = 0.5f;
    /// <summary>
    /// Scales how fast jump progress advances for a given speed.
    /// </summary>
    private readonly float _JUMP_SPEED_X_FACTOR = 0.9f;
    /// <summary>
    /// _jumphHeightMax lerps between these two heights by agility.
    /// </summary>
    private readonly float _JUMP_HEIGHT_MIN = 60f;
    private readonly float _JUMP_HEIGHT_MAX = 130f;
    /// <summary>
    /// x is the distance that counts as close to a wall and the horizontal offset of move targets;
    /// y is the height added to an obstacle's top to get the position the clone takes there.
    /// </summary>
    private readonly Vector2 _CENTER_OFFSET = new Vector2(60f, 128f);
    /// <summary>
    /// Climb pace in units per second of vertical distance.
    /// </summary>
    private readonly float _CLIMB_SPEED = 400f;
    /// <summary>
    /// Duration of the climb-over step in seconds, also used as the multiplier for the push after
    /// it.
    /// </summary>
    private readonly float _CLIMB_UP_TIME = 0.35f;
    // Каждые сколько в пикселов определить что рядом есть сосед
    private readonly float _CLONES_DISTANCE_DENSITY = 150f;
    // Каждый следующий сосед, будет занижать скорость в _DENSITY_FACTOR раз
    private readonly float _DENSITY_FACTOR = 2f;
    // Пороговое значение скорости состояния RUN
    private readonly float _THRESHOLD_SPEED_STATE_RUN = 70f;
    // Пороговое значение переключения спрайта ходьбы или бега
    private readonly float _THRESHOLD_SET_RUN_WALK = 340f;
    /// <summary>
    /// Half-width of the band around _THRESHOLD_SET_RUN_WALK: walking switches to running above
    /// 360, and running switches back to walking below 320.
    /// </summary>
    private readonly float _THRESHOLD_SET_RUN_WALK_DELTA = 20f;
    /// <summary>
    /// Vertical distance within which a clone ahead counts as on the same level when crowding is
    /// computed.
    /// </summary>
    private readonly float _PERSONA_SEE_OTHER_HEIGHT = 80f;
    /// <summary>
    /// Climb cooldown in seconds after a collision during a climb.
    /// </summary>
    private float _CLIMB_TIME_INTERVAL_WAIT_MAX = 0.3f;
    /// <summary>
    /// Update runs its periodic block every this many frames, and regeneration is scaled by it.
    /// </summary>
    private int _delay = 2;

    private Collider2D[] _colliders;
    private Rigidbody2D _rigidbody2D;
    // Ссылка это оптимизация
    private Transform _transform;
    // Триггеры расстояния от пола
    private CounterCollision _triggerFloor0;
    private CounterCollision _triggerFloor1;
    // Триггер поиска широкого препятствия
    private CounterCollision _triggerSeeDown;
    // Полоска жизни
    private tk2dClippedSprite _spriteLifeBar;
    // Полоска жизни добавление
    private tk2dClippedSprite _spriteLifeBar2;
    // Необходимая скорость
    private float _speedNeed;
    // Множетиль скорости (бонус/штраф)
    private float _speedNeedFactor;
    // Состояния
    private State _state;
    // Жизни, тоже самое что и здоровье
    private float _life;
    // Страховка
    private float _regenLife;
    // Позиции анимации
    private Pair<Vector3, Vector3> _animationPositions;
    // Скорость анимации
    private float _animationSpeed;
    // Время анимации
    private float _animationTime;
    // Хранит в себе скорость при старте анимации
    private Vector2 _tempRigidbodyVelocity;
    // Хранит в себе объект невидимой проходимой стены, этот параметр используется для агилити
    private UnityEngine.Object _tempAgilityStorage;
    // Обязательно необходимо отметить что объект можно пройти если это так
    private bool _isMustUseClimb;
    // Kinematic состояние кеширвоание
    private bool _isKinematic;
    /// <summary>
    /// Fetched on first use by the sounds property.
    /// </summary>
    private Sounds _sounds;
    /// <summary>
    /// Loop track of the current locomotion state; null outside RUN, WALK and WAIT.
    /// </summary>
    private Track _soundLoop;
    /// <summary>
    /// Latch that keeps the choice between run and walk stable inside the band.
    /// </summary>
    private bool _isRun;
    /// <summary>
    /// Seconds left before a climb may start from the floor again.
    /// </summary>
    private float _climbTimeIntervalWait;
    // Работа с бустером
    private Vector3 _BOOST_FLY_DELTA;
    /// <summary>
    /// Arms the off-screen check; Update clears it before calling OnScreenLeave.
    /// </summary>
    private bool _isActiveEventOnScreenLeave = true;
    /// <summary>
    /// Set by the death states of _SetState and cleared in OnSpawn.
    /// </summary>
    private bool _isDeath;
    /// <summary>
    /// Runs the delayed reset queued by OnSlow; ticked by Update.
    /// </summary>
    private InvokeTimer _timer = new InvokeTimer();
    private int _nDelay;
    /// <summary>
    /// Jump animation variant from 1 to 5, which also selects the landing animation and sound.
    /// </summary>
    private int _jumpType = 1;
    /// <summary>
    /// Per-jump multipliers for pace and arc height, set by OnJump and reset to 1 by OnAgility.
    /// </summary>
    private float _jumpSpeedFactor = 1f;
    private float _jumpHeightFactor = 1f;
    /// <summary>
    /// Set by ShieldActive and cleared five seconds later; while set, OnDamage does nothing.
    /// </summary>
    private bool _isImmortal;
    private Emotion _emotion;
    /// <summary>
    /// Set by DespawnThis and read by OnDestroy.
    /// </summary>
    private bool _isDespawnRequest;
    /// <summary>
    /// Special type of the last hit, reported in CLONE_DIE.
    /// </summary>
    private DamageZone.SpecialType _specialType;
    /// <summary>
    /// Raised with the death animation name before a despawn that has one.
    /// </summary>
    public event Action<string> onPrepareDespawn;
    #endregion

    #region Enum
    /// <summary>
    /// Scripted moves run through fixed chains: JUMP, JUMP_ANIMATION, JUMP_ANIMATION_END, JUMP_END;
    /// and CLIMB, CLIMB_ANIMATION, CLIMB_ANIMATION_END, then CLIMB again or CLIMB_UP,
    /// CLIMB_UP_ANIMATION, CLIMB_UP_ANIMATION_END, CLIMB_UP_END. Each state ending in ANIMATION_END
    /// is passed through at once inside _SetState.
    /// </summary>
    public enum State {
        UNDEFINED,
        RUN,
        WALK,
        WAIT,
        FALL,
        // Вверх и вниз когда персонаж попадает в батут
        TRAMPOLINE,
        JUMP,
        JUMP_ANIMATION,
        JUMP_ANIMATION_END,
        JUMP_END,
        CLIMB,
        CLIMB_ANIMATION,
        CLIMB_ANIMATION_END,
        CLIMB_END,
        CLIMB_UP,
        CLIMB_UP_ANIMATION,
        CLIMB_UP_ANIMATION_END,
        CLIMB_UP_END,
        IN_BUMBBLE,
        CATCH,
        DAMAGE,
        DAMAGE_BlOOD,
        DAMAGE_ICE,
        DAMAGE_FIRE,
        DAMAGE_POISON,
        DAMAGE_SQUASHED,
        DEATH,
        DEATH_ICE,
        DEATH_FIRE,
        DEATH_POISON,
        DEATH_SQUASHED,
        DEATH_ACID,
        DEATH_JAW,
        DEATH_DEEP,
        BOOST_FLY_BEGIN,
        BOOST_FLY_END,
        THROW_BOMB,
        SHOOT_GUN,
        SHOOT_FIST,
        // Стоит на месте пока его держат (лифт, атака)
        FORCE_WAIT,
        // Ждет в стартовом лифте до старта камеры
        JUMP_START
    }
    public enum Emotion {
        NONE,
        PREY,
        SCARED
    }
    public enum StateVisible {
        SHOW,
        HIDE
    }

    /// <summary>
    /// Name of the PersonaDie animation for a death state. DEATH and every other state give the
    /// empty string, which DespawnThis treats as no effect.
    /// </summary>
    public static string DeathStateToNameAnim(State state) {
        switch (state) {
            case State.DEATH_JAW: return "in Jaw";
            case State.DEATH_ACID: return "deathInAcid";
            case State.DEATH_DEEP: return "deathPaling";
            case State.DEATH_FIRE: return "deathFire";
            case State.DEATH_ICE: return "deathAce";
            case State.DEATH_POISON: return "deathPoison";
            case State.DEATH_SQUASHED: return "deathSquashed";
            default: return string.Empty;
        }
    }
    #endregion

    #region Instance Properties
    /// <summary>
    /// Clamped to 0..lifeMax; the bar is redrawn only when the stored value changes.
    /// </summary>
    public float life {
        get {
            return _life;
        }
        set {
            value = Mathf.Clamp(value, 0, lifeMax);
            if (_life != value) {
                _life = value;
                _RefreshLifeBar();
            }
        }
    }
    /// <summary>
    /// A negative value empties regenLife and takes the deficit from life: setting -3 leaves
    /// regenLife at 0 and lowers life by 3. Other values are clamped to 0..regenLifeMax.
    /// </summary>
    public float regenLife {
        get {
            return _regenLife;
        }
        set {
            if (_regenLife != value) {
                if (value < 0) {
                    _regenLife = 0f;
                    life += value;
                } else {
                    value = Mathf.Clamp(value, 0f, regenLifeMax);
                    if (_regenLife != value) {
                        _regenLife = value;
                        _RefreshLifeBar();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Recomputed from storage on each read, so a storage change moves the maximum at once.
    /// </summary>
    public float lifeMax {
        get {
            return lifeMin + Reference.storage.life0A;
        }
    }
    public float regenLifeMax {
        get {
            return regenLifeMin + Reference.storage.stamina0A;
        }
    }
    public float speedNeed { get { return _speedNeed; } }
    /// <summary>
    /// Assigning the current state does nothing. Otherwise _SetState runs with the old and new
    /// values and may assign again, so reading state right after a set can return a later state of
    /// the chain.
    /// </summary>
    public State state {
        get {
            return _state;
        }
        set {
            if (_state != value) {
                State lSt = _state;
                _state = value;
                _SetState(lSt, _state);
            }
        }
    }
    /// <summary>
    /// Either floor trigger counts as contact.
    /// </summary>
    public bool isContactFloor { get { return _triggerFloor0.isContact || _triggerFloor1.isContact; } }
    /// <summary>
    /// True when exactly one floor trigger touches; it drives the gravity cancel in _BehaviorUnit.
    /// </summary>
    public bool isOnlyOneContactFloor { get { return _triggerFloor0.isContact ^ _triggerFloor1.isContact; } }
    /// <summary>
    /// Mathf.Sign returns 1 for 0, so a speedNeed of 0 gives +800.
    /// </summary>
    public Vector3 accelerator { get { return new Vector3(_ACCELERATOR * Mathf.Sign(speedNeed), 0f); } }
    public Sounds sounds {
        get {
            if (_sounds == null) {
                _sounds = GetComponent<Sounds>();
            }
            return _sounds;
        }
    }
    public bool isDeath { get { return _isDeath; } }
    public bool isForceWait { get { return _state == State.FORCE_WAIT; } }
    public Emotion emotion {
        get { return _emotion; }
        set { _emotion = value; }
    }
    /// <summary>
    /// SHOW while the clone is inside the camera's screen.
    /// </summary>
    public StateVisible stateVisible {
        get {
            return Reference.cameraFollow != null && Reference.camera != null &&
                Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(transform.position)) ? StateVisible.SHOW : StateVisible.HIDE;
        }
    }
    /// <summary>
    /// The weapon clones hold: the level's selected weapon while weapons are in use.
    /// </summary>
    public StorageProperty.WeaponDetail.Weapon weapon {
        get { return Reference.level != null && Reference.level.isUseWeapon ? Reference.level.selectedWeapon : StorageProperty.WeaponDetail.Weapon.NONE; }
    }
    /// <summary>
    /// Returns the shared list itself, which OnSpawn, OnDespawn and OnDestroy change.
    /// </summary>
    public static List<Persona> instCounter { get { return _instCounter; } }
    /// <summary>
    /// True for every climb step, which blocks attacks and bomb throws.
    /// </summary>
    public bool isClimb {
        get {
            return _state == State.CLIMB ||
                   _state == State.CLIMB_ANIMATION ||
                   _state == State.CLIMB_ANIMATION_END ||
                   _state == State.CLIMB_END ||
                   _state == State.CLIMB_UP ||
                   _state == State.CLIMB_UP_ANIMATION ||
                   _state == State.CLIMB_UP_ANIMATION_END ||
                   _state == State.CLIMB_UP_END;
        }
    }
    #endregion

    #region Instance Properties.Private
    /// <summary>
    /// Example: agility01 0.5 gives 60 + 0.5 × 70 = 95.
    /// </summary>
    private float _jumphHeightMax {
        get {
            return Mathf.Lerp(_JUMP_HEIGHT_MIN, _JUMP_HEIGHT_MAX, Reference.storage.agility01);
        }
    }
    /// <summary>
    /// True when the nearest contact of the see-down trigger is within 60 units.
    /// </summary>
    private bool _isFrontWallClosely {
        get {
            return _triggerSeeDown.distanceMin <= _CENTER_OFFSET.x;
        }
    }

    private static List<Persona> _instCounter = new List<Persona>();
    #endregion

    #region Static Methods
    public static bool IsDeathState(State state) {
        return state == State.DEATH ||
            state == State.DEATH_ICE ||
            state == State.DEATH_FIRE ||
            state == State.DEATH_POISON ||
            state == State.DEATH_SQUASHED ||
            state == State.DEATH_ACID ||
            state == State.DEATH_JAW ||
            state == State.DEATH_DEEP;
    }

    /// <summary>
    /// Picks the clone with the largest local x and returns null for an empty list. It compares
    /// local positions, while GetInstByNearPosition uses world positions.
    /// </summary>
    public static Persona GetInstByFirstPosition() {
        int selectIndex = -1;
        float min = float.MinValue;
        for (int i = 0; i < _instCounter.Count; i++) {
            float x = _instCounter[i].transform.localPosition.x;
            if (x > min) {
                min = x;
                selectIndex = i;
            }
        }
        return selectIndex == -1 ? null : _instCounter[selectIndex];
    }
    /// <summary>
    /// Name of a weapon in animations and attachments, e.g. PISTOL is "pistol".
    /// </summary>
    public static string GetWeaponName(StorageProperty.WeaponDetail.Weapon weapon) {
        return weapon.ToString().ToLowerInvariant();
    }
    /// <summary>
    /// Returns the persona nearest to pos, or null when the list is empty.
    /// </summary>
    public static Persona GetInstByNearPosition(Vector2 pos) {
        Persona select = null;
        float min = float.MaxValue;
        for (int i = 0; i < _instCounter.Count; i++) {
            float d = ((Vector2)_instCounter[i].transform.position - pos).sqrMagnitude;
            if (d < min) {
                min = d;
                select = _instCounter[i];
            }
        }
        return select;
    }
    /// <summary>
    /// Picks the clone with the smallest local x and returns null for an empty list.
    /// </summary>
    public static Persona GetInstByLastPosition() {
        int selectIndex = -1;
        float max = float.MaxValue;
        for (int i = 0; i < _instCounter.Count; i++) {
            float x = _instCounter[i].transform.localPosition.x;
            if (x < max) {
                max = x;
                selectIndex = i;
            }
        }
        return selectIndex == -1 ? null : _instCounter[selectIndex];
    }
    #endregion

    #region CalculatePower
    /// <summary>
    /// A triangle rising from 0 to 1 at centerT and back to 0 at 1: with centerT 0.4, both t 0.2
    /// and t 0.7 give 0.5. InverseLerp clamps, so t beyond 1 gives 0.
    /// </summary>
    private float _PingPong(float t, float centerT) {
        return Mathf.Clamp01(t < centerT ? (t / centerT) : 1 - Mathf.InverseLerp(centerT, 1, t));
    }
    /// <summary>
    /// The square root rounds the arc: 0.25 becomes 0.5.
    /// </summary>
    private float _Curve(float t) {
        return Mathf.Pow(t, 0.5f);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Progress grows by speed over horizontal distance: speed 400 over 200 units with both factors
    /// at 1 gives 1.8 per second, about 0.56 s. Position is a straight lerp plus a lift that peaks
    /// at 40% of the move. A zero horizontal distance with a positive speed makes progress
    /// infinite, so the clone lands on the target in one frame with no lift. Vector3.Lerp clamps,
    /// so overshoot stays on the target.
    /// </summary>
    private bool _UpdateCurveAnimationBySpeed(float speed) {
        Vector2 delta = new Vector2(
            Mathf.Abs(_animationPositions.value1.x - _animationPositions.value2.x),
            Mathf.Clamp(_animationPositions.value2.y - _animationPositions.value1.y, 0f, float.MaxValue)
            );
        _animationTime += speed / delta.x * _JUMP_SPEED_X_FACTOR * _jumpSpeedFactor * Time.deltaTime;
        // The span that sizes the lift is reduced by the see-down trigger's direction x.
        delta.x -= _triggerSeeDown.direction.x;
        Vector3 n = Vector3.Lerp(_animationPositions.value1, _animationPositions.value2, _animationTime);
        n.y += _Curve(_PingPong(_animationTime, 0.4f)) * delta.magnitude * _JUMP_CURVE_HEIGHT_FACTOR * _jumpHeightFactor;
        _transform.position = n;
        return _animationTime > 1f;
    }
    /// <summary>
    /// Pace comes from vertical distance: speed 400 over 200 units finishes in 0.5 s.
    /// </summary>
    private bool _UpdateSimpleAnimationBySpeed(float speed) {
        Vector2 delta = new Vector2(
            Mathf.Abs(_animationPositions.value1.x - _animationPositions.value2.x),
            Mathf.Abs(_animationPositions.value1.y - _animationPositions.value2.y)
            );
        _animationTime += speed / delta.y * Time.deltaTime;
        _transform.position = Vector3.Lerp(_animationPositions.value1, _animationPositions.value2, _animationTime);
        return _animationTime > 1f;
    }
    /// <summary>
    /// Takes about time seconds whatever the distance; _CLIMB_UP_TIME gives 0.35 s.
    /// </summary>
    private bool _UpdateSimpleAnimationByTime(float time) {
        _animationTime += Time.deltaTime / time;
        _transform.position = Vector3.Lerp(_animationPositions.value1, _animationPositions.value2, _animationTime);
        return _animationTime > 1f;
    }
    /// <summary>
    /// Acceleration scaled by frame time, unlike _AddForce.
    /// </summary>
    private void _AddAccelerator(Vector2 power) {
        _rigidbody2D.velocity += power * Time.deltaTime;
    }
    private void _AddForce(Vector2 power) {
        _rigidbody2D.velocity += power;
    }
    /// <summary>
    /// Rise needed to stand on the obstacle: its top (or the top of one stacked above) plus
    /// _CENTER_OFFSET.y, minus the current y; 0 without contact.
    /// </summary>
    private float _GetFrontWallHeight() {
        if (_triggerSeeDown.isContact) {
            return _GetMaxUpLeftPositionObject(_triggerSeeDown.GetCollisionDetail().collider).y + _CENTER_OFFSET.y - _transform.position.y;
        }
        return 0f;
    }
    /// <summary>
    /// Crowding counts clones ahead on the x axis, in WAIT, RUN or WALK and within 80 units
    /// vertically. Each adds 1 at zero gap, falling to 0 at a gap of 150. The strict x test leaves
    /// this clone out. Example: one clone 112.5 ahead adds 0.25, so the speed factor is 1 − 0.25 ×
    /// 2 = 0.5; one clone 75 ahead makes it 0.
    /// </summary>
    private void _RefreshSpeedNeed() {
        float cloneSlow = _instCounter.
            Where(e =>
                e != null &&
                _transform.position.x < e.transform.position.x &&
                (e.state == State.WAIT || e.state == State.RUN || e.state == State.WALK) &&
                Mathf.Abs(_transform.position.y - e.transform.position.y) < _PERSONA_SEE_OTHER_HEIGHT).
            Select(e => (Mathf.InverseLerp(_CLONES_DISTANCE_DENSITY, 0f, e.transform.position.x - _transform.position.x))).
            Sum();
        // Difficulty moves the base speed from speedMin toward speedMax: with difficultFactor 2 it
        // is 450 − 120 / 2 = 390, and with 1 it is 330.
        float speed = Mathf.Clamp(speedMax - ((speedMax - speedMin) / Reference.level.difficultFactor), speedMin, speedMax);
        float resultSpeed = Mathf.Clamp(speed, speedMin, speedMax);
        // The crowding factor is clamped to −0.05..1, so a packed clone may get a small negative
        // speedNeed and back off; the slow factor and the network bonus multiply the result.
        _speedNeed = resultSpeed * Mathf.Clamp(1 - cloneSlow * _DENSITY_FACTOR, -0.05f, 1f) * _speedNeedFactor * Reference.network.GetSpeedBonus(this);
    }
    private void _SpeedNeedFactorTo1() {
        _speedNeedFactor = 1f;
    }
    /// <summary>
    /// Rolls only for a collider not seen in the previous call, so each obstacle gets one chance;
    /// asking again about the same collider returns false.
    /// </summary>
    private bool _IsUseAgilityById() {
        UnityEngine.Object o = _triggerSeeDown.GetCollisionDetail().collider;
        if (_tempAgilityStorage != o) {
            _tempAgilityStorage = o;
            return UnityEngine.Random.value < Reference.storage.agility0A;
        }
        return false;
    }
    private void _BehaviorJump(Vector3 target, int typeAnim = -1) {
        _animationPositions = new Pair<Vector3, Vector3>(_transform.position, target);
        _StartJumpAnim(typeAnim);
        state = State.JUMP_ANIMATION;
    }
    /// <summary>
    /// -1 picks a random variant from 1 to 5; any other value is clamped to 1..5, so 9 gives 5.
    /// </summary>
    private void _StartJumpAnim(int typeAnim = -1) {
        if (typeAnim == -1) {
            _jumpType = UnityEngine.Random.Range(1, 6);
        } else {
            _jumpType = Mathf.Clamp(typeAnim, 1, 5);
        }
        SpritePlay("jumpStart" + _jumpType);
        SpriteAddPlay("jump" + _jumpType, true);
    }
    /// <summary>
    /// Restores only if a save is pending, then clears the flag, so calling it twice does nothing
    /// the second time.
    /// </summary>
    private void _RestoreParamRigidbody() {
        if (_isKinematic) {
            _rigidbody2D.velocity = _tempRigidbodyVelocity;
            _isKinematic = false;
        }
    }
    /// <summary>
    /// Saves only when no save is pending, so nested scripted states keep the velocity from before
    /// the first one.
    /// </summary>
    private void _SaveParamRigidbody() {
        if (!_isKinematic) {
            _isKinematic = true;
            _tempRigidbodyVelocity = rigidbody2D.velocity;
        }
    }
    private bool _IsUseAgility() {
        return UnityEngine.Random.value < Reference.storage.agility0A;
    }
    /// <summary>
    /// Takes the collider's top-left corner and casts up by _CENTER_OFFSET.y. A solid (non-trigger)
    /// collider found there replaces the corner with its own top-left, one level deep.
    /// </summary>
    private Vector3 _GetMaxUpLeftPositionObject(Collider2D collider) {
        // max_Start
        Vector3 v1 = _GetUpLeft(collider);
        // max_End / По лучу пытатеься определить есть ли что то выше
        RaycastHit2D hit = _Cast(v1, Vector3.up * _CENTER_OFFSET.y, new string[] { "Default", "Jump", "JumpClimb" });
        if (hit.collider != null && !hit.collider.isTrigger) {
            v1 = _GetUpLeft(hit.collider);
        }
        return v1;
    }
    private Vector2 _GetUpLeft(Collider2D collider) {
        return new Vector2(collider.bounds.min.x, collider.bounds.max.y);
    }
    /// <summary>
    /// Builds a layer mask from the names. An unknown name gives -1 from NameToLayer, which &amp;
    /// 31 turns into layer 31.
    /// </summary>
    private RaycastHit2D _Cast(Vector2 start, Vector2 direction, string[] layers) {
        int layer = 0;
        foreach (string e in layers) {
            layer |= 1 << (LayerMask.NameToLayer(e) & 31);
        }
        return Physics2D.Raycast(
            start, direction.normalized, direction.magnitude, layer
            );
    }
    /// <summary>
    /// Hysteresis: a running clone keeps running until speedNeed drops below 320, and a walking one
    /// keeps walking until it exceeds 360, so at 340 the current mode stays.
    /// </summary>
    private State _GetStateWalkOrRun() {
        if (_isRun) {
            if (speedNeed < _THRESHOLD_SET_RUN_WALK - _THRESHOLD_SET_RUN_WALK_DELTA) {
                _isRun = false;
                return State.WALK;
            }
            return State.RUN;
        }
        if (speedNeed > _THRESHOLD_SET_RUN_WALK + _THRESHOLD_SET_RUN_WALK_DELTA) {
            _isRun = true;
            return State.RUN;
        }
        return State.WALK;
    }
    /// <summary>
    /// Each call restarts the five-second shield.
    /// </summary>
    public void ShieldActive() {
        _isImmortal = true;
        CancelInvoke("_ShieldDeactive");
        Invoke("_ShieldDeactive", 5f);
    }
    #endregion

}
