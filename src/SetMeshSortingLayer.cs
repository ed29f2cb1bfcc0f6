/*
 * Applies the configured sorting layer and order to this object's MeshRenderer at Start, in edit
 * mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetMeshSortingLayer : MonoBehaviour {

	public int sortingOrder = 0;
	public string sortingLayerName = "Default";

	// Use this for initialization
	void Start () 
	{
		MeshRenderer r = GetComponent<MeshRenderer>();
		r.sortingLayerName = sortingLayerName; 
		r.sortingOrder = sortingOrder;
	}
}
