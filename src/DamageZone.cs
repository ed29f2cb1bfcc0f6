/*
 * A trigger that affects Persona components by timeType. DIE kills on entry, CALL_ONCE applies
 * damage*factor on entry, and CALL_BY_TIME_PER_SECOND applies damage*factor per second while the
 * unit stays inside. catchUnit fires for each affected Persona, even when a factor of 0 or less
 * skips the damage.
 */
using System;
using UnityEngine;

public class DamageZone : MonoBehaviourExtension
{
	public float damage;
	public DamageTimeType timeType;
	public ArmorType armorType;
	public EffectType effectType;
	public float factor = 1;

	public event Action<Persona> catchUnit;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (enabled && timeType != DamageTimeType.CALL_BY_TIME_PER_SECOND)
		{
			Persona p = col.GetComponent<Persona>();
			if (p != null)
			{
				if (timeType == DamageTimeType.CALL_ONCE)
				{
					if (factor > 0)
						p.OnDamage(damage * factor, armorType, effectType);
				}
				else
				{
					// Reached for DIE; it kills regardless of factor.
					p.OnDie(effectType);
				}

				if (catchUnit != null)
				{
					catchUnit(p);
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (enabled && timeType == DamageTimeType.CALL_BY_TIME_PER_SECOND)
		{
			Persona p = col.GetComponent<Persona>();
			if (p != null)
			{
				if (factor > 0)
					p.OnDamage(damage * factor * Time.deltaTime, armorType, effectType);

				if (catchUnit != null)
				{
					catchUnit(p);
				}
			}
		}
	}

	public enum ArmorType
	{
		IGNORE,
		PHYSICAL,
		NONPHYSICAL
	}

	public enum EffectType
	{
		NONE = 0,
		UNDEFINED = 1,
		ICE,
		FIRE,
		POISON,
		SQUASHED,
		ACID,
		JAW,
		DEEP,
		BLOOD,
		DEPLETION
	}

	public enum SpecialType
	{
		NONE,
		DRON,
		BOMB_WORM,
		DOCTOR_EVIL,
		EAT_MUTANT
	}

	public enum DamageTimeType
	{
		DIE,
		CALL_ONCE,
		CALL_BY_TIME_PER_SECOND
	}
}
