/*
 * Keeps a networked drone in step across clients. The source side compares Spine tracks 0 to 2,
 * the skeleton scale, the drone's weapon target and its state with cached copies, sends only what
 * changed, and gives the photon transform view a velocity averaged over four updates. Receivers
 * apply these values in the RPC methods. Entering ATTACK aims the body bone at the target, spawns
 * laser effects and plays sounds. Once a state arrives, the body shows unless that state is HIDE.
 */
using Spine.Unity;
using UnityEngine;

public class DronNetworkProxy : NetworkProxy {
    private const int FRAME_COUNT = 4;

    private SkeletonAnimation _skeleton;
    private Vector3 _lastPostion;
    private Vector3 _positions;
    private float _deltaTimes;
    private Transform _transform;
    private int _count;
    /// <summary>
    /// Last animation name sent for each of tracks 0 to 2; null means nothing has been sent or a
    /// clear was already reported.
    /// </summary>
    private string[] _tempAnimations = new string[3];

    private Transform _body;

    private Vector3 _skeletonScale;
    private Trap_28_Dron _dron;
    private Trap_28_Dron.State _state;
    private Vector2 _weaponTarget;
    private Spine.Bone _gunBone;
    private StorageProperty.WeaponDetail _weapon;
    private Sounds _sounds;
    private float _angleBone;

    protected override void OnInit() {
        _skeleton = transform.GetComponentInChildren<SkeletonAnimation>();
        _transform = transform;

        _body = _transform.Find("Body");
        _dron = GetComponent<Trap_28_Dron>();
        _weapon = Reference.storage.GetWeaponDetail(StorageProperty.WeaponDetail.Weapon.LASER);
        _sounds = GetComponent<Sounds>();
    }

    private void OnSpawnData(object[] data) {
        if (type == Type.RECEIVER) {
            // The fourth spawn value must be a boxed int. Value 1 runs backward, 2 climbs with 4
            // choosing front over back, and 8 starts the mutant attack, so 6 sends only
            // OnClimbFront.
            if (data.Length >= 4 && data[3] is int) {
                int command = (int)data[3];

                var isRunBackward = (command & 1) != 0;
                var isClimb = (command & 2) != 0;
                var isClimbFront = (command & 4) != 0;
                var isMutantAttack = (command & 8) != 0;

                if (isClimb) {
                    if (isClimbFront) {
                        gameObject.SendMessage("OnClimbFront", SendMessageOptions.DontRequireReceiver);
                    } else {
                        gameObject.SendMessage("OnClimbBack", SendMessageOptions.DontRequireReceiver);
                    }
                }

                if (isRunBackward) {
                    gameObject.SendMessage("OnRunBackward", SendMessageOptions.DontRequireReceiver);
                }

                if (isMutantAttack) {
                    gameObject.SendMessage("OnMutantAttack", SendMessageOptions.DontRequireReceiver);
                }
            }

            // Receivers start with the body hidden until _SetState shows it for a state other than
            // HIDE.
            if (_body != null) {
                _body.gameObject.SetActive(false);
            }
        }

        _lastPostion = transform.position;

        if (_body != null) {
            // The body bone is looked up only here; during attacks the aim angle is written into
            // it.
            _gunBone = _skeleton.skeleton.FindBone("body");
        }
    }

    protected override void OnUpdateSource() {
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

        if (_skeletonScale != _skeleton.transform.localScale) {
            _skeletonScale = _skeleton.transform.localScale;
            SendAsSource("_ONS", _skeletonScale);
        }

        // The target goes out before the state, so with in-order delivery a receiver handling _OSS
        // for ATTACK already holds the new target.
        if (_weaponTarget != _dron.weaponTarget) {
            _weaponTarget = _dron.weaponTarget;
            SendAsSource("_ONW", _weaponTarget);
        }

        if (_state != _dron.state) {
            _state = _dron.state;
            SendAsSource("_OSS", _state);
        }

        // Movement and time are summed over FRAME_COUNT updates and divided once: moves adding up
        // to (8, 4) over 0.08 s give (100, 50). The zero check skips the division when no time
        // passed.
        _count += 1;
        _positions += _transform.position - _lastPostion;
        _deltaTimes += Time.deltaTime;
        _lastPostion = _transform.position;

        if (_count >= FRAME_COUNT) {
            if (_deltaTimes != 0f) {
                _photonTransformView.SetSynchronizedValues((_positions.ZeroZ() / _deltaTimes), 0);
            }

            _count = 0;
            _deltaTimes = 0;
            _positions = Vector3.zero;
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
    protected void _ONS(Vector3 scale) {
        _skeleton.transform.localScale = scale;
    }

    [PunRPC]
    protected void _OSS(int state) {
        // _state still holds the previous state during this call.
        _SetState(_state, (Trap_28_Dron.State)state);
        _state = (Trap_28_Dron.State)state;
    }

    [PunRPC]
    protected void _ONW(Vector2 weaponTarget) {
        _weaponTarget = weaponTarget;
    }


    private void _SetState(Trap_28_Dron.State lastState, Trap_28_Dron.State state) {
        switch (state) {
            case Trap_28_Dron.State.ATTACK:
                // Angle of the drone-minus-target vector, turned 180 degrees and reduced modulo
                // 360. The effect rotation is built before folding, and the bone then gets values
                // above 180 mirrored, so 270 becomes 90.
                _angleBone = ((_transform.position.To2() - _weaponTarget).Angle2D() + 180f) % 360f;

                var quaternion = Quaternion.Euler(new Vector3(0f, 0f, _angleBone - 90f));

                if (_angleBone > 180f) {
                    _angleBone = 360f - _angleBone;
                }

                var gunpoint = _skeleton.skeleton.FindSlot("gunpoint");
                var gunBone = gunpoint.bone;
                // Gunpoint bone world offset plus the drone position, lowered by 150 units.
                var gunPos = new Vector3(gunBone.worldX, gunBone.worldY) + _transform.position + new Vector3(0, -150f, 0);

                if (_weapon.prefabEffectHit != null) {
                    Reference.poolObject.Spawn(_weapon.prefabEffectHit[0], _weaponTarget, quaternion);
                }

                if (_weapon.prefabEffectShoot != null) {
                    Reference.poolObject.Spawn(_weapon.prefabEffectShoot, gunPos, quaternion);
                }

                if (!_weapon.isAutomatic) {
                    _sounds.Play(_weapon.soundShoot, AudioOption.NONE, null);
                    _sounds.Play(_weapon.soundHit, AudioOption.NONE, null);
                }

                // Removing before adding keeps repeated ATTACK states from hooking the handler
                // twice.
                _skeleton.UpdateLocal -= SkeletonSprite_UpdateLocal;
                _skeleton.UpdateLocal += SkeletonSprite_UpdateLocal;
                break;
        }

        if (state != Trap_28_Dron.State.ATTACK) {
            _skeleton.UpdateLocal -= SkeletonSprite_UpdateLocal;
        }
        
        _body.gameObject.SetActive(state != Trap_28_Dron.State.HIDE);
    }

    /// <summary>
    /// Called on each UpdateLocal of the skeleton; writes the folded attack angle into the body
    /// bone.
    /// </summary>
    private void SkeletonSprite_UpdateLocal(ISkeletonAnimation skeletonRenderer) {
        _gunBone.rotation = _angleBone;
    }
}
