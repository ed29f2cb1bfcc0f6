/*
 * On trigger entry, sends OnDamageGun with damage to every non-trigger collider not in the ignore
 * list; OnSpawn empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageZoneMonster : MonoBehaviourExtension
{
	public float damage;

	List<Transform> _ignores = new List<Transform>();

	void OnSpawn()
	{
		_ignores.Clear();
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!col.isTrigger && !_ignores.Contains(col.transform) && enabled)
		{
			// DontRequireReceiver lets colliders without an OnDamageGun handler be passed over
			// without an error.
			col.SendMessage("OnDamageGun", damage, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void AddIgnores(Transform tr)
	{
		_ignores.Add(tr);
	}
}
