/*
 * A pooled piece of level generation that carries a group, a chance, a difficulty and a box
 * relative to its transform. Subclasses override the virtual rules, which by default accept every
 * case; by default, ComplexRule ORs the control's FILL space chunk into the mask. After placement,
 * PostProcessing sends OnPostSpawn to the object and its children and then runs PostGeneration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class GenerationObject : PoolObject
{
    public int guid;
    public string nameId;
    public string groupId;
    public string altGroupId;

    public float difficult;
    public float chance;
    public int sortLayer;
    public Bounds bounds;
    public Bounds renderBounds;

    public bool isAutoDespawn = true;

    public GenerationObject()
    {
    }

    public virtual bool PureRule()
    {
        return true;
    }

    public virtual void ComplexRule(GenerationControl control)
    {
        control.OR(control.Get_SpaceChunk(GenerationControl.Snap.FILL,0,0));
    }

    public virtual bool ChunkRule(GenerationState state)
    {
        return true;
    }

	public virtual bool RarlyRule()
    {
        return true;
    }

    public void PostProcessing(GenerationStream state)
    {
        this.gameObject.BroadcastMessage("OnPostSpawn", SendMessageOptions.DontRequireReceiver);
        PostGeneration(state);
    }

    public virtual void PostGeneration(GenerationStream state)
    {
    }

    public virtual void PutToPlanGeneration(GenerationState state)
    {
    }

    public virtual void ConfigureData(GenerationControl control)
    {
    }

    public Bounds localBounds
    {
        get
        {
            // Adds the transform's offset to the box center; rotation and scale are not applied,
            // so the size stays as set.
            return new Bounds(bounds.center + transform.localPosition,bounds.size);
        }
    }

    public Bounds globalBounds
    {
        get
        {
            return new Bounds(bounds.center + transform.position, bounds.size);
        }
    }

    public Bounds globalRenderBounds
    {
        get
        {
            return new Bounds(renderBounds.center + transform.position, renderBounds.size);
        }
    }

    public bool activeSelf
    {
        get
        {
            return gameObject.activeSelf;
        }
    }
}
