using System;
using UnityEngine;

/// <summary>
/// Holds the first Persona that enters its trigger while enabled: the unit is put in CATCH and
/// follows the zone until Drop is called; OnLost is raised when the held unit dies or vanishes.
/// </summary>
public class CatchZone : MonoBehaviour
{
    public event Action OnCatch;
    public event Action OnLost;

    private Persona _unit;
    private Vector3 _delta;

    public bool isCatch { get { return _unit != null; } }
    public Persona unit { get { return _unit; } }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (enabled && _unit == null)
        {
            Persona p = col.GetComponent<Persona>();
            if (p != null && !p.isDeath)
            {
                _unit = p;
                _delta = p.transform.position - transform.position;
                p.OnCatch();
                if (OnCatch != null)
                {
                    OnCatch();
                }
            }
        }
    }

    void LateUpdate()
    {
        if (_unit != null)
        {
            if (_unit.isDeath || !_unit.gameObject.activeInHierarchy)
            {
                _unit = null;
                if (OnLost != null)
                {
                    OnLost();
                }
            }
            else
            {
                _unit.transform.position = transform.position + _delta;
            }
        }
    }

    /// <summary>
    /// Lets the held unit go; it falls from where it is.
    /// </summary>
    public void Drop()
    {
        if (_unit != null)
        {
            Persona p = _unit;
            _unit = null;
            if (!p.isDeath)
            {
                p.OnCatchEnd();
            }
            if (OnLost != null)
            {
                OnLost();
            }
        }
    }
}
