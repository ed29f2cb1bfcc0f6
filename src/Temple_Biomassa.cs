/*
 * Watches six children named Biomass0 through Biomass5 and sets _isCollect once none of them is
 * both active and uncollected. After that the check stops until the next spawn clears the flag.
 */
using UnityEngine;

public class Temple_Biomassa : Trap
{
    private Transform[] _biomasses;
    private int _index;
    private bool _isCollect;

    protected override void Awake()
    {
        base.Awake();
        _biomasses = new Transform[6];
        for (int i = 0; i < _biomasses.Length; i++)
        {
            // Missing children stay null and are skipped, and those present must carry a Biomass
            // component.
            _biomasses[i] = transform.Find("Biomass" + i);
        }
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();
        _isCollect = false;
    }

    protected override void Update()
    {
        base.Update();
        if (!_isCollect)
        {
            int isCollect = 0;
            for (int i = 0; i < _biomasses.Length; i++)
            {
                if (_biomasses[i] != null && _biomasses[i].gameObject.activeSelf && !_biomasses[i].GetComponent<Biomass>().isCollect)
                {
                    isCollect++;
                }
            }
            if (isCollect == 0)
            {
                _isCollect = true;
            }
        }
    }

    /// <summary>
    /// Walks from the persisted _index cursor, skipping null, inactive or collected entries, and
    /// returns the first remaining one or null. The cursor never moves back, so repeated calls
    /// return the same biomass until it is collected.
    /// </summary>
    Transform FindNext()
    {
        for (int i = 0; i < _biomasses.Length; i++)
        {
            if (_index >= _biomasses.Length)
            {
                return null;
            }
            if (_biomasses[_index] != null && _biomasses[_index].gameObject.activeSelf && !_biomasses[_index].GetComponent<Biomass>().isCollect)
            {
                return _biomasses[_index];
            }
            _index++;
        }
        return null;
    }
}
