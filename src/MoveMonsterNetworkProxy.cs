/*
 * Synchronizes a moving monster. The source side feeds the photon transform view a velocity
 * averaged over four updates, and receivers apply animation track changes through _ONR, where an
 * empty name clears the track. OnSpawnData turns a command bit mask from the spawn data into
 * SendMessage calls on receivers.
 */
using Spine.Unity;
using UnityEngine;

public class MoveMonsterNetworkProxy : NetworkProxy {
    private const int FRAME_COUNT = 4;

    private SkeletonAnimation _skeleton;
    private Vector3 _lastPostion;
    private Vector3 _positions;
    private float _deltaTimes;
    private Transform _transform;
    private int _count;

    protected override void OnInit() {
        _skeleton = transform.GetComponentInChildren<SkeletonAnimation>();
        _transform = transform;
    }

    private void OnSpawnData(object[] data) {
        // The fourth spawn value must be a boxed int. Values 1, 2, 4 and 8 select run backward,
        // climb, front rather than back climbing, and mutant attack, so 3 sends OnClimbBack and
        // OnRunBackward.
        if (type == Type.RECEIVER) if (data.Length >= 4 && data[3] is int) {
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

        _lastPostion = transform.position;
    }

    protected override void OnUpdateSource() {
        // Movement and time are summed and divided once every FRAME_COUNT updates. The zero check
        // avoids dividing by zero, and the sums reset either way.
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
}
