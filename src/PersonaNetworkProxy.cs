/*
 * Mirrors a player persona over the network. The source side polls its skin, weapon attachment,
 * state, visible state and animation tracks 0 and 1, sends each change once, streams the rigidbody
 * velocity, and turns weapon-attack events into _ATK. Receivers rebuild the skin and weapon and
 * tint the dressing slot with the owner's color. _ATK plays a shot through _Shoot, which aims the
 * gun bone until _WeaponAnimationEnd. Damage and RestoreLife call SendAsReceiver with _DMG and
 * _RSL, which forward to the local Persona. Every enabled proxy is listed in the static insts.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class PersonaNetworkProxy : NetworkProxy {
    private SkeletonAnimation _skeleton;
    private Persona _persona;
    private Rigidbody2D _rigidbody2D;
    private string _tempSkin;
    private string _tempWeapon;
    private Spine.Bone _gunBone;
    private Spine.Slot _weaponSlot;
    private Color _playerColor;

    private Spine.Slot _dressing;
    private Persona.State _personaState;
    private Persona.StateVisible _stateVisible;
    private Sounds _sounds;
    private Transform _snapForEndPlaceTransform;
    private Vector3 _snapForEndPlaceDelta;
    private float _angleBone;
    private string[] _tempAnimations = new string[2];

    /// <summary>
    /// Holds each proxy between OnEnableAll and OnDisableAll, on both the source and the receiver
    /// side.
    /// </summary>
    private static List<PersonaNetworkProxy> _insts = new List<PersonaNetworkProxy>();

    public static List<PersonaNetworkProxy> insts {
        get { return _insts; }
    }

    public void Damage(float power, DamageZone.ArmorType armorType, DamageZone.EffectType effectType, DamageZone.SpecialType specialType) {
        // The enums are passed as ints for the RPC and cast back in _DMG.
        SendAsReceiver("_DMG", power, (int)armorType, (int)effectType, (int)specialType);
    }

    public void RestoreLife() {
        SendAsReceiver("_RSL");
    }


    public Persona.State state {
        get { return _personaState; }
    }

    public Persona.StateVisible stateVisible {
        get { return _stateVisible; }
    }

    protected override void OnInit() {
        _skeleton = transform.Find("Body/SkeletonSprite").GetComponent<SkeletonAnimation>();
        // The skeleton is initialized here so that the bone and slot lookups below and in the
        // start methods find their targets.
        _skeleton.Initialize(false);
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _persona = GetComponent<Persona>();
        _gunBone = _skeleton.skeleton.FindBone("body");
        _sounds = GetComponent<Sounds>();
    }

    protected override void OnStartSource() {
        // _weaponSlot is set only here and OnUpdateSource reads it, so this start step has to come
        // before source updates.
        _weaponSlot = _skeleton.skeleton.FindSlot("weapon");
        _skeleton.state.Complete += _ShootAnimationComplete;
    }

    protected override void OnStartReceiver() {
        _dressing = _skeleton.skeleton.FindSlot("dressing");
        var info = Reference.net.GetPlayer(photonView.ownerId);
        // Players with a negative group get white, and the weapon attachment stays cleared until
        // _ONA names one.
        _playerColor = (info.group >= 0) ? info.color : Color.white;
        _dressing.R = _playerColor.r;
        _dressing.G = _playerColor.g;
        _dressing.B = _playerColor.b;
        _skeleton.skeleton.SetAttachment("weapon", null);
    }

    protected override void OnUpdateSource() {
        Spine.Skin skin = _skeleton.skeleton.skin;

        if (skin != null) {
            if (_tempSkin != skin.name) {
                _tempSkin = _skeleton.skeleton.skin.name;
                SendAsSource("_ONS", _tempSkin);
            }
        } else {
            // A missing skin is sent as an empty string, which _ONS maps to the default skin.
            if (_tempSkin != null) {
                _tempSkin = null;
                SendAsSource("_ONS", string.Empty);
            }
        }

        var weapon = _weaponSlot.attachment;
        // An attachment with an empty name counts as no weapon.
        if (weapon != null && !string.IsNullOrEmpty(weapon.Name)) {
            if (_tempWeapon != weapon.Name) {
                _tempWeapon = _weaponSlot.attachment.Name;
                SendAsSource("_ONA", _tempWeapon);
            }
        } else {
            if (_tempWeapon != null) {
                _tempWeapon = null;
                SendAsSource("_ONA", string.Empty);
            }
        }

        if (_personaState != _persona.state) {
            _personaState = _persona.state;
            SendAsSource("_OSS", (int)_personaState);
        }

        if (_stateVisible != _persona.stateVisible) {
            _stateVisible = _persona.stateVisible;
            SendAsSource("_OSV", (int)_stateVisible);
        }

        // Only tracks 0 and 1 are polled, so the track 2 animation that _Shoot plays is not sent
        // as an _ONR change.
        for (int i = 0; i < _tempAnimations.Length; i++) {

            Spine.TrackEntry cur = _skeleton.state.GetCurrent(i);

            if (cur != null) {
                if (_tempAnimations[i] != cur.Animation.name) {
                    _tempAnimations[i] = cur.Animation.name;
                    SendAsSource("_ONR", i, _tempAnimations[i], cur.loop);
                }
            } else if (_tempAnimations[i] != null) {
                _tempAnimations[i] = null;
                SendAsSource("_ONR", i, string.Empty, false);
            }
        }

        if (_rigidbody2D != null) {
            // Unlike the drone and monster proxies, the velocity comes straight from the rigidbody
            // on every update.
            _photonTransformView.SetSynchronizedValues(_rigidbody2D.velocity, 0);
        }
    }

    protected override void OnLateUpdateReceiver() {
        if (_snapForEndPlaceTransform != null) {
            // Keeps the persona at its recorded offset from the elevator's moving transform after
            // the other updates have run.
            transform.position = _snapForEndPlaceTransform.position + _snapForEndPlaceDelta;
        }
    }

    protected override void OnEnableReceiver() {
        Reference.mess.Listen(GameEvent.ELEVATOR_USED, _OnElevatorUsed);
    }

    protected override void OnDisableReceiver() {
        if (Reference.mess != null) {
            Reference.mess.Remove(GameEvent.ELEVATOR_USED, _OnElevatorUsed);
        }
    }

    [PunRPC]
    protected void _ONS(string name) {
        _skeleton.skeleton.SetSkin(string.IsNullOrEmpty(name) ? "default" : name);
        // SetToSetupPose resets attachments and slot colors to the new skin's setup, so the
        // remembered weapon and the dressing tint are applied again afterwards. A weapon the new
        // skin lacks stays off.
        _skeleton.skeleton.SetToSetupPose();
        if (_tempWeapon == null || _skeleton.skeleton.GetAttachment("weapon", _tempWeapon) != null) {
            _skeleton.skeleton.SetAttachment("weapon", _tempWeapon);
        }

        if (_dressing != null) {
            _dressing.R = _playerColor.r;
            _dressing.G = _playerColor.g;
            _dressing.B = _playerColor.b;
        }
    }

    [PunRPC]
    protected void _ONA(string name) {
        var attach = (name == string.Empty) ? null : name;

        if (attach != null) {
            // The name is stored in _tempWeapon even when this skin has no such attachment, so a
            // later _ONS can apply it.
            if (_skeleton.skeleton.GetAttachment("weapon", attach) != null) {
                _skeleton.skeleton.SetAttachment("weapon", attach);
            }
        } else {
            _skeleton.skeleton.SetAttachment("weapon", null);
        }

        _tempWeapon = attach;

        if (attach != null) {
            // The gunpoint attachment is named after the weapon: weapon X selects gunpoint_X when
            // that attachment exists.
            var gunPoint = "gunpoint_" + name;

            if (_skeleton.skeleton.GetAttachment("gunpoint", gunPoint) != null) {
                _skeleton.skeleton.SetAttachment("gunpoint", gunPoint);
            }
        } else {
            _skeleton.skeleton.SetAttachment("gunpoint", null);
        }
    }

    [PunRPC]
    protected void _ONR(int index, string name, bool isLoop) {
        if (string.IsNullOrEmpty(name))
            _skeleton.state.ClearTrack(index);
        else
            _skeleton.state.SetAnimation(index, name, isLoop);
    }

    [PunRPC]
    protected void _DMG(float power, int armorType, int effectType, int specialType) {
        if (_persona != null) {
            _persona.OnDamage(power, (DamageZone.ArmorType)armorType, (DamageZone.EffectType)effectType, (DamageZone.SpecialType)specialType);
        }
    }

    [PunRPC]
    protected void _ATK(byte weapon, Vector2 position, byte material) {
        _Shoot((StorageProperty.WeaponDetail.Weapon)weapon, position, material);
    }

    [PunRPC]
    protected void _RSL() {
        if (_persona != null) {
            _persona.RestoreLife();
        }
    }

    [PunRPC]
    protected void _OSS(int state) {
        _personaState = (Persona.State)state;
    }

    [PunRPC]
    protected void _OSV(int state) {
        _stateVisible = (Persona.StateVisible)state;
    }

    private void _OnElevatorUsed(MessageEvent e) {
        var endPlace = e.GetData<EndPlace>();
        _snapForEndPlaceTransform = endPlace.move;
        // The offset is recorded first. Clearing ObservedComponents leaves the photon view
        // observing nothing, so network updates no longer compete with the snap in
        // OnLateUpdateReceiver.
        _snapForEndPlaceDelta = transform.position - endPlace.move.position;
        _BreakSynchronization();
    }

    private void SkeletonSprite_UpdateLocal(ISkeletonAnimation skeletonRenderer) {
        _gunBone.rotation = _angleBone;
    }

    protected override void OnEnableAll() {
        _insts.Add(this);
    }

    protected override void OnDisableAll() {
        _insts.Remove(this);
    }

    protected override void OnEnableSource() {
        Reference.mess.Listen(GameEvent.WEAPON_ATTACK_ANIMATION, _WeaponAttackAnimation_Event);
    }

    protected override void OnDisableSource() {
        if (Reference.mess != null) {
            Reference.mess.TryRemove(GameEvent.WEAPON_ATTACK_ANIMATION, _WeaponAttackAnimation_Event);
        }
    }

    private void _WeaponAttackAnimation_Event(MessageEvent e) {
        // Fires only when the persona holds a weapon. The weapon and the material are packed as
        // bytes, so both must fit in 0 to 255.
        if (_persona != null && (_persona.weapon != StorageProperty.WeaponDetail.Weapon.NONE)) {
            Vector2 worldTarget = (Vector2)e["target"];
            int material = (int)e["material"];
            SendAsSource("_ATK", (byte)_persona.weapon, worldTarget, (byte)material);
        }
    }

    private void _Shoot(StorageProperty.WeaponDetail.Weapon weapon, Vector2 target, int material) {
        var w = Reference.storage.GetWeaponDetail(weapon);

        var anim = "shoot_" + Persona.GetWeaponName(weapon);
        // Angle of the persona-minus-target vector, turned 180 degrees and reduced modulo 360. The
        // effects use it before folding. Values above 180 are mirrored, so 270 becomes 90, and the
        // skeleton is flipped with a negative X scale.
        _angleBone = ((transform.position.To2() - target).Angle2D() + 180f) % 360f;
        var quaternion = Quaternion.Euler(new Vector3(0f, 0f, _angleBone - 90f));

        if (_angleBone > 180f) {
            _angleBone = 360f - _angleBone;
            var tr = _skeleton.transform;
            tr.localScale = tr.localScale.SetX(-Mathf.Abs(tr.localScale.x));
        }

        var gunpoint = _skeleton.skeleton.FindSlot("gunpoint");
        var gunBone = gunpoint.bone;
        var gunPos = new Vector3(gunBone.worldX, gunBone.worldY) + transform.position + new Vector3(0, -125f, 0);


        if (w.prefabEffectHit != null) {
            // The material picks the hit effect, clamped to the array: material 5 with 3 effects
            // uses index 2, and -1 uses index 0.
            Reference.poolObject.Spawn(w.prefabEffectHit[Mathf.Clamp(material, 0, w.prefabEffectHit.Length - 1)],
                target, quaternion);
        }

        if (w.prefabEffectShoot != null) {
            Reference.poolObject.Spawn(w.prefabEffectShoot,
                gunPos,
                quaternion);
        }

        // Removing first avoids subscribing twice when shots come quickly.
        _skeleton.UpdateLocal -= SkeletonSprite_UpdateLocal;
        _skeleton.UpdateLocal += SkeletonSprite_UpdateLocal;

        _sounds.Play(w.soundShoot, AudioOption.NONE, null);
        _sounds.Play(w.soundHit, AudioOption.NONE, null);

        var a = _skeleton.state.SetAnimation(2, anim, false);

        // Restarting the timer lets the latest shot decide when aiming ends: the entry's endTime
        // plus 0.2 seconds.
        CancelInvoke("_WeaponAnimationEnd");
        Invoke("_WeaponAnimationEnd", a.endTime + .2f);
    }

    private void _ShootAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
    }

    private void _WeaponAnimationEnd() {
        // Undoes _Shoot: stops overriding the bone, restores a positive X scale and sets the gun
        // bone rotation to zero.
        _skeleton.UpdateLocal -= SkeletonSprite_UpdateLocal;
        var tr = _skeleton.transform;
        tr.localScale = tr.localScale.SetX(Mathf.Abs(tr.localScale.x));
        _gunBone.rotation = 0;
    }

    private void _BreakSynchronization() {
        photonView.ObservedComponents.Clear();
    }
}
