/*
 * An ammunition pickup: on spawn it is pushed upward, and ExternalInit sets which icon it shows,
 * which weapon it credits, how many rounds it gives and whether its collider is on. Update returns
 * it to the pool once it leaves the camera rectangle plus a margin. A touch calls CollectThis,
 * which adds the ammo to storage, sends events, plays a weapon sound and despawns it. OnSpawn
 * resets _isCollect, so each spawn can be collected once.
 */
using UnityEngine;

public class AmmunitionItem : Trap
{
	private Transform _transform;
	private Rigidbody2D _rigidbody2D;
	private BoxCollider2D _collider;
	private bool _isCollect; // 1 つしか取得できない
	private StorageProperty.WeaponDetail.Weapon _weapon;
	private int _count;
	/// <summary>
	/// Screen-space margin passed to the rect check in Update, so the item is despawned only after
	/// it is this far outside the visible rectangle.
	/// </summary>
	private readonly Vector3 _SCREEN_LEAVE_BORDER = new Vector3(200, 200, 0);

	private float _chanceStandOnFloor = 0.5f;

	protected override void Awake ()
	{
		base.Awake();
		_transform = transform;
		_rigidbody2D = GetComponent<Rigidbody2D>();
		_collider = GetComponent<BoxCollider2D>();
	}

	protected override void OnSpawn ()
	{
		base.OnSpawn();

		_isCollect = false;
		_rigidbody2D.AddForce(Vector2.up * 70000);
	}

	// 弾薬の種類毎に weapon を設定できる
	public void ExternalInit(StorageProperty.WeaponDetail weapon)
	{
		Transform container = _transform.Find("Container");
		for(int i = 0; i < container.childCount; i++)
		{
			// Only the child whose index equals ammunitionIco stays active; if ammunitionIco is
			// outside the child range, every icon is hidden.
			container.GetChild(i).gameObject.SetActive(weapon.ammunitionIco == i);
		}

		_weapon = weapon.weapon;
		_count = weapon.chargerFromMonster;

		// 50 % の確率で床の上に設置される
		_collider.enabled = Random.value < _chanceStandOnFloor;
	}

	protected override void Update()
	{
		base.Update();

		if (!Reference.cameraFollow.rectScreen.Contains(Reference.camera.WorldToScreenPoint(_transform.position), _SCREEN_LEAVE_BORDER))
		{
			Reference.poolObject.Despawn(gameObject);
		}
	}

	// Touchable から呼ばれる（実機の場合）
	public override void OnTouchBegin(Touchable.TouchInfo ti, Touchable sender, bool isThisPlayer)
	{
		CollectThis();
	}

	public void CollectThis()
	{
		// Blocks a second collection in the same spawn, for example from a repeated touch before
		// the despawn takes effect.
		if (!_isCollect)
		{
			_isCollect = true;
			_CollectAmmo();

			// Weapons without a case play no sound, but their ammo is still credited and the item
			// still despawns.
			switch (_weapon)
			{
				case StorageProperty.WeaponDetail.Weapon.PISTOL:
					sounds.PlayCustom("GetPistol", AudioOption.SFX | AudioOption.FOLLOW);
					break;

				case StorageProperty.WeaponDetail.Weapon.SHOTGUN:
					sounds.PlayCustom("GetShotgun", AudioOption.SFX | AudioOption.FOLLOW);
					break;

				case StorageProperty.WeaponDetail.Weapon.RIFLE:
					sounds.PlayCustom("GetRifle", AudioOption.SFX | AudioOption.FOLLOW);
					break;
			}

			Reference.poolObject.Despawn(gameObject);
		}
	}

	private void _CollectAmmo()
	{
		// _count comes from chargerFromMonster set in ExternalInit.
		Reference.storage.AddWeaponAmmunition(_weapon, _count);

		Reference.mess.Send(GameEvent.WEAPON_SET);

		// Analytics
		Reference.mess.Send(GameEvent.COLLECT_FROM_MONSTER_AMMO, new MessageEvent( "count", _count));
	}


}
