/*
 * Runs a touchable drone trap with a clipped life bar. OnSpawnData picks a level setting from the
 * difficulty and the id, applies its armor skin and sets full life. Touches then subtract weapon
 * damage through the life setter, which clamps the value and redraws the bar.
 */
using UnityEngine;
using System.Linq;

public class DronProxy : Trap {
    public SpawnEffect effectTouch;
    public Trap_19_RunMonster.LevelSetting[] levelSetting;

    private Trap_19_RunMonster.LevelSetting _setting;
    private tk2dClippedSprite _spriteLifeBar;
    private GameObject _spriteLifeBack;
    private Transform _trSkeletonSprite;

    private float _life;
    private short _id;

    protected override void Awake() {
        base.Awake();

        var trBody = transform.Find("Body");

        _trSkeletonSprite = trBody.Find("Unit/SkeletonSprite");
        _spriteLifeBar = trBody.Find("LifeBarFront").GetComponent<tk2dClippedSprite>();
        _spriteLifeBack = trBody.Find("LifeBarBack").gameObject;
    }

    public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer) {
        // Any player's touch deals damage, but the hit sound and the touch effect play only for
        // this player when no weapon is in use. The integer Random.Range picks a suffix from 1 to
        // 3.
        if (_isAlive) {
            if (isThisPlayer && !Reference.level.isUseWeapon) {
                sounds.Play("HitRandom" + Random.Range(1, 4), AudioOption.NONE, null);
                var pos = ((Vector3)ti.position).SetZ(_trSkeletonSprite.position.z - 10f);
                effectTouch.Spawn(pos, Quaternion.identity);
            }

            OnDamage(false, isThisPlayer);
        }
    }

    public void OnDamage(float power) {
        if (_isAlive) {
            life -= power;
        }
    }

    public void OnDamage(bool isOnUpdate, bool isThisPlayer) {
        float attackValue = Reference.level.GetWeaponDamage(isOnUpdate);

        if (attackValue > 0) {
            // Damage taken on update is scaled by frame time, so 20 over a 0.05 s frame removes 1.
            OnDamage(isOnUpdate ? attackValue * Time.deltaTime : attackValue);


            if (isThisPlayer) {

                Reference.mess.Send(GameEvent.WEAPON_ATTACK,
                    new MessageEvent("target", transform.position + new Vector3(0, 100f), "material", 1)
                    );
            }
        }
    }

    private void OnSpawnData(object[] data) {
        var id = (short)data[0];
        var difficultFactor = (float)data[1];

        _id = id;


        // Settings whose difficulty range holds the factor are chosen by id: with 3 matches, id 7
        // picks index 1. If nothing matches, the first setting is used.
        var settings = levelSetting.Where(p => difficultFactor >= p.difficultRequireMin && difficultFactor <= p.difficultRequireMax).ToArray();

        _setting = (settings.Length > 0) ? settings[id % settings.Length] : levelSetting[0];


        var sk = transform.Find("Body/Unit/SkeletonSprite").GetComponent<Spine.Unity.SkeletonAnimation>();

        sk.skeleton.SetSkin(_setting.armorSkin);
        sk.skeleton.SetToSetupPose();

        life = _setting.life;
    }

    public float life {
        get { return _life; }
        set {
            // Life is clamped between 0 and the setting's life. For example, 30 of 120 clips the
            // bar to a quarter of its width, and at zero the back bar hides and _isAlive turns
            // false.
            _life = Mathf.Clamp(value, 0, _setting.life);
            _spriteLifeBar.ClipRect = new Rect(0, 0, Mathf.InverseLerp(0, _setting.life, _life), 1);
            _spriteLifeBack.SetActive(_life > 0);
        }
    }

    private bool _isAlive {
        get { return _life > 0; }
    }
}
